/*
 * Asks whether to leave the game, playing the open animation on entry. Yes plays its animation and
 * then calls Application.Quit. No disables the menu's input, plays its animation and pops back to
 * the previous menu.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class QuitUI : BaseMenuUI {
    public override MenuType Type {
        get { return MenuType.Quit; }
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

    public void NoPressed() {
        StartCoroutine(AnimNoButtonCoroutine());
    }

    /// <summary>
    /// The animator stays enabled from the open animation until the close animation ends.
    /// </summary>
    private IEnumerator AnimOpenCoroutine() {
        Anim.enabled = true;
        yield return PlayAnimation("Exit_open");
    }

    private IEnumerator AnimCloseCoroutine() {
        yield return PlayAnimation("Exit_close");
        Anim.enabled = false;
    }

    private IEnumerator AnimNoButtonCoroutine() {
        SetInteractibleUI(false);
        yield return PlayAnimation("Exit_no");
        MenuManagerUI.Instance.PopMenu();
    }

    private IEnumerator AnimYesButtonCoroutine() {
        yield return PlayAnimation("Exit_yes");
        Application.Quit();
    }
}
