/*
 * Menu that asks the player to allow notifications; opening it records the current time as the
 * moment the prompt was shown. The later button only pops the menu. The allow button marks
 * notifications as active in user data, waits for the notifications controller to activate, then
 * pops.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationsUI : BaseMenuUI
{
    public override MenuType Type => MenuType.Notifications;

    //------------------------------------------------------------------------------------------------------------------
    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        yield return AnimCloseCoroutine();
    }

    //------------------------------------------------------------------------------------------------------------------
    public void AllowPressed()
    {
        StartCoroutine(AnimAllowButtonCoroutine());
    }

    public void LaterPressed()
    {
        StartCoroutine(AnimLaterButtonCoroutine());
    }

    //------------------------------------------------------------------------------------------------------------------
    private IEnumerator AnimOpenCoroutine()
    {
        GameApp.Instance.UserData.AllowNotificationsShown = DateTime.Now;
        
        Anim.enabled = true;
        yield return PlayAnimation("Terms_open");
    }

    private IEnumerator AnimCloseCoroutine()
    {
        yield return PlayAnimation("Terms_close");
        Anim.enabled = false;
    }

    private IEnumerator AnimLaterButtonCoroutine()
    {
        // Input is turned off before the animation, so a second press cannot start another pop.
        SetInteractibleUI(false);
        yield return PlayAnimation("Terms_link");
        MenuManagerUI.Instance.PopMenu();
    }

    private IEnumerator AnimAllowButtonCoroutine()
    {
        SetInteractibleUI(false);
        yield return PlayAnimation("Terms_yes");
        GameApp.Instance.UserData.NotificationsActive = true;
        // The menu pops only after activation finishes.
        yield return NotificationsControllerMB.Instance.Activate();
        MenuManagerUI.Instance.PopMenu();
    }
}
