/*
 * Reports a booster resource being used, or cancelled when IsCancel is true, along with its Game.
 */
using UnityEngine;

public class BoosterUsedMessage : GameMessage
{
    #region  Properties
    public Resource Booster { get; private set; }
    public bool IsCancel { get; private set; }
    #endregion
    
    public BoosterUsedMessage(Game game, Resource booster, bool cancel) : base(game)
    {
        Booster = booster;
        IsCancel = cancel;
    }
}
