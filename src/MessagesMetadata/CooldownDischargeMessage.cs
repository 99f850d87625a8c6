/*
 * Message carrying the ICooldown it concerns, set once in the constructor.
 */
using UnityEngine;

public class CooldownDischargeMessage : MessageBase
{
    #region  Properties
    public ICooldown Cooldown { get; }
#endregion
    public CooldownDischargeMessage(ICooldown cooldown)
    {
        Cooldown = cooldown;
    }
}
