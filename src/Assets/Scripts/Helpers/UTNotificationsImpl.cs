/*
 * Schedules and cancels local notifications through the UTNotifications manager and, once
 * permission is granted, subscribes to Firebase messaging events and turns on push notifications.
 * RequestGrant must run first, since it initializes the manager and settles IsGranted. Each
 * scheduled notification gets an integer id from the nested State. State persists the id counter
 * and the pending fire times as JSON in PlayerPrefs, so they outlive restarts. SendNotification,
 * Cancel and IsScheduled all go through the lazily loaded State and pass ids to callers as decimal
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class UTNotificationsImpl : MonoBehaviour, INotificationsImpl
{
    private const float WaitFocusSeconds = 2f;
    private const string NotifyStateKey = "NotifyState";

    [JsonObject]
    private class State
    {
        [JsonProperty("IdCounter")] private int _idCounter;
        /// <summary>
        /// Pairs of notification id and fire time; entries whose time has passed are pruned on
        /// every restore and save.
        /// </summary>
        [JsonProperty("Records")] private List<Tuple<int, DateTime>> _records = new List<Tuple<int, DateTime>>();

        public bool RecordExists(int id)
        {
            // Does not prune, so a record whose fire time has passed still counts until the next
            // save or reload.
            return _records.FirstOrDefault(t => t.Item1 == id) != null;
        }

        public int GenerateRecord(DateTime dateTime)
        {
            // Ids start at 0 and rise by one per notification; the counter is saved with the
            // records, so ids are not reused after a restart.
            var id = _idCounter++;
            _records.Add(new Tuple<int, DateTime>(id, dateTime));
            SaveState(this);
            return id;
        }

        public void RemoveRecord(int id)
        {
            var index = _records.FindIndex(t => t.Item1 == id);
            if (index < 0)
                return;

            _records.RemoveAt(index);
            SaveState(this);
        }

        public static State RestoreState()
        {
            try
            {
                var json = PlayerPrefs.GetString(NotifyStateKey);

                // An empty or missing key yields a fresh State with counter 0.
                State state = !string.IsNullOrEmpty(json) ? JsonConvert.DeserializeObject<State>(json) : new State();

                state.RemoveExpiredRecords();

                return state;
            }
            catch (Exception e)
            {
                // Unreadable JSON is logged and replaced by a fresh State, which restarts the
                // counter at 0.
                Debug.LogException(e);
                return new State();
            }
        }

        private static void SaveState(State state)
        {
            state.RemoveExpiredRecords();

            var json = JsonConvert.SerializeObject(state);
            PlayerPrefs.SetString(NotifyStateKey, json);
            PlayerPrefs.Save();
        }

        private void RemoveExpiredRecords()
        {
            var now = DateTime.Now;
            _records.RemoveAll(t => t.Item2 < now);
        }
    }

    private State _state;
    private bool _granted;
    private bool _focusTrigger;

    public bool IsGranted => _granted;

    /// <summary>
    /// Loads from PlayerPrefs on first use only; later calls share the same instance.
    /// </summary>
    private State NotifyState => _state ?? (_state = State.RestoreState());

    private void Awake()
    {
    }

    public Coroutine RequestGrant()
    {
        return StartCoroutine(RequestGrantCoroutine());
    }

    private IEnumerator RequestGrantCoroutine()
    {
        Debug.Log("-> UTNotificationsImpl Initialize");

        UTNotifications.Manager.Instance.Initialize(false, 0, false); // request local notifications are granted
        _granted = UTNotifications.Manager.Instance.NotificationsAllowed();

        // Not yet granted: wait for up to WaitFocusSeconds of focused time, ending early when
        // OnApplicationFocus reports regained focus, and only then query permission again; if the
        // wait times out, _granted stays false.
        if (!_granted)
        {
            var timer = 0f;
            _focusTrigger = false;

            // sleep WaitFocusSeconds if app has focus
            // note: the application focus can change during the wait, we should wait for full focus time
            // note: or break wait if focus changed, so IOS will show grant dialog one by one
            while (timer < WaitFocusSeconds && !_focusTrigger)
            {
                if (Application.isFocused)
                    timer += Time.deltaTime;

                yield return null;
            }

            if (_focusTrigger)
                _granted = UTNotifications.Manager.Instance.NotificationsAllowed();
        }

        // Firebase token registration, the message handlers and push notifications are set up only
        // when permission is granted.
        if (_granted)
        {
            FirebaseMessaging.TokenRegistrationOnInitEnabled = true;
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            UTNotifications.Manager.Instance.SetNotificationsEnabled(true);
            UTNotifications.Manager.Instance.SetPushNotificationsEnabled(true); // request remote notifications
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
            return;

        // Only a gain of focus sets the flag; RequestGrantCoroutine resets it before waiting.
        _focusTrigger = true;
    }

    public bool IsScheduled(string id)
    {
        int nativeId = ConvertId(id);
        return NotifyState.RecordExists(nativeId);
    }

    public string SendNotification(string title, string text, DateTime fireTime)
    {
        // The record is saved before the native call, so IsScheduled reports it at once.
        var id = NotifyState.GenerateRecord(fireTime);

        Debug.LogFormat("UT Push.Send {0}, {1}, {2} -> {3}", title, text, fireTime, id);
        UTNotifications.Manager.Instance.ScheduleNotification(fireTime, title, text, id);

        return id.ToString();
    }

    public void Cancel(string id)
    {
        int nativeId = ConvertId(id);

        Debug.LogFormat("UT NotificationsImpl.Cancel {0}", nativeId);

        UTNotifications.Manager.Instance.CancelNotification(nativeId);
        NotifyState.RemoveRecord(nativeId);
    }

    /// <summary>
    /// Parses a string id handed out by SendNotification; text that is not an integer gives -1.
    /// </summary>
    private int ConvertId(string id)
    {
        int intId;
        return int.TryParse(id, out intId) != true ? -1 : intId;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("FCM Received Registration Token: " + token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.LogFormat("FCM Recieve [{0}]: {1} ", e.Message.MessageId, e.Message.RawData);
        if (e.Message.Data != null && e.Message.Data.Count > 0)
            Debug.LogFormat(" - data: {0}", string.Join(", ", e.Message.Data.Select(p => "{" + p.Key + " : " + p.Value + "}")));
    }
}
