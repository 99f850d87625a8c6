/*
 * Serializable inspector data pairing a board size with a field scale value and a board sprite,
 * exposed read-only through properties.
 */
using UnityEngine;

[System.Serializable]
public class BoardInfo
{
    [SerializeField] private BoardSize _boardSize;
    [SerializeField] private float _fieldScale;
    [SerializeField] private Sprite _boardSprite;

    public BoardSize Size => _boardSize;
    public float FieldScale => _fieldScale;
    public Sprite BoardSprite => _boardSprite;
}
