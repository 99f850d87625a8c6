/*
 * Each frame copies the alpha of a named Spine skeleton slot onto every active UI Graphic on this
 * object and its children, keeping each graphic's RGB.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SlotAlphaFolowerChildsGraphic : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _skeletonGraphic;
    [SerializeField, SpineSlot(dataField: nameof(_skeletonGraphic))] private string _slotName;

    /// <summary>
    /// The slot is looked up lazily and cached once found; while the lookup returns null it is
    /// retried every frame.
    /// </summary>
    private Spine.Slot Slot =>
        _slot ?? (_slot = _skeletonGraphic.Skeleton.FindSlot(_slotName));

    private Spine.Slot _slot;

    private void Update()
    {
        if (Slot == null)
        {
            return;
        }

        ApplyAplha(Slot.A);
    }

    private void ApplyAplha(float alpha)
    {
        var childs = GetComponentsInChildren<Graphic>();
        foreach (var c in childs)
        {
            var color = c.color;
            color.a = alpha;
            c.color = color;
        }
    }
}
