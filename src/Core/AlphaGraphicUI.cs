/*
 * Fades one Graphic's alpha with a DOTween color tween wrapped in a coroutine, so callers can
 * yield on Show or Hide. State stays Show or Hide until the tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AlphaGraphicUI : MonoBehaviour {

    public enum AlphaState
    {
        None,
        Show,
        Hide,
    }

    [SerializeField]
    Graphic _graphic;

    Tweener _tween;

    public AlphaState State { get; private set; }

    /// <summary>
    /// The setter keeps the RGB channels and clamps alpha into 0..1, so 1.4 becomes 1.
    /// </summary>
    public float Alpha { get { return _graphic.color.a; } set { _graphic.color = new Color(_graphic.color.r, _graphic.color.g, _graphic.color.b, Mathf.Clamp01(value)); } }

    public Coroutine Show(float time)
    {   
        StopAllCoroutines();
        State = AlphaState.Show;
        return StartCoroutine (AlphaCoroutine (time, 1.0f));
    }

    public Coroutine Hide(float time)
    {	
        StopAllCoroutines();
        State = AlphaState.Hide;
        return StartCoroutine (AlphaCoroutine (time, 0.0f));
    }

    IEnumerator AlphaCoroutine(float time, float endAlpha)
    {
        // Kills the previous tween so an older fade stops changing the same color.
        _tween?.Kill();
        var color = _graphic.color;
        color.a = endAlpha;
        _tween = _graphic.DOColor(color, time);
        yield return _tween.WaitForCompletion();

        State = AlphaState.None;
    }
}
