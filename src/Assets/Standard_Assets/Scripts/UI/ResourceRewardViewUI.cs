/*
 * Displays the amount of one configured resource found in a reward or a reward result, after an
 * optional text prefix.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResourceRewardViewUI : MonoBehaviour
{
    [SerializeField] private Resource _resource;
    [SerializeField] private Text _text;

    public void SetRewardData(RewardBase reward, string prefix = "")
    {
        // Only the first matching resource part is shown; if none matches, the null-conditional
        // yields null and the text becomes just the prefix.
        var res = RewardsUtils.DecompositeRewards<ResourceReward>(reward, r => r.Type == _resource).FirstOrDefault();
        _text.text = prefix + res?.Amount;
    }

    public void SetResultData(RewardResult result, string prefix = "")
    {
        var res = RewardsUtils.DecompositeResults<ResourceRewardResult>(result, r => r.Type == _resource).FirstOrDefault();
        _text.text = prefix + res?.Amount;
    }
}
