/*
 * Forwards the same gameplay messages to Firebase Analytics, and keeps Firebase user properties in
 * step with the player's resources and settings. OnInit only subscribes handlers on
 * MessagesSystem; unlike the Facebook controller, it starts no SDK initialization. Event handlers
 * build string-keyed dictionaries and call LogEvent, which converts each value into a typed
 * Firebase Parameter. User-property handlers call FirebaseAnalytics.SetUserProperty directly:
 * UserDataLoadMessage seeds every property when msg.Default is set, and ResourceChangedMessage and
 * UserDataPropertyChanged update single ones later. Several event names and keys differ from the
 * Facebook side, such as "Part Complete", "Grade Open" and "Tutorial".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Parameter = Firebase.Analytics.Parameter;

public class FirebaseAnalyticsController : AnalyticsBase
{
	protected override void OnInit()
	{
		MessagesSystem.AddListener<GameAppEventMessage>(OnGameAppMessage);
		MessagesSystem.AddListener<TutorialPartPassedMessage>(OnTutorialPartPassedMessage);
		MessagesSystem.AddListener<TopGradeMessage>(OnTopGradeMessage);
		MessagesSystem.AddListener<BoosterUsedMessage>(OnBoosterUsedMessage);
		MessagesSystem.AddListener<GameEndMessage>(OnGameEndMessage);
		MessagesSystem.AddListener<GameRestartUIMessage>(OnGameRestartUIMessage);
		MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
		MessagesSystem.AddListener<AdsVideoEventMessage>(OnAdsVideoEventMessage);
		MessagesSystem.AddListener<InviteEventMessage>(OnInviteEventMessage);
		MessagesSystem.AddListener<ResourceChangedMessage>(OnResourceChangedMessage);
		MessagesSystem.AddListener<UserDataPropertyChanged>(OnUserDataPropertyChanged);
		MessagesSystem.AddListener<UserDataLoadMessage>(OnUserDataLoadMessage);
		MessagesSystem.AddListener<ShareResultsMessage>(OnShareResultsMessage);
	}

	/// <summary>
	/// Overrides the base menu-timing hook. Only the GameHint menu is reported, with its duration
	/// in milliseconds as a double, e.g. 1.5 s gives 1500.
	/// </summary>
	protected override void OnTrackMenuEvent(MenuType type, TimeSpan time)
	{
		if (type == MenuType.GameHint)
		{
			var eventProperties = new Dictionary<string, object>
			{
				{"Time", time.TotalMilliseconds}
			};
			LogEvent("WindowGameHint", eventProperties);
		}
	}

	private void OnShareResultsMessage(object sender, ShareResultsMessage msg)
	{
		var props = new Dictionary<string, object>{
			{"Grade", msg.Grade},
			{"Part", msg.Level}
		};
		LogEvent("Share", props);
	}

	private void OnUserDataLoadMessage(object sender, UserDataLoadMessage msg)
	{
		// Acts only when msg.Default is set. It then writes every tracked resource count and the
		// three on/off settings as string user properties. These names must match those in
		// OnResourceChangedMessage and OnUserDataPropertyChanged, or Firebase keeps two separate
		// properties.
		if (!msg.Default) return;
		
		FirebaseAnalytics.SetUserProperty("Clear",msg.Data.Get(Resource.ClearBooster).ToString());
		FirebaseAnalytics.SetUserProperty("Upgrade",msg.Data.Get(Resource.UpgradeBooster).ToString());
		FirebaseAnalytics.SetUserProperty("Hammer",msg.Data.Get(Resource.HammerBooster).ToString());
		FirebaseAnalytics.SetUserProperty("Undo",msg.Data.Get(Resource.UndoBooster).ToString());
		FirebaseAnalytics.SetUserProperty("NoADS",msg.Data.Get(Resource.RemoveAds).ToString());
		FirebaseAnalytics.SetUserProperty("Videos Reward",msg.Data.Get(Resource.VideoRewardsCounter).ToString());
		FirebaseAnalytics.SetUserProperty("PromoCode Reward",msg.Data.Get(Resource.InviterRewardCounter).ToString());
		FirebaseAnalytics.SetUserProperty("Best Score",msg.Data.Get(Resource.TopScore).ToString());
		FirebaseAnalytics.SetUserProperty("Part",msg.Data.Get(Resource.OpenLevel).ToString());
		
		FirebaseAnalytics.SetUserProperty("Sound",msg.Data.SoundsEnabled ? "On" : "Off" );
		FirebaseAnalytics.SetUserProperty("Music",msg.Data.MusicEnabled ? "On" : "Off");
		FirebaseAnalytics.SetUserProperty("Notification",msg.Data.NotificationsActive ? "On" : "Off");
	}

	private void OnUserDataPropertyChanged(object sender, UserDataPropertyChanged msg){
		// The cases use nameof, so they match the names "SoundsEnabled", "MusicEnabled" and
		// "NotificationsActive"; any other changed property is ignored.
		switch (msg.Name)
		{
			case nameof(msg.Data.SoundsEnabled):
				FirebaseAnalytics.SetUserProperty("Sound",msg.Data.SoundsEnabled ? "On" : "Off" );
				break;
			case nameof(msg.Data.MusicEnabled):
				FirebaseAnalytics.SetUserProperty("Music",msg.Data.MusicEnabled ? "On" : "Off");
				break;
			case nameof(msg.Data.NotificationsActive):
				FirebaseAnalytics.SetUserProperty("Notification",msg.Data.NotificationsActive ? "On" : "Off");
				break;
		}
	}

	private void OnResourceChangedMessage(object sender, ResourceChangedMessage msg)
	{
		var propertyName = "";
		// A resource outside this list leaves propertyName empty, so nothing is sent. The value is
		// sent as its ToString text.
		switch (msg.Resource)
		{
			case Resource.ClearBooster:
				propertyName = "Clear";
				break;
			case Resource.UpgradeBooster:
				propertyName = "Upgrade";
				break;
			case Resource.HammerBooster:
				propertyName = "Hammer";
				break;
			case Resource.UndoBooster:
				propertyName = "Undo";
				break;
			case Resource.RemoveAds:
				propertyName = "NoADS";
				break;
			case Resource.VideoRewardsCounter:
				propertyName = "Videos Reward";
				break;
			case Resource.InviterRewardCounter:
				propertyName = "PromoCode Reward";
				break;
			case Resource.TopScore:
				propertyName = "Best Score";
				break;
			case Resource.OpenLevel:
				propertyName = "Part";
				break;
		}

		if (!String.IsNullOrEmpty(propertyName))
		{
			FirebaseAnalytics.SetUserProperty(propertyName,msg.Value.ToString());
		}
	}

	private void OnInviteEventMessage(object sender, InviteEventMessage msg)
	{
		var props = new Dictionary<string, object>();
		// An event value outside these four leaves Status unset, and PromoCode is logged without
		// parameters.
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

		LogEvent("PromoCode", props);
	}

	private void OnAdsVideoEventMessage(object sender, AdsVideoEventMessage msg)
	{
		var props = new Dictionary<string, object>();
		Resource? type = null;

		// A reward result wins over a plain reward. Without either, Reason is logged in place of
		// Type; an unlisted Type adds neither key.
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
		
		// An unmatched event type leaves Event unset, but Video is still logged.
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
		
		LogEvent("Video", props);		
	}

	private void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
	{
		// Content outside the five listed kinds throws before any event is logged. numItems is 0
		// when the reward decomposes to null.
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
		props["numItems"] = reward != null ? reward.Amount : 0;
		props["currency"] = msg.Product.metadata.isoCurrencyCode;
		props["price"] = msg.Product.metadata.localizedPrice;
		
		// Unlike the Facebook handler, SuccessBuy only logs the Purchased event, with no separate
		// revenue call. FailedBuy adds the failure reason to the shared props.
		switch (msg.Event)
		{
			case PurchasesEventMessage.EventType.StartBuy:
				LogEvent("Initiated Checkout", props);
				break;
			case PurchasesEventMessage.EventType.SuccessBuy:
				
				LogEvent("Purchased", props);
				break;
			case PurchasesEventMessage.EventType.FailedBuy:
				props["failureRreason"] = msg.FailureReason;
				LogEvent("Purchase Cancelled", props);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		
	}

	private void OnGameRestartUIMessage(object sender, GameRestartUIMessage msg)
	{
		// Skipped for restarts out of tutorial mode, and when the current level's top grade is 0
		// or below. Back is reported one-based.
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
		props["Back"] = msg.BackgroundIndex + 1;
		props["Position"] = msg.FromMenu.ToString();
		props["StartGrade"] = msg.CurrentGrade;
		
		LogEvent("Restart", props);
	}

	private void OnGameEndMessage(object sender, GameEndMessage msg)
	{
		var props = new Dictionary<string, object>();
		props["Score"] = msg.Result.TotalScore;
		switch (msg.Result.Result)
		{
			case GameResults.State.Win:
				// Only a win with LevelUnlocked of 0 or more logs "Part Complete". Whole minutes
				// of play go under Time, e.g. 7m30s gives 7. Other results log nothing.
				if (msg.Result.LevelUnlocked >= 0)
				{
					props["Part"] = msg.Result.LevelUnlocked;
					props["Time"] = (int)msg.Result.PlayTime.TotalMinutes;

					LogEvent("Part Complete", props);
				}

				break;
			case GameResults.State.Lose:
				props["Part"] = msg.Result.PlayLevel;
				props["Grade"] = msg.Result.MaxGrade;
				LogEvent("GO", props);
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

		// Success is 0 for a cancelled use and 1 otherwise. An unlisted booster leaves Boost
		// unset.
		props["Success"] = msg.IsCancel ? 0 : 1;;
		LogEvent("Boost", props);
	}

	private void OnTopGradeMessage(object sender, TopGradeMessage msg)
	{
		// Only a new top grade for the user is logged, with both grade and part.
		if (!msg.IsTopUserGrade)
		{
			return;
		}
		var props = new Dictionary<string, object>{
			{"Grade", msg.TopGrade},
			{"Part", msg.Level}
		};
		LogEvent("Grade Open", props);
	}

	private void OnTutorialPartPassedMessage(object sender, TutorialPartPassedMessage msg)
	{
		var mode = "";
		// Both mappings throw on an unknown value, so such messages log nothing. Success is fixed
		// at 1.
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
			{"ContentID", type},
			{"Mode", mode},
			{"Success", 1}
		};
		LogEvent("Tutorial",props);
	}

	private void OnGameAppMessage(object sender, GameAppEventMessage msg)
	{
		// AppPause logs nothing, AppLike logs "Like" with no parameters, and any other event type
		// throws.
		switch (msg.Event)
		{
			case GameAppEventMessage.EventType.AppPause:
				break;
			case GameAppEventMessage.EventType.AppLike:
				LogEvent("Like");
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
	
	private void LogEvent(string eventName, IDictionary<string, object> properties = null)
	{
		// A null or empty dictionary sends just the event name.
		if (properties != null && properties.Count > 0)
		{
			var parameters = properties.Select(p =>
			{
				Parameter parameter = null;
				// The Firebase parameter overload is chosen by runtime type: strings stay strings,
				// int and long widen to long, and float and double to double. Any other type, e.g.
				// a bool or decimal, falls through to its ToString text.
				if (p.Value is string)
				{
					parameter = new Parameter(p.Key, Convert.ToString(p.Value));
				}
				else if (p.Value is long || p.Value is int)
				{
					parameter = new Parameter(p.Key, Convert.ToInt64(p.Value));
				}
				else if (p.Value is double || p.Value is float)
				{
					parameter = new Parameter(p.Key, Convert.ToDouble(p.Value));
				}

				return (parameter ?? new Parameter(p.Key, Convert.ToString(p.Value)));
			});

			// Select is lazy; ToArray builds all the parameters right before the single Firebase
			// call.
			FirebaseAnalytics.LogEvent(eventName, parameters.ToArray());
		}
		else
		{
			FirebaseAnalytics.LogEvent(eventName);
		}
	}

	private void SetUserProperties(IDictionary<string, object> properties)
	{
	}
}
