/*
 * Menu that shows the player's invite code along with the inviter reward. Opening clears the code,
 * fills the reward views, plays the open animation, then waits for the invites controller to
 * return the code. On an error it shows a hint bubble with a message for the error kind and pops
 * itself; on success it displays the code. The button shares a text with the code through the
 * native share sheet, sends an invite-sent message, and pops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PromoCodeInviteUI : BaseMenuUI
{
#pragma warning disable 649
    [SerializeField]
    private Text _textCode;
#pragma warning restore 649
    /// <summary>
    /// Empty until the controller returns a code; the share button does nothing while it is empty.
    /// </summary>
    private string _inviteCode;

    //------------------------------------------------------------------------------------------------------------------
    public override MenuType Type => MenuType.PromoCodeInvite;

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
    public void ButtonPressed()
    {
        StartCoroutine(AnimButtonCoroutine());
    }

    //------------------------------------------------------------------------------------------------------------------
    private IEnumerator AnimOpenCoroutine()
    {
        Anim.enabled = true;
        _textCode.text = "";

        var rewards = GetComponentsInChildren<ResourceRewardViewUI>();
        foreach (var r in rewards)
        {
            r.SetRewardData( GameSettings.Instance.InviterReward, "+");
        }
        
        yield return PlayAnimation("Promocode_open");

        var error = InviteError.Ok;
        _inviteCode = "";
        // The callback copies its results into locals, so they can be checked once the wait ends.
        yield return InvitesControllerMB.Instance.GetInviteCode((result, code) =>
        {
            error = result;
            _inviteCode = code;
        });

        if (error != InviteError.Ok)
        {
            string key;
            switch (error)
            {
                case InviteError.InternetConnectionError:
                case InviteError.RequestError:
                    key = "text_error_internet";
                    break;
                case InviteError.AuthorizationError:
                    key = "text_error_authorization";
                    break;
                case InviteError.InvalidCode:
                    key = "text_error_invalidcode";
                    break;
                default:
                    key = "text_error_unknown";
                    break;
            }

            // The menu stays open until the player dismisses the bubble, then it closes itself.
            yield return BubbleHintUI.Show("", key, "text_tapcontinue", BubbleType.Default);

            MenuManagerUI.Instance.PopMenu();
        }
        else
        {
            _textCode.text = _inviteCode;
        }
    }

    private IEnumerator AnimCloseCoroutine()
    {
        yield return PlayAnimation("Promocode_close");
        Anim.enabled = false;
    }

    private IEnumerator AnimButtonCoroutine()
    {
        if (string.IsNullOrEmpty(_inviteCode)) yield break;

        // Input is turned off first, so the code cannot be shared twice.
        SetInteractibleUI(false);
        yield return PlayAnimation("Promocode_btn");

        var text = "2048 Guns is awesome! https://www.game-studio.example/guns/" + _inviteCode;

        var ns = new NativeShare();
        ns.SetText(text).Share();
        
        MessagesSystem.Send(this, new InviteEventMessage(InviteEventMessage.EventType.Sent));

        MenuManagerUI.Instance.PopMenu();
    }
}
