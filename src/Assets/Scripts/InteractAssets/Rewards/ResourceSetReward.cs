/*
 * Reward asset that overwrites the user's stored amount of one resource with a fixed count instead
 * of adding to it, and reports that count as the amount.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ResourceSetReward", menuName = "Rewards/ResourceSetReward")]
public class ResourceSetReward : RewardBase
{
    [SerializeField] private Resource _type;
    [SerializeField] private int _count;

    public virtual Resource Type => _type;
    public virtual int Count => _count;

    public override RewardResult Award()
    {
        GameApp.Instance.UserData.Set(_type, _count);
        return new ResourceRewardResult(Type, _count);
    }
}
