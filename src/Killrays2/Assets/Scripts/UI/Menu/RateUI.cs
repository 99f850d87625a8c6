/*
 * Prompts the player to rate the game, recording in UserData when the prompt was shown and whether
 * it should stop appearing. Yes and Close both set RateUsDisabled, while Later only pops the menu.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class RateUI : BaseMenuUI {
    public override MenuType Type {
        get { return MenuType.Rate; }
    }

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data) {
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu) {
        yield return AnimCloseCoroutine();
    }

    public void YesPressed() {
        StartCoroutine(AnimYesButtonCoroutine());
    }

    public void LaterPressed() {
        StartCoroutine(AnimLaterButtonCoroutine());
    }

    /// <summary>
    /// Closes at once with no button animation, and suppresses future prompts.
    /// </summary>
    public void ClosePressed() {
        GameApp.Instance.UserData.RateUsDisabled = true;
        MenuManagerUI.Instance.PopMenu();
    }

    private IEnumerator AnimOpenCoroutine() {
        Anim.enabled = true;
        yield return PlayAnimation("Like_open");
        // The time is stored only after the open animation completes.
        GameApp.Instance.UserData.RateUsShown = DateTime.Now;
    }

    private IEnumerator AnimCloseCoroutine() {
        yield return PlayAnimation("Like_close2");
        Anim.enabled = false;
    }

    private IEnumerator AnimLaterButtonCoroutine() {
        SetInteractibleUI(false);
        yield return PlayAnimation("Like_later");
        MenuManagerUI.Instance.PopMenu();
    }

    private IEnumerator AnimYesButtonCoroutine() {
        SetInteractibleUI(false);
        yield return PlayAnimation("Like_yes");
        // The rate page is opened before the prompt is disabled and the menu popped.
        GameApp.Instance.OpenRateUs();
        GameApp.Instance.UserData.RateUsDisabled = true;
        MenuManagerUI.Instance.PopMenu();
    }
}
