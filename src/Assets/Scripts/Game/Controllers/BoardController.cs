/*
 * On each game start message, looks up the board info for the requested board size, then applies
 * its sprite to the field image and its uniform scale to the tiles container; it subscribes in
 * Awake and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardController : MonoBehaviour
{
    [SerializeField] private Image _fieldImage;
    [SerializeField] private Transform _tilesContainer;

    private void Awake()
    {
        MessagesSystem.AddListener<GameStartMessage>(OnGameStart);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<GameStartMessage>(OnGameStart);
    }

    private void OnGameStart(object sender, GameStartMessage msg)
    {
        var size = msg.StartParams.Size;

        var boardInfo = GameSettings.Instance.FindBoardInfo(size);
        _fieldImage.sprite = boardInfo.BoardSprite;
        _tilesContainer.localScale = Vector3.one * boardInfo.FieldScale;
    }
}
