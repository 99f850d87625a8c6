/*
 * Cooldown that ends at a fixed UTC time of day rather than after a set span. Discharge does
 * nothing while still charging; otherwise it stores the next occurrence of _time as Unix-epoch
 * ticks in user data and broadcasts a message. Remaining works as in the span-based cooldown.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Cooldown", menuName = "Cooldowns/DayTimeCooldown")]
public class DayTimeCooldown : ScriptableObject, ICooldown
{
    [SerializeField] private Resource _resourceTS;
    [SerializeField] private string _time;

    public bool IsCharging => this.Remaining() != TimeSpan.Zero;

    public void Discharge()
    {
        if (Remaining().Ticks > 0) return;
        // TimeSpan.Parse throws FormatException if the configured string isn't a valid time.
        var t = TimeSpan.Parse(_time);
        var cur = GameTime.GetUnixTime();
        // Example: with _time 09:00, at 10:00 today's 09:00 has passed so the end is tomorrow
        // 09:00; at 08:00 it is today 09:00.
        var now = TimeSpan.FromDays((int) cur.TotalDays) + t;
        var end = cur >= now ? now + TimeSpan.FromDays(1) : now;
        MonoSingleton<GameApp>.Instance.UserData.Set(_resourceTS, end.Ticks);
        MessagesSystem.Send(this, new CooldownDischargeMessage(this));
    }

    public TimeSpan Remaining()
    {
        var end = TimeSpan.FromTicks(MonoSingleton<GameApp>.Instance.UserData.Get(_resourceTS));
        var remaining = GameTime.GetUnixTime();
        if (end < remaining) return TimeSpan.Zero;
        return end - remaining;
    }
    
}
