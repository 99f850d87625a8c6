/*
 * Menu that shows a reward passed in on push or change, and grants it when closing. The reward is
 * read from the first argument on every operation except Pop, so returning by a pop keeps the
 * reward stored earlier. Award runs at the start of the close, before the close animation.
 */
using System.Collections;
using UnityEngine;

public class PromoCodeRewardUI : BaseMenuUI
{
    private RewardBase _reward;
    public override MenuType Type => MenuType.PromoCodeReward;

    public static Coroutine Push(RewardBase reward)
    {
        return MenuManagerUI.Instance.PushMenu(MenuType.PromoCodeReward, reward);
    }

    public static Coroutine Change(RewardBase reward)
    {
        return MenuManagerUI.Instance.ChangeMenu(MenuType.PromoCodeReward, reward);
    }

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        if (operation != StackOperation.Pop)
        {
            _reward = (RewardBase) data[0];
        }

        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        yield return AnimCloseCoroutine();
    }

    private IEnumerator AnimOpenCoroutine()
    {
        Anim.enabled = true;

        var rewards = GetComponentsInChildren<ResourceRewardViewUI>();
        foreach (var r in rewards)
        {
            r.SetRewardData(_reward, "+");
        }

        yield return PlayAnimation("Promocode_activation_success_open");
    }

    private IEnumerator AnimCloseCoroutine()
    {
        // The null-conditional call skips awarding when no reward was ever stored.
        _reward?.Award();
        yield return PlayAnimation("Promocode_activation_success_close");
        Anim.enabled = false;
    }
}
