/*
 * Raises OpenLevel by Amount, capped at the level count, and reports the actual increase; from 8
 * with Amount 3 and 10 levels it sets 10 and reports 2.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelUpReward", menuName = ("Rewards/LevelUpReward"))]
public class LevelUpReward : ResourceReward
{
    public override Resource Type => Resource.OpenLevel;

    public override RewardResult Award()
    {
        var old = GameApp.Instance.UserData.Get(Type);
        var val = Math.Min(old + Amount, GameSettings.Instance.GetLevelsCount());
        GameApp.Instance.UserData.Set(Type, val);
        return new ResourceRewardResult(Type, (int)(val - old));
    }
}
