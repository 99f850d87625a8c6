/*
 * Measures how long each menu stays open and hands that span to subclasses. OnInit runs in Awake,
 * before menu messages are listened to. An Enter message records Time.time for the menu, and an
 * ExitComplete for a recorded menu reports the elapsed span to OnTrackMenuEvent. The helpers pick
 * the first time resource, or the first non-time resource, out of rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class AnalyticsBase : MonoBehaviour
{
	private readonly Dictionary<MenuType, float> _menuEnterTimes = new Dictionary<MenuType, float>();

	private void Awake()
	{
		OnInit();
		MessagesSystem.AddListener<MenuApperanceMessage>(OnMenuApperance);
	}

	private void OnDestroy()
	{
		MessagesSystem.RemoveListener<MenuApperanceMessage>(OnMenuApperance);
	}

	protected abstract void OnInit();

	protected virtual void OnTrackMenuEvent(MenuType type, TimeSpan time)
	{
	}

	private void OnMenuApperance(object sender, MenuApperanceMessage msg)
	{
		if (msg.Event == MenuApperanceMessage.EventType.Enter)
		{
			// A second Enter before the exit overwrites the start, so only the latest one counts.
			_menuEnterTimes[msg.Menu] = Time.time;
		}
		else if (msg.Event == MenuApperanceMessage.EventType.ExitComplete && _menuEnterTimes.TryGetValue(msg.Menu, out float enterTime))
		{
			_menuEnterTimes.Remove(msg.Menu);
			OnTrackMenuEvent(msg.Menu, TimeSpan.FromSeconds(Time.time - enterTime));
		}
	}

	protected ResourceRewardResult DecompositeShopSkipTimeRewardResult(RewardResult result)
	{
		return RewardsUtils.DecompositeResults<ResourceRewardResult>(result).FirstOrDefault();
	}

	protected ResourceReward DecompositeShopSkipTimeReward(RewardBase reward)
	{
		return reward.DecompositeRewards<ResourceReward>(r => r.IsTime).FirstOrDefault();
	}

	protected ResourceReward DecompositeShopReward(RewardBase reward)
	{
		return reward.DecompositeRewards<ResourceReward>(r => !r.IsTime).FirstOrDefault();
	}
}
