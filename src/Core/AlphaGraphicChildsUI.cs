/*
 * Fades every child Graphic together by setting their alpha each frame from a coroutine. State
 * reports Show or Hide while a fade runs and None once it ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlphaGraphicChildsUI : MonoBehaviour {

    public enum AlphaState
    {
        None,
        Show,
        Hide,
    }

    public AlphaState State { get; private set; }

    private float _alpha;

    public void SetAlpha(float value)
    {
        _alpha = value;
        // Collects the child Graphics anew on each call, so children added later are included.
        var graphics = GetComponentsInChildren<Graphic>();
        foreach (var g in graphics)
        {
            var color = g.color;
            color.a = _alpha;
            g.color = color;
        }
    }

    public Coroutine Show(float time)
    {   
        // Stops any running fade first so only one coroutine writes alpha; the new fade starts
        // from the last alpha that was set.
        StopAllCoroutines();
        State = AlphaState.Show;
        return StartCoroutine(AlphaCoroutine(time, 1.0f));
    }

    public Coroutine Hide(float time)
    {   
        StopAllCoroutines();
        State = AlphaState.Hide;
        return StartCoroutine(AlphaCoroutine(time, 0.0f));
    }

    IEnumerator AlphaCoroutine(float time, float endAlpha)
    {
        float timer;
        float endTime;

        timer = 0;
        endTime = time;
        float alpha = _alpha;
        float alphaDelta = endAlpha - _alpha;

        while (timer <= endTime)
        {
            // Progress runs from 0 toward 1; for example, with time 0.5 and timer 0.25 going from
            // alpha 0 to 1, the alpha is 0.5.
            var progress = timer / endTime;
            SetAlpha(alpha + progress * alphaDelta);
           
            yield return null;
            timer += Time.deltaTime;
        }
        // Sets the exact target after the loop, because the last frame usually stops short of
        // progress 1.
        SetAlpha(endAlpha);
        State = AlphaState.None;
    }
}
