/*
 * Game message with no data besides the Game, announcing a board change.
 */
using UnityEngine;

public class BoardChangedMessage : GameMessage
{
    public BoardChangedMessage(Game game) : base(game)
    {
    }
}
