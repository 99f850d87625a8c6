using System;
using Kochava;
using UnityEngine;
using UnityEngine.Events;
using Event = Kochava.Event;
using EventType = Kochava.EventType;

public class KochavaController : AnalyticsBase
{
    // =========================
    // General Settings
    // =========================
    [Header("Settings")]
    public bool appAdLimitTracking;        //Determins whether the SDK should start in ad limit tracking state or not.
    public Kochava.DebugLogLevel logLevel; //This sets the SDK debug log output level.
    public bool sleepOnStart;

    // =========================
    // Attribution Callback
    // =========================
    [Header("Attribution Callback")]
    public bool requestAttributionCallback; //This determins whether the SDK should send attribution callback or not.
    [Serializable] public class AttributionChangeEvent : UnityEvent<string> {}
    public AttributionChangeEvent attributionChangeEvent; //This event allow the game to act according to the attribution callback result.

    // =========================
    // Intelligent Consent Management 
    // =========================
    [Header("Intelligent Consent Management")]
    public bool intelligentConsentManagement; //Determine whether the app will use ICM or not.
    public bool manualManagedConsentRequirements;
    [Serializable] public class ConsentStatusChangeEvent : UnityEvent {}
    public ConsentStatusChangeEvent consentStatusChangeEvent; //This event allow the game to act according to the consent manager consent status.

    // =========================
    // App Guid Settings
    // =========================
    [Header("App GUID Configuration")]
    public string appGUID_UnityEditor = "";
    public string appGUID_iOS = "";
    public string appGUID_Android = "";
    public string appGUID_WindowsStoreUWP = "";
    public string appGUID_WindowsPC = "";
    public string appGUID_MacOS = "";
    public string appGUID_Linux = "";
    public string appGUID_WebGL = "";

    // =========================
    // Affiliation Partner
    // =========================
    [Header("Partner Configuration (Optional)")]
    public string kochavaPartnerName = "";
    public string kochavaPartnerApp = "";

    protected override void OnInit()
    {
        string kochavaAppId = appGUID_UnityEditor;
#if UNITY_ANDROID
        string platformAppId = appGUID_Android;
#elif UNITY_IOS
        string platformAppId = appGUID_iOS;
#elif UNITY_WSA
        string platformAppId = appGUID_WindowsStoreUWP;
#elif UNITY_STANDALONE_WIN
        string platformAppId = appGUID_WindowsPC;
#elif UNITY_STANDALONE_OSX
        string platformAppId = appGUID_MacOS;
#elif UNITY_STANDALONE_LINUX
        string platformAppId = appGUID_Linux;
#elif UNITY_WEBGL
        string platformAppId = appGUID_WebGL;
#else
        string platformAppId = "";
#endif
        if (platformAppId.Length > 0)
        {
            kochavaAppId = platformAppId;
        }

        Tracker.Config.SetLogLevel(logLevel);
        Tracker.Config.SetAppGuid(kochavaAppId);
        Tracker.Config.SetRetrieveAttribution(requestAttributionCallback);
        Tracker.Config.SetIntelligentConsentManagement(intelligentConsentManagement);
        Tracker.Config.SetPartnerName(kochavaPartnerName);
        Tracker.Config.SetPartnerApp(kochavaPartnerApp);
        Tracker.Config.SetSleep(sleepOnStart);

        if (!PlayerPrefs.HasKey("kou__latset"))
        {
            Tracker.Config.SetAppLimitAdTracking(appAdLimitTracking);

            PlayerPrefs.SetInt("kou__latset", 1);
        }

        Tracker.Initialize();

        if (requestAttributionCallback && attributionChangeEvent != null)
        {
            Tracker.SetAttributionHandler(delegate (string attribution) { attributionChangeEvent.Invoke(attribution); });
        }

        if (intelligentConsentManagement && consentStatusChangeEvent != null)
        {
            Tracker.SetConsentStatusChangeHandler(delegate { consentStatusChangeEvent.Invoke(); });
        }
        
        DontDestroyOnLoad(this.gameObject);
        MessagesSystem.AddListener<GameAppEventMessage>(OnGameAppMessage);
        MessagesSystem.AddListener<TutorialPartPassedMessage>(OnTutorialPartPassedMessage);
        MessagesSystem.AddListener<TopGradeMessage>(OnTopGradeMessage);
        MessagesSystem.AddListener<BoosterUsedMessage>(OnBoosterUsedMessage);
        MessagesSystem.AddListener<GameEndMessage>(OnGameEndMessage);
        MessagesSystem.AddListener<GameRestartUIMessage>(OnGameRestartUIMessage);
        MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
    }

    private void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
    {
    }

    private void OnGameRestartUIMessage(object sender, GameRestartUIMessage msg)
    {
        if(msg.LastTutorMode) return;
        var kevent = new Event("Restart");
        kevent.SetCustomValue("Grade", msg.LastTopGrade);
        kevent.SetCustomValue("Part", msg.LastLevel);
        kevent.SetCustomValue("Score", msg.LastScores);
        kevent.SetCustomValue("Back", (msg.BackgroundIndex+1));
        kevent.SetCustomValue("Position", msg.FromMenu.ToString());
        kevent.SetCustomValue("StartGrade", msg.CurrentGrade);
        
        Tracker.SendEvent(kevent);
    }

    private void OnGameEndMessage(object sender, GameEndMessage msg)
    {
        switch (msg.Result.Result)
        {
            case GameResults.State.Win:
                var winEntry = new Event("Part Complete");
                winEntry.SetCustomValue("Score", msg.Result.TotalScore);
                winEntry.SetCustomValue("Part", msg.Result.PlayLevel);
                Tracker.SendEvent(winEntry);
                break;
            case GameResults.State.Lose:
                var loseEntry = new Event("GO");
                loseEntry.SetCustomValue("Score", msg.Result.TotalScore);
                loseEntry.SetCustomValue("Part", msg.Result.PlayLevel);
                loseEntry.SetCustomValue("Grade", msg.Result.MaxGrade);
                Tracker.SendEvent(loseEntry);
                break;
        }
    }

    private void OnBoosterUsedMessage(object sender, BoosterUsedMessage msg)
    {
        var e = new Event("Boost");
        switch (msg.Booster)
        {
            case Resource.UndoBooster:
                e.SetCustomValue("Boost", "Undo");
                break;
            case Resource.ClearBooster:
                e.SetCustomValue("Boost", "Clear");
                break;
            case Resource.UpgradeBooster:
                e.SetCustomValue("Boost", "Upgrade");
                break;
            case Resource.HammerBooster:
                e.SetCustomValue("Boost", "Hammer");
                break;
        }

        if (msg.IsCancel)
        {
            e.SetCustomValue("Success", "0");
        }
        else
        {
            e.SetCustomValue("Success", "1");
        }
        
        Tracker.SendEvent(e);
    }

    private void OnTopGradeMessage(object sender, TopGradeMessage msg)
    {
        if(!msg.IsTopUserGrade) return;
        var e = new Event(EventType.LevelComplete);
        e.name = "p" + msg.Level + "g" + msg.TopGrade;
        e.SetCustomValue("Grade", msg.TopGrade);
        e.SetCustomValue("Part", msg.Level);
        
        Tracker.SendEvent(e);
    }
    

    private void OnTutorialPartPassedMessage(object sender, TutorialPartPassedMessage msg)
    {
        var e = new Event(EventType.TutorialComplete);
        
        switch (msg.Mode)
        {
            case TutorialPartPassedMessage.StartMode.Intro:
                e.SetCustomValue("mode", "Intro");
                break;
            case TutorialPartPassedMessage.StartMode.Settings:
                e.SetCustomValue("mode" , "Settings");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (msg.Type)
        {
            case TutorialPartPassedMessage.PartType.GamePlay:
                e.name = "GP";
                break;
            case TutorialPartPassedMessage.PartType.Undo:
                e.name = "Undo";
                break;
            case TutorialPartPassedMessage.PartType.Upgrade:
                e.name = "Upgrade";
                break;
            case TutorialPartPassedMessage.PartType.Clear:
                e.name = "Clear";
                break;
            case TutorialPartPassedMessage.PartType.Hammer:
                e.name = "Hammer";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        e.SetCustomValue("Success", "1");

        Tracker.SendEvent(e);
    }

    private void OnGameAppMessage(object sender, GameAppEventMessage msg)
    {
    }
    
}
