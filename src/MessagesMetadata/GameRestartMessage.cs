/*
 * Game message with no extra data, marking a restart.
 */
using UnityEngine;

public class GameRestartMessage : GameMessage
{
    public GameRestartMessage(Game game) : base(game)
    {
    }
}
