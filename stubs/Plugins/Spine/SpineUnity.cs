// Stand-in for Spine's Unity runtime (namespace Spine.Unity) (Unity can't run here): a SkeletonGraphic advances its
// AnimationState by the scaled frame time while it is active and enabled; without skeleton data every animation lasts 0.3 s.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        private Spine.AnimationState _state;
        private Skeleton _skeleton;

        public bool IsValid => _skeleton != null;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite) return;
            _skeleton = new Skeleton();
            _state = new Spine.AnimationState();
        }

        private void Update()
        {
            if (_state != null) _state.Update(Time.deltaTime);
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
    }

    // Waits until the entry has completed once (at once if it already has; forever if it was replaced before its end).
    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        private readonly TrackEntry _entry;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            _entry = trackEntry;
        }

        public override bool keepWaiting => _entry != null && !_entry.Completed;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        public string dataField;

        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.dataField = dataField;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute
    {
        public string dataField;

        public SpineSlot(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}

// GameSettings names this attribute with no using of Spine.Unity, so it sits in the global namespace.
[AttributeUsage(AttributeTargets.Field)]
public class SpineSkin : Attribute
{
    public string dataField;

    public SpineSkin(string dataField = "")
    {
        this.dataField = dataField;
    }
}
