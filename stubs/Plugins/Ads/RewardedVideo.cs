// Stand-in for the rewarded video ads SDK behind MobileAdsMB (Unity can't run here): a video opens and starts at once and
// ends rewarded after one second of game time, logged as "[ads] ...".
using System;
using System.Collections;
using StandIns;
using UnityEngine;

namespace Ads
{
    public static class RewardedVideo
    {
        public static void Show(Action onOpening, Action onStarted, Action<bool> onClosed)
        {
            Debug.Log("[ads] video opening");
            onOpening?.Invoke();
            Debug.Log("[ads] video started");
            onStarted?.Invoke();
            PluginRunner.Instance.StartCoroutine(Play(onClosed));
        }

        private static IEnumerator Play(Action<bool> onClosed)
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("[ads] video rewarded");
            onClosed?.Invoke(true);
        }
    }
}
