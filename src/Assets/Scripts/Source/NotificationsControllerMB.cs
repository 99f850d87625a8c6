/*
 * Singleton component that turns on notifications and keeps one local notification scheduled for
 * the charging cooldown that finishes first. Activation adds a UTNotificationsImpl to the same
 * object and waits for its permission request. If permission is granted, it starts a loop that
 * runs once a second. The scheduled notification's id is kept in PlayerPrefs, so one from an
 * earlier session can still be cancelled.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class NotificationsControllerMB : MonoSingleton<NotificationsControllerMB>
{
    private const string CooldownNotifyKey = "CooldownNotifyKey";

    private INotificationsImpl _impl;
    private Coroutine _activation;

    public bool IsActivated => _impl != null && _impl.IsGranted;

    private string CooldownId
    {
        get { return PlayerPrefs.GetString(CooldownNotifyKey); }
        set { PlayerPrefs.SetString(CooldownNotifyKey, value); }
    }

    private void Start()
    {
        if (GameApp.Instance.UserData.NotificationsActive)
            Activate();
    }

    public Coroutine Activate()
    {
        // Calls made while an activation is running share its coroutine; _activation is cleared at
        // the end, so a later call starts a new activation.
        if (_activation != null)
            return _activation;

        _activation = StartCoroutine(ActivateCoroutine());

        return _activation;
    }

    private IEnumerator ActivateCoroutine()
    {
        Debug.Log("-> Activate Notifications");

        if (_impl == null)
            _impl = gameObject.AddComponent<UTNotificationsImpl>();

        yield return _impl.RequestGrant();

        if (_impl.IsGranted)
        {
            Debug.Log("-> Notifications is granted");
            StartCoroutine(CooldownsSchedulerCoroutine());
        }
        else
        {
            Debug.Log("-> Notifications is not granted!");
        }

        _activation = null;
    }

    private IEnumerator CooldownsSchedulerCoroutine()
    {
        var cooldowns = Resources.FindObjectsOfTypeAll<Cooldown>();
        Cooldown activeCooldown = null;

        // activeCooldown starts null, so the first tick with a charging cooldown cancels any
        // stored id and schedules anew.
        while (true)
        {
            if (cooldowns.Any(c => c.IsCharging))
            {
                var closestCooldown = cooldowns
                    .Where(c => c.IsCharging)
                    .OrderBy(c => c.Remaining())
                    .FirstOrDefault();

                if (activeCooldown != closestCooldown)
                {
                    activeCooldown = closestCooldown;

                    // Fires 3 seconds after the cooldown should end; with 90 s remaining, the
                    // notification is set for now plus 93 s.
                    var fireTime = DateTime.Now + activeCooldown.Remaining() + TimeSpan.FromSeconds(3);

                    var title = "2048 Guns";
                    var text = Localization.GetString("text_push_cooldown");

                    if (!string.IsNullOrEmpty(CooldownId))
                        _impl.Cancel(CooldownId);

                    CooldownId = _impl.SendNotification(title, text, fireTime);
                }
            }
            else if (!string.IsNullOrEmpty(CooldownId))
            {
                _impl.Cancel(CooldownId);
                CooldownId = null;
                activeCooldown = null;
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
