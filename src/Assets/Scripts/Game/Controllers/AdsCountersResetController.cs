/*
 * Polls every frame, and whenever the ads-view counters cooldown is not charging, discharges it
 * and then awards the counters reward.
 */
using UnityEngine;

public class AdsCountersResetController : MonoBehaviour
{
    private void Update()
    {
        if (!ScriptableSingleton<GameSettings>.Instance.AdsViewCountersCooldown.IsCharging)
        {
            ScriptableSingleton<GameSettings>.Instance.AdsViewCountersCooldown.Discharge();
            ScriptableSingleton<GameSettings>.Instance.AdsViewCountersReward.Award();
        }
    }
}
