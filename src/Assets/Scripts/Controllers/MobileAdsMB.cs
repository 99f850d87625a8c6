/*
 * Shows a rewarded video and turns its stages into ad messages. Both public overloads end in the
 * private one. A reward grants itself only when the video reports rewarded, and the Rewarded
 * message carries that result. The callback then gets the flag and the result, which is null when
 * the video was unrewarded or there was no reward.
 */
using System;
using UnityEngine;

public class MobileAdsMB : MonoBehaviour
{
    public void ShowVideo(VideoReasonType reason, Action<bool, RewardResult> callback)
    {
        ShowVideo(null, reason, callback);
    }

    public void ShowVideo(RequirementReward reward)
    {
        ShowVideo(reward, VideoReasonType.Bonus, null);
    }

    private void ShowVideo(RewardBase reward, VideoReasonType reason, Action<bool, RewardResult> callback)
    {
        Ads.RewardedVideo.Show(
            () => SendEvent(AdsVideoEventMessage.EventType.Opening, reward, reason),
            () => SendEvent(AdsVideoEventMessage.EventType.Started, reward, reason),
            rewarded =>
            {
                RewardResult result = null;
                if (rewarded)
                {
                    result = reward?.Award();
                    SendEvent(AdsVideoEventMessage.EventType.Rewarded, reward, reason, result);
                }
                callback?.Invoke(rewarded, result);
            });
    }

    private void SendEvent(AdsVideoEventMessage.EventType eventType, RewardBase reward, VideoReasonType reason, RewardResult result = null)
    {
        // A message names the reward when there is one, and otherwise the video reason.
        MessagesSystem.Send(this, reward != null
            ? new AdsVideoEventMessage(eventType, reward, result)
            : new AdsVideoEventMessage(eventType, reason));
    }
}
