/*
 * Resource reward that first discharges its assigned cooldown and then grants the resource exactly
 * as ResourceReward does, returning that result.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CooldownedResourceReward", menuName = ("Rewards/CooldownedResourceReward"))]
public class CooldownedResourceReward : ResourceReward
{
    [SerializeField] private Cooldown _cooldown;

    public virtual Cooldown Cooldown => _cooldown;

    public override RewardResult Award()
    {
        _cooldown.Discharge();

        return base.Award();
    }
}
