/*
 * Game message carrying the GameResults of a finished game.
 */
using UnityEngine;

public class GameEndMessage : GameMessage
{
    #region  Properties
    public GameResults Result { get; private set; }
    #endregion
    
    public GameEndMessage(Game game, GameResults result) : base(game)
    {
        Result = result;
    }
}
