/*
 * Base for messages tied to a Game; derived types pass it through.
 */
using UnityEngine;

public abstract class GameMessage : MessageBase
{
    #region  Properties
    public Game Game { get; private set; }
    #endregion

    protected GameMessage(Game game)
    {
        Game = game;
    }
}
