/*
 * Carries an ad video event with its reason and, when given, the reward and its result.
 */
using UnityEngine;

public class AdsVideoEventMessage : MessageBase
{
    public enum EventType
    {
        Opening,
        Started,
        Rewarded,
        LeavingApp
    }

    #region  Properties
    public EventType Event { get; }
    public VideoReasonType Reason { get; }
    public RewardBase Reward { get; }
    public RewardResult RewardResult { get; }
#endregion
    
    public AdsVideoEventMessage(EventType eventType, RewardBase reward, RewardResult result = null)
    {
        Event = eventType;
        Reward = reward;
        RewardResult = result;
        // Reason is derived here: no reward means HelpSpin, and any reward means Bonus.
        Reason = reward == null ? VideoReasonType.HelpSpin : VideoReasonType.Bonus;
    }
    
    /// <summary>
    /// This form sets Reason directly and leaves Reward and RewardResult null.
    /// </summary>
    public AdsVideoEventMessage(EventType eventType, VideoReasonType reason)
    {
        Event = eventType;
        Reason = reason;
    }
}
