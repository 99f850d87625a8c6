/*
 * Each frame copies a named Spine slot's color onto one target UI Graphic, or only the slot's
 * alpha when the alpha-only flag is set, in which case the graphic keeps its own RGB.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SlotColorFolowerGraphic : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _skeletonGraphic;
    [SerializeField] private Graphic _targetGraphic;
    [SerializeField, SpineSlot(dataField: nameof(_skeletonGraphic))] private string _slotName;
    [SerializeField] private bool _alphaOnly;

    /// <summary>
    /// Cached after the first successful lookup; a null result is retried on later frames.
    /// </summary>
    private Spine.Slot Slot =>
        _slot ?? (_slot = _skeletonGraphic.Skeleton.FindSlot(_slotName));

    private Spine.Slot _slot;

    private void Update()
    {
        // Nothing is applied until both the slot and the target graphic exist.
        if (Slot == null || _targetGraphic == null)
        {
            return;
        }
        if (!_alphaOnly)
        {
            _targetGraphic.color = new Color(Slot.R, Slot.G, Slot.B, Slot.A);
        }
        else
        {
            _targetGraphic.color = new Color(
                _targetGraphic.color.r,
                _targetGraphic.color.g,
                _targetGraphic.color.b,
                Slot.A
            );
        }
    }
}
