/*
 * Reward asset that awards each child in list order and wraps the non-null results in a
 * CollectionRewardResult, so nested collections give a tree of results.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CollectionReward", menuName = "Rewards/CollectionReward")]
public class CollectionReward : RewardBase
{
    [SerializeField] private List<RewardBase> _rewards;

    public List<RewardBase> Rewards => _rewards;

    public override RewardResult Award()
    {
        var results = new List<RewardResult>();
        foreach (var reward in Rewards)
        {
            var res = reward.Award();
            // A failing RequirementReward child returns null and is left out.
            if (res != null)
                results.Add(res);
        }
        return new CollectionRewardResult(results);
    }
}

public class CollectionRewardResult : RewardResult
{
    public List<RewardResult> Results { get; private set; }

    public CollectionRewardResult(List<RewardResult> results)
    {
        Results = results;
    }
}
