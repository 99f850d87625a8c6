/*
 * Forwards gameplay, tutorial, booster, purchase, ad-video, invite and share messages to Facebook
 * App Events. OnInit starts the Facebook SDK and then subscribes one handler per message type on
 * MessagesSystem. Each handler turns its message into a string-keyed property dictionary and
 * passes it, with an event name, to FBLogAppEvent, which writes a debug line and then calls
 * FB.LogAppEvent. Enum values become fixed strings; some switches throw
 * ArgumentOutOfRangeException on an unmatched value, while others just leave the key out. A
 * successful purchase is also reported as revenue through FB.LogPurchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Facebook.Unity;
using Debug = UnityEngine.Debug;

public class FBController : AnalyticsBase
{
	/// <summary>
	/// Starts SDK initialization before subscribing, but the subscriptions do not wait for
	/// InitCallback, so a message can reach a handler before initialization has finished.
	/// </summary>
	protected override void OnInit()
	{
		FacebookInit();
		MessagesSystem.AddListener<GameAppEventMessage>(OnGameAppMessage);
		MessagesSystem.AddListener<TutorialPartPassedMessage>(OnTutorialPartPassedMessage);
		MessagesSystem.AddListener<TopGradeMessage>(OnTopGradeMessage);
		MessagesSystem.AddListener<BoosterUsedMessage>(OnBoosterUsedMessage);
		MessagesSystem.AddListener<GameEndMessage>(OnGameEndMessage);
		MessagesSystem.AddListener<GameRestartUIMessage>(OnGameRestartUIMessage);
		MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
		MessagesSystem.AddListener<AdsVideoEventMessage>(OnAdsVideoEventMessage);
		MessagesSystem.AddListener<InviteEventMessage>(OnInviteEventMessage);
		MessagesSystem.AddListener<ShareResultsMessage>(OnShareResultsMessage);
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
	}

	private void OnShareResultsMessage(object sender, ShareResultsMessage msg)
	{
		var props = new Dictionary<string, object>{
			{"Grade", msg.Grade},
			{"Part", msg.Level}
		};
		FBLogAppEvent("Share", props);
	}

	private void OnInviteEventMessage(object sender, InviteEventMessage msg)
	{
		var props = new Dictionary<string, object>();
		// An event value outside these four leaves Status unset, so PromoCode is then logged with
		// no properties.
		switch (msg.Event)
		{
			case InviteEventMessage.EventType.Requested:
				props["Status"] = "Requested";
				break;
			case InviteEventMessage.EventType.Sent:
				props["Status"] = "Sent";
				break;
			case InviteEventMessage.EventType.Activated:
				props["Status"] = "Activated";
				break;
			case InviteEventMessage.EventType.Rewarded:
				props["Status"] = "Rewarded";
				break;
		}

		FBLogAppEvent("PromoCode", props);
	}

	private void OnAdsVideoEventMessage(object sender, AdsVideoEventMessage msg)
	{
		var props = new Dictionary<string, object>();
		Resource? type = null;

		// A reward result takes priority over a plain reward. Its decomposed Type picks the
		// time-skip label. When neither is present, the message's Reason is logged instead.
		if (msg.RewardResult != null)
		{
			type = DecompositeShopSkipTimeRewardResult(msg.RewardResult).Type;
		}
		else if (msg.Reward != null)
		{
			type = DecompositeShopSkipTimeReward(msg.Reward).Type;
		}
		if (type.HasValue)
		{
			// A Type outside the four time-skip resources adds no Type key. Reason is not added
			// either, because type has a value.
			switch (type.Value)
			{
				case Resource.HammerTS:
					props["Type"] = "Hammer";
					break;
				case Resource.ClearTS:
					props["Type"] = "Clear";
					break;
				case Resource.UndoTS:
					props["Type"] = "Undo";
					break;
				case Resource.UpgradeTS:
					props["Type"] = "Upgrade";
					break;
			}
		}
		else
		{
			props["Reason"] = msg.Reason;
		}
		
		// An unmatched event type leaves Event unset, but the Video event is still logged.
		switch (msg.Event)
		{
			case AdsVideoEventMessage.EventType.Opening:
				props["Event"] = "OnAdOpening";
				break;
			case AdsVideoEventMessage.EventType.Started:
				props["Event"] = "OnAdStarted";
				break;
			case AdsVideoEventMessage.EventType.Rewarded:
				props["Event"] = "OnAdRewarded";
				break;
			case AdsVideoEventMessage.EventType.LeavingApp:
				props["Event"] = "OnAdLeavingApplication";
				break;
		}
		
		FBLogAppEvent("Video", props);		
	}

	private void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
	{
		// The product id is resolved to its content kind. Content outside the five listed kinds
		// throws before anything is logged.
		var productContent = ProductsMeta.GetProductContentId(msg.Id);
		var props = new Dictionary<string, object>();
		
		var reward = DecompositeShopReward(msg.Data.Reward);
		
		switch (productContent)
		{
			case ProductContentId.Undo:
				props["contentType"] = "Undo";
				break;
			case ProductContentId.Upgrade:
				props["contentType"] = "Upgrade";
				break;
			case ProductContentId.Clear:
				props["contentType"] = "Clear";
				break;
			case ProductContentId.Hammer:
				props["contentType"] = "Hammer";
				break;
			case ProductContentId.RemoveAds:
				props["contentType"] = "RemoveAds";
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		props["contentId"] = ProductsMeta.GetProductString(msg.Id);
		// numItems falls back to 0 when the reward decomposes to null.
		props["numItems"] = reward != null ? reward.Amount : 0;
		props["currency"] = msg.Product.metadata.isoCurrencyCode;
		props["price"] = msg.Product.metadata.localizedPrice;
		
		// All three outcomes send the same props; only FailedBuy adds the failure reason.
		switch (msg.Event)
		{
			case PurchasesEventMessage.EventType.StartBuy:
				FBLogAppEvent("Initiated Checkout", props);
				break;
			case PurchasesEventMessage.EventType.SuccessBuy:
				
				FBLogAppEvent("Purchased", props);
				
				var parameters = new Dictionary<string, object>();
				parameters["ProductId"] = productContent.ToString();
				parameters["TransactionId"] = msg.Product.transactionID;

				// Revenue is reported as the localized price cast to float, plus the ISO currency
				// code. Its parameters are a separate dictionary holding the content enum name and
				// the store transaction id.
				FB.LogPurchase((float)msg.Product.metadata.localizedPrice,msg.Product.metadata.isoCurrencyCode,parameters);
				
				break;
			case PurchasesEventMessage.EventType.FailedBuy:
				props["failureRreason"] = msg.FailureReason;
				FBLogAppEvent("Purchase Cancelled", props);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		
	}

	private void OnGameRestartUIMessage(object sender, GameRestartUIMessage msg)
	{
		// Nothing is logged for a restart out of tutorial mode, or when the current level's
		// recorded top grade is 0 or below.
		if (msg.LastTutorMode) return;
		var topGrade = GameApp.Instance.UserData.GetLevelTopGrade(msg.CurrentLevel);
		if (topGrade <= 0)
		{
			return;
		}
		
		var props = new Dictionary<string, object>();
		props["Part"] = msg.LastLevel;
		props["Grade"] = msg.LastTopGrade;
		props["Score"] = msg.LastScores;
		// BackgroundIndex is reported one-based, e.g. index 0 is sent as 1.
		props["Back"] = msg.BackgroundIndex + 1;
		props["Position"] = msg.FromMenu.ToString();
		props["StartGrade"] = msg.CurrentGrade;
		
		FBLogAppEvent("Restart", props);
	}

	private void OnGameEndMessage(object sender, GameEndMessage msg)
	{
		var props = new Dictionary<string, object>();
		props["Score"] = msg.Result.TotalScore;
		switch (msg.Result.Result)
		{
			case GameResults.State.Win:
				// A negative LevelUnlocked logs nothing. Play time is truncated to whole minutes
				// (4m59s gives 4), and the description reads e.g. "Part 3 unlocked". Results other
				// than Win and Lose log nothing.
				if (msg.Result.LevelUnlocked >= 0)
				{
					props["Part"] = msg.Result.LevelUnlocked;
					props["_valueToSum"] = (int)msg.Result.PlayTime.TotalMinutes;
					props["fb_description"] = "Part "+ msg.Result.LevelUnlocked +" unlocked";

					FBLogAppEvent("fb_mobile_achievement_unlocked", props);
				}

				break;
			case GameResults.State.Lose:
				props["Part"] = msg.Result.PlayLevel;
				props["Grade"] = msg.Result.MaxGrade;
				FBLogAppEvent("GO", props);
				break;
		}
	}

	private void OnBoosterUsedMessage(object sender, BoosterUsedMessage msg)
	{
		var props = new Dictionary<string, object>();
		switch (msg.Booster)
		{
			case Resource.UndoBooster:
				props["Boost"] = "Undo";
				break;
			case Resource.ClearBooster:
				props["Boost"] = "Clear";
				break;
			case Resource.UpgradeBooster:
				props["Boost"] = "Upgrade";
				break;
			case Resource.HammerBooster:
				props["Boost"] = "Hammer";
				break;
		}

		// fb_success is 0 for a cancelled use and 1 otherwise. A booster outside the four listed
		// leaves Boost unset, but the event is still sent.
		props["fb_success"] = msg.IsCancel ? 0 : 1;;
		FBLogAppEvent("Boost", props);
	}

	private void OnTopGradeMessage(object sender, TopGradeMessage msg)
	{
		// Only grades that are a new top for the user are logged. fb_level joins part and grade,
		// e.g. level 2 with grade 5 gives "p2g5".
		if (!msg.IsTopUserGrade)
		{
			return;
		}
		var props = new Dictionary<string, object>{
			
			{"fb_level", "p"+ msg.Level+"g"+msg.TopGrade},
			{"Grade", msg.TopGrade},
			{"Part",  msg.Level}
		};
		
		FBLogAppEvent("fb_mobile_level_achieved", props);
		
	}

	private void OnTutorialPartPassedMessage(object sender, TutorialPartPassedMessage msg)
	{
		var mode = "";
		// Both mappings throw on an unknown value, so no event is logged in that case. fb_success
		// is fixed at 1.
		switch (msg.Mode)
		{
			case TutorialPartPassedMessage.StartMode.Intro:
				mode = "Intro";
				break;
			case TutorialPartPassedMessage.StartMode.Settings:
				mode = "Settings";
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		var type = "";
		switch (msg.Type)
		{
			case TutorialPartPassedMessage.PartType.GamePlay:
				type = "GP";
				break;
			case TutorialPartPassedMessage.PartType.Undo:
				type = "Undo";
				break;
			case TutorialPartPassedMessage.PartType.Upgrade:
				type = "Upgrade";
				break;
			case TutorialPartPassedMessage.PartType.Clear:
				type = "Clear";
				break;
			case TutorialPartPassedMessage.PartType.Hammer:
				type = "Hammer";
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		var props = new Dictionary<string, object>{
			{"fb_content_id", type},
			{"Mode", mode},
			{"fb_success", 1}
		};
		FBLogAppEvent("fb_mobile_tutorial_completion", props);
	}

	private void OnGameAppMessage(object sender, GameAppEventMessage msg)
	{
	}

	
	private void FacebookInit()
	{
	
		// Both branches end in FB.ActivateApp: directly when the SDK is already up, or from
		// InitCallback once FB.Init completes.
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	private void InitCallback ()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity (bool isGameShown)
	{
		// Used as FB.Init's hide callback. It writes absolute values, so any timeScale set
		// elsewhere is replaced by 1 when the game is shown again.
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	private void FBLogAppEvent(string name,Dictionary<string, object> props = null, int? valueToSumm = null)
	{
		// Each pair is formatted as "[Key:Value]" and joined with commas, e.g. "FB LOG [Share] -
		// [Grade:3],[Part:1]".
		Debug.Log("FB LOG ["+ name +"] - " + String.Join(",",props.Select(p => "["+p.Key+":"+p.Value+"]")));
		
		// valueToSumm goes to the SDK as the event's value-to-sum argument, and props become the
		// event parameters.
		FB.LogAppEvent(name, valueToSumm, props);
	}
}
