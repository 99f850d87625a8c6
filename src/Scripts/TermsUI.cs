/*
 * Shows the terms menu with open and close animations. The link button opens the terms link after
 * its animation; the yes button disables input, grants consent on the tracker and pops the menu.
 */
using System.Collections;
using UnityEngine;

public class TermsUI : BaseMenuUI
{
    public override MenuType Type => MenuType.Terms;

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        yield return AnimCloseCoroutine();
    }

    public void YesPressed()
    {
        StartCoroutine(AnimYesButtonCoroutine());
    }
    
    public void LinkPressed()
    {
        StartCoroutine(AnimLinkButtonCoroutine());
    }
    
    /// <summary>
    /// The animator is enabled before opening and disabled again only after the close animation
    /// finishes.
    /// </summary>
    private IEnumerator AnimOpenCoroutine()
    {
        Anim.enabled = true;

        yield return PlayAnimation("Terms_open");
    }

    private IEnumerator AnimCloseCoroutine()
    {
        yield return PlayAnimation("Terms_close");

        Anim.enabled = false;
    }

    private IEnumerator AnimLinkButtonCoroutine()
    {
        yield return PlayAnimation("Terms_link");
        
        GameApp.Instance.OpenTermsLink();
    }

    private IEnumerator AnimYesButtonCoroutine()
    {
        // Input is disabled first so the yes or link button can't be pressed again while the
        // animation plays and the menu closes.
        SetInteractibleUI(false);
        
        yield return PlayAnimation("Terms_yes");
        
        // Consent is set only after the yes animation and before the menu is popped.
        Kochava.Tracker.SetConsentGranted(true);
        
        MenuManagerUI.Instance.PopMenu();
    }
}
