/*
 * Cooldown asset whose state lives in user data: Discharge stores the end time as Unix-epoch ticks
 * under the configured resource and broadcasts a message, and Remaining reads it back, so it
 * persists across restarts once saved.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Cooldown", menuName = "Cooldowns/Cooldown")]
public class Cooldown : ScriptableObject, ICooldown
{
    [SerializeField] private Resource _resourceTS;
    [SerializeField] private int _timeMS;

    public bool IsCharging => this.Remaining() != TimeSpan.Zero;

    public virtual Resource ResourceTS => _resourceTS;
    
    public virtual TimeSpan Duration => TimeSpan.FromMilliseconds(_timeMS);

    public void Discharge()
    {
        var end = GameTime.GetUnixTime() + Duration;
        MonoSingleton<GameApp>.Instance.UserData.Set(_resourceTS, end.Ticks);
        MessagesSystem.Send(this, new CooldownDischargeMessage(this));
    }

    public TimeSpan Remaining()
    {
        var end = TimeSpan.FromTicks(MonoSingleton<GameApp>.Instance.UserData.Get(_resourceTS));
        var remaining = GameTime.GetUnixTime();
        // Never negative: e.g. end at 100 s and now at 40 s gives 60 s, and a past end gives zero.
        if (end < remaining) return TimeSpan.Zero;
        return end - remaining;
    }
    
}
