/*
 * Reward asset that adds a configured amount of a resource to user data, or consumes it when the
 * amount is zero or negative.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "ResourceReward", menuName = "Rewards/ResourceReward")]
public class ResourceReward : RewardBase
{
    [SerializeField] private Resource _type;
    [SerializeField] private int _amount;
    [SerializeField] private bool _isTime;

    public virtual Resource Type => _type;
    public virtual int Amount => _amount;
    public virtual bool IsTime => _isTime;

    public override RewardResult Award()
    {
        // With _isTime the amount counts milliseconds and is converted to ticks, so 60000 becomes
        // 600,000,000; the result still reports the configured Amount.
        var result = !_isTime ? Amount : TimeSpan.FromMilliseconds(Amount).Ticks;

        if (result > 0)
        {
            GameApp.Instance.UserData.Add(_type, Math.Abs(result));
        }
        else
        {
            GameApp.Instance.UserData.Consume(_type, Math.Abs(result));
        }

        return new ResourceRewardResult(Type, Amount);
    }
}
