/*
 * Plays an optional Spine click animation when the Button is clicked, and raises OnClick only
 * after that animation finishes.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSpineUI : SpineUIBehaviour
{
    [SpineAnimation("", "", true, false, dataField = "_skeletonGraphic")]
    [SerializeField]
    private string _clickAnimation;

    [SerializeField]
    private Text _text;
    public Text Text { get { return _text; } }

	Button _button;

    public UnityEvent OnClick = new UnityEvent();
    private void Awake()
    {
		_button = GetComponent<Button>();
        // Each click starts a separate coroutine.
        _button.onClick.AddListener(() => StartCoroutine(AnimButtonClickCoroutine()));
	}

    private IEnumerator AnimButtonClickCoroutine()
    {
        // With no click animation set, OnClick fires in the same frame as the click.
        if (!string.IsNullOrEmpty(_clickAnimation))
            yield return PlayAnimation(_clickAnimation, false);

        OnClick.Invoke();
    }
}
