/*
 * Flattens reward trees and result trees into lists of one wanted type. Each public method starts
 * an empty list, and a recursive helper fills it depth-first in list order. Collections are
 * expanded rather than added. Any other node is added when it is of the requested type and passes
 * the optional predicate.
 */
using System;
using System.Collections.Generic;

public static class RewardsUtils
{
    public static List<TRewardResult> DecompositeResults<TRewardResult>(RewardResult result, Func<TRewardResult, bool> predicateCallback = null) where TRewardResult : RewardResult
    {
        var results = new List<TRewardResult>();
        _InternalDecompositeResults(result, results, predicateCallback);
        return results;
    }

    public static List<TReward> DecompositeRewards<TReward>(this RewardBase reward, Func<TReward, bool> predicateCallback = null) where TReward : RewardBase
    {
        var rewards = new List<TReward>();
        _InternalDecompositeRewards(reward, rewards, predicateCallback);
        return rewards;
    }

    private static void _InternalDecompositeRewards<TReward>(RewardBase reward, List<TReward> listRewards, Func<TReward, bool> predicateCallback) where TReward : RewardBase
    {
        // Null entries, including those inside collections, are skipped.
        if (reward == null)
            return;

        if (reward is CollectionReward)
        {
            (reward as CollectionReward).Rewards.ForEach(r => _InternalDecompositeRewards(r, listRewards, predicateCallback));
            return;
        }

        // A RequirementReward is followed only if its requirement passes at call time, and it is
        // never added itself; with TReward ResourceReward, the tree [A, RequirementReward(failing,
        // B), Collection[C]] of resource rewards yields [A, C].
        if (reward is RequirementReward)
        {
            var requirementReward = reward as RequirementReward;
            if (requirementReward.Requirement.Check())
                _InternalDecompositeRewards(requirementReward.Reward, listRewards, predicateCallback);
            return;
        }

        if (reward is TReward)
        {
            if (predicateCallback == null || predicateCallback(reward as TReward))
                listRewards.Add(reward as TReward);
        }
    }

    private static void _InternalDecompositeResults<TRewardResult>(RewardResult result, List<TRewardResult> listResults, Func<TRewardResult, bool> predicateCallback) where TRewardResult : RewardResult
    {
        if (result == null)
            return;

        if (result is CollectionRewardResult)
        {
            (result as CollectionRewardResult).Results.ForEach(r => _InternalDecompositeResults(r, listResults, predicateCallback));
            return;
        }

        // Nested CollectionRewardResult nodes are expanded above, so only leaf results can be
        // added here.
        if (result is TRewardResult)
        {
            if (predicateCallback == null || predicateCallback(result as TRewardResult))
                listResults.Add(result as TRewardResult);
        }
    }
}
