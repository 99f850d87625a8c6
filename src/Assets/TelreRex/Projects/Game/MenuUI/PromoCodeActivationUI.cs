/*
 * Menu where the player types a promo code and submits it. Opening resets the view to the input
 * state with an empty field and turns localization back on for the description text. Submit plays
 * an animation and, when the text is not empty, sends the code to the invites controller. Its
 * callback shows either the success view with the invited reward or the error view with a message
 * chosen by error kind, then clears the field. _state records which view is showing, so closing
 * plays the matching animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PromoCodeActivationUI : BaseMenuUI
{
#pragma warning disable 649

    [SerializeField]
    private GameObject _activateContainer;

    [SerializeField]
    private GameObject _successContainer;

    [SerializeField]
    private Text _textDescription;

    [SerializeField]
    private InputField _inputCode;

#pragma warning restore 649
    /// <summary>
    /// Which view is showing; it is set only through SwitchViewState.
    /// </summary>
    private State _state;

    public enum State
    {
        Activate, Success, Error
    }

    //------------------------------------------------------------------------------------------------------------------
    public override MenuType Type => MenuType.PromoCodeActivation;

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
    public void SubmitPressed()
    {
        StartCoroutine(AnimSubmitCoroutine());
    }

    //------------------------------------------------------------------------------------------------------------------
    private void SwitchViewState(State state)
    {
        // Error uses the same containers as Activate and differs only in the description text that
        // AnimErrorCoroutine writes.
        switch (state)
        {
            case State.Activate:
                _activateContainer.SetActive(true);
                _successContainer.SetActive(false);
                break;
            case State.Success:
                _activateContainer.SetActive(false);
                _successContainer.SetActive(true);
                break;
            case State.Error:
                _activateContainer.SetActive(true);
                _successContainer.SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }

        _state = state;
    }

    private IEnumerator AnimOpenCoroutine()
    {
        Anim.enabled = true;

        SetMenuSkin("1btn");
        SwitchViewState(State.Activate);
        _inputCode.text = "";
        // AnimErrorCoroutine turns this component off before writing an error message; turning it
        // on here lets it drive the description text again.
        _textDescription.gameObject.GetComponent<TextLocalization>().enabled = true;

        yield return PlayAnimation("Promocode_activation_open");
    }

    private IEnumerator AnimCloseCoroutine()
    {
        switch (_state)
        {
            case State.Activate:
            case State.Error:
                yield return PlayAnimation("Promocode_activation_close");
                break;
            case State.Success:
                yield return PlayAnimation("Promocode_activation_success_close");
                break;
            default:
                // None of the three defined states reach this.
                throw new ArgumentOutOfRangeException();
        }

        Anim.enabled = false;
    }

    private IEnumerator AnimSubmitCoroutine()
    {
        yield return PlayAnimation("Promocode_activation_submit");
        // Empty input still plays the submit animation but sends nothing.
        if (!string.IsNullOrEmpty(_inputCode.text))
        {
            InvitesControllerMB.Instance.SubmitInvite(_inputCode.text, (error, result) =>
            {
                // Success requires both an Ok error and a non-null result; anything else goes to
                // the error view.
                if (error == InviteError.Ok && result != null)
                {
                    StartCoroutine(AnimSuccessCoroutine());
                }
                else
                {
                    StartCoroutine(AnimErrorCoroutine(error));
                }

                _inputCode.text = "";
            });
        }
    }

    private IEnumerator AnimSuccessCoroutine()
    {
        // Inactive children are included, because the success container is still hidden at this
        // point.
        var rewards = _successContainer.GetComponentsInChildren<ResourceRewardViewUI>(true);
        foreach (var r in rewards)
        {
            r.SetRewardData( GameSettings.Instance.InvitedReward, "+");
        }
        
        SwitchViewState(State.Success);
        yield return PlayAnimation("Promocode_activation_success");
    }

    private IEnumerator AnimErrorCoroutine(InviteError error)
    {
        SwitchViewState(State.Error);
        _textDescription.gameObject.GetComponent<TextLocalization>().enabled = false;

        // Internet and request errors share one message; error kinds not listed get the unknown
        // message.
        switch (error)
        {
            case InviteError.InternetConnectionError:
            case InviteError.RequestError:
                Localization.LocalizeText(_textDescription, "text_error_internet");
                break;
            case InviteError.AuthorizationError:
                Localization.LocalizeText(_textDescription, "text_error_authorization");
                break;
            case InviteError.InvalidCode:
                Localization.LocalizeText(_textDescription, "text_error_invalidcode");
                break;
            default:
                Localization.LocalizeText(_textDescription, "text_error_unknown");
                break;
        }
        
        
        yield return PlayAnimation("Promocode_activation_error");
    }
}
