/*
 * Shows or hides a bottom panel in step with a HeaderUI. A Short header plays the "show" animation
 * and activates every target object; any other header type plays "hide" and deactivates them.
 */
using UnityEngine;

public class BottomUI : MonoBehaviour 
{
    [SerializeField]
    private HeaderUI _header;

    [SerializeField]
    private Spine.Unity.SkeletonGraphic _animation;

    [SerializeField]
    private GameObject[] _targets;

    void Start()
    {
        _header.HeaderTypeChanged += OnHeaderTypeChanged;
        // Applies the current header type at once, because the event only reports later changes.
        UpdateState(_header.CurrentHeaderType);
    }

    private void OnDestroy()
    {
        _header.HeaderTypeChanged -= OnHeaderTypeChanged;
    }

    private void OnHeaderTypeChanged(HeaderType type)
    {
        UpdateState(type);
    }

    private void UpdateState(HeaderType type)
    {
        if (type == HeaderType.Short)
        {
            _animation.AnimationState.SetAnimation(0, "show", false);
            foreach (var target in _targets)
            {
                target.gameObject.SetActive(true);
            }
        }
        else
        {
            _animation.AnimationState.SetAnimation(0, "hide", false);
            foreach (var target in _targets)
            {
                target.gameObject.SetActive(false);
            }
        }
    }
}
