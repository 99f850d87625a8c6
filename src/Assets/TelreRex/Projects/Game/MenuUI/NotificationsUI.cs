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
        MonoSingleton<GameApp>.Instance.UserData.AllowNotificationsShown = DateTime.Now;
        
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
        SetInteractibleUI(false);
        yield return PlayAnimation("Terms_link");
        MonoSingleton<MenuManagerUI>.Instance.PopMenu();
    }

    private IEnumerator AnimAllowButtonCoroutine()
    {
        SetInteractibleUI(false);
        yield return PlayAnimation("Terms_yes");
        MonoSingleton<GameApp>.Instance.UserData.NotificationsActive = true;
        yield return MonoSingleton<NotificationsControllerMB>.Instance.Activate();
        MonoSingleton<MenuManagerUI>.Instance.PopMenu();
    }
}
