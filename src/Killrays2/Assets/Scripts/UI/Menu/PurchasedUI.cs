/*
 * Shows a confirmation screen after a shop purchase. Push or Change hands a RewardResult to the
 * menu manager, and OnEnter picks out the first booster or no-ads reward from it. That reward's
 * type and amount choose the count label, a localization key for the description, a skin, and the
 * open and close animations. While the screen is up, any gesture pops it, and OnExit detaches the
 * gesture handler before playing the matching close animation.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PurchasedUI : BaseMenuUI {
    [SerializeField] private Text _textCount;
    [SerializeField] private Text _textDescription;

    /// <summary>
    /// Set in OnEnter on push or change and kept across a pop, so returning to this menu redraws
    /// the same reward; SetSkin and both animation coroutines read it.
    /// </summary>
    private ResourceRewardResult _rewardResult;

    public override MenuType Type {
        get { return MenuType.Purchase; }
    }

    /// <summary>
    /// Stacks the screen over the current menu; the reward arrives in OnEnter as data[0].
    /// </summary>
    public static void Push(RewardResult rewardResult) {
        MenuManagerUI.Instance.PushMenu(MenuType.Purchase, rewardResult);
    }

    public static void Change(RewardResult rewardResult) {
        MenuManagerUI.Instance.ChangeMenu(MenuType.Purchase, rewardResult);
    }

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data) {
        // A pop back to this menu brings no new data, so the stored reward is reused.
        if (operation != StackOperation.Pop) {
            var rewardResult = (RewardResult) data[0];
            // Only the four booster resources and RemoveAds count; if the result holds several
            // matching rewards, only the first is shown.
            _rewardResult = RewardsUtils.DecompositeResults<ResourceRewardResult>(rewardResult,
                                                                                 r => r.Type == Resource.ClearBooster ||
                                                                                      r.Type == Resource.HammerBooster ||
                                                                                      r.Type == Resource.UndoBooster ||
                                                                                      r.Type == Resource.UpgradeBooster ||
                                                                                      r.Type == Resource.RemoveAds)
                                        .FirstOrDefault();
        }

        // For example, a reward of 3 hammer boosters shows "x3".
        _textCount.text = "x" + _rewardResult.Amount;
        var desc = "";
        // Each booster has three tier keys chosen by exact amount, and RemoveAds ignores the
        // amount. An amount outside a booster's tiers, such as 2 clear boosters, matches no case,
        // so desc keeps its initial value.
        switch (_rewardResult.Type) {
            case Resource.ClearBooster: {
                switch (_rewardResult.Amount) {
                    case 1:
                        desc = "text_shop_clear_acquired_tier1";
                        break;
                    case 3:
                        desc = "text_shop_clear_acquired_tier2";
                        break;
                    case 30:
                        desc = "text_shop_clear_acquired_tier3";
                        break;
                }

                break;
            }
            case Resource.HammerBooster: {
                switch (_rewardResult.Amount) {
                    case 1:
                        desc = "text_shop_hammer_acquired_tier1";
                        break;
                    case 3:
                        desc = "text_shop_hammer_acquired_tier2";
                        break;
                    case 30:
                        desc = "text_shop_hammer_acquired_tier3";
                        break;
                }

                break;
            }
            // Undo boosters use tiers of 1, 5 and 50, unlike the 1, 3 and 30 of the other
            // boosters.
            case Resource.UndoBooster: {
                switch (_rewardResult.Amount) {
                    case 1:
                        desc = "text_shop_undo_acquired_tier1";
                        break;
                    case 5:
                        desc = "text_shop_undo_acquired_tier2";
                        break;
                    case 50:
                        desc = "text_shop_undo_acquired_tier3";
                        break;
                }

                break;
            }
            case Resource.UpgradeBooster: {
                switch (_rewardResult.Amount) {
                    case 1:
                        desc = "text_shop_upgrade_acquired_tier1";
                        break;
                    case 3:
                        desc = "text_shop_upgrade_acquired_tier2";
                        break;
                    case 30:
                        desc = "text_shop_upgrade_acquired_tier3";
                        break;
                }

                break;
            }
            case Resource.RemoveAds: {
                desc = "text_shop_noads_acquired";
                break;
            }
        }

        Localization.LocalizeText(_textDescription, desc);
        SetSkin();

        // Any pending gesture is cancelled before OnGesture is attached. OnExit removes the
        // handler again; otherwise each entry would add one more subscription.
        InputWrapper.CancelGesture();
        InputWrapper.Gesture += OnGesture;
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu) {
        InputWrapper.Gesture -= OnGesture;
        yield return AnimCloseCoroutine();
    }

    /// <summary>
    /// Undo boosters and RemoveAds both end up on the default "shop1" skin.
    /// </summary>
    private void SetSkin() {
        var skin = "shop1";
        switch (_rewardResult.Type) {
            case Resource.ClearBooster:
                skin = "shop3";
                break;
            case Resource.HammerBooster:
                skin = "shop4";
                break;
            case Resource.UndoBooster:
                skin = "shop1";
                break;
            case Resource.UpgradeBooster:
                skin = "shop2";
                break;
            case Resource.RemoveAds:
                break;
        }

        SetMenuSkin(skin);
    }

    /// <summary>
    /// Any gesture, whatever its kind, closes the screen by popping it.
    /// </summary>
    private void OnGesture(Gesture gesture) {
        MenuManagerUI.Instance.PopMenu();
    }

    /// <summary>
    /// The animator is switched on here and switched off only after the close animation finishes.
    /// </summary>
    private IEnumerator AnimOpenCoroutine() {
        Anim.enabled = true;
        var anim = _rewardResult.Type == Resource.RemoveAds ? "Shop_purchased_noads" : "Shop_purchased";
        yield return PlayAnimation(anim);
    }

    private IEnumerator AnimCloseCoroutine() {
        var anim = _rewardResult.Type == Resource.RemoveAds ? "Shop_purchased_noads_close" : "Shop_purchased_close";
        yield return PlayAnimation(anim);
        Anim.enabled = false;
    }
}
