/*
 * Reward asset that awards its inner reward only when its requirement passes at award time, and
 * otherwise returns null without awarding anything.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ReqirementReward", menuName = "Rewards/ReqirementReward")]
public sealed class RequirementReward : RewardBase
{
    [SerializeField] private RequirementBase _requirement;
    [SerializeField] private RewardBase _reward;

    public RequirementBase Requirement => _requirement;
    public RewardBase Reward => _reward;

    public override RewardResult Award()
    {
        if (!Requirement.Check())
            return null;

        return Reward.Award();
    }
}
