/*
 * Game message for a game start, carrying the start parameters plus flags for a first-time start
 * and for a restart.
 */
using UnityEngine;

public class GameStartMessage : GameMessage
{
    #region  Properties
    public GameStartParams StartParams { get; }
    public bool FirstTime { get; private set; }
    public bool Restart { get; private set; }
    #endregion
    
    public GameStartMessage (Game game, GameStartParams startParams, bool firstTime, bool restart) : base(game)
    { 
        StartParams = startParams;
        FirstTime = firstTime;
        Restart = restart;
    }    
}
