/*
 * Game message carrying a GameState; BoosterModeButtonUI and GameStateHiderUI listen for it.
 */
using UnityEngine;

public class GameStateMessage : GameMessage
{
    #region  Properties
    public GameState State { get; private set; }
    #endregion
    
    public GameStateMessage(Game game, GameState state) : base(game)
    {
        State = state;
    }
}
