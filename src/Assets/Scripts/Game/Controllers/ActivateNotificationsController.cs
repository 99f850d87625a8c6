/*
 * Pushes the Notifications menu when the player leaves the Shop menu, provided notifications are
 * off, the allow-notifications prompt was last shown at least three days ago, and at least one
 * Cooldown found among loaded objects is still charging. Only one coroutine runs at a time, and it
 * waits until no menu is open before checking.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ActivateNotificationsController : MonoBehaviour
{
    private Cooldown[] _cooldowns;
    private Coroutine _scenario;

    void Start()
    {
        _cooldowns = Resources.FindObjectsOfTypeAll<Cooldown>();
        MessagesSystem.AddListener<MenuStackChanged>(OnMenuStackChanged);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<MenuStackChanged>(OnMenuStackChanged);
    }

    private void OnMenuStackChanged(object sender, MenuStackChanged msg)
    {
        if (GameApp.Instance.UserData.NotificationsActive)
        {
            return;
        }

        if (GameApp.Instance.UserData.AllowNotificationsShown + TimeSpan.FromDays(3) > DateTime.Now)
        {
            return;
        }

        if (msg.FromMenu?.Type == MenuType.Shop && _scenario == null)
        {
            _scenario = StartCoroutine(ScenarioCoroutine());
        }
    }

    private IEnumerator ScenarioCoroutine()
    {
        yield return new WaitWhileAnyMenuOpen();

        if (_cooldowns.Any(c => c.IsCharging))
        {
            MenuManagerUI.Instance.PushMenu(MenuType.Notifications);
        }

        // Clearing the handle lets a later Shop exit start the scenario again, and it is cleared
        // even when no menu was pushed.
        _scenario = null;
    }
}
