/*
 * Base for UI components that drive a Spine SkeletonGraphic: subclasses switch skins and run
 * animations as coroutines that end when the Spine track entry completes.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpineUIBehaviour : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _skeletonGraphic;

    protected SkeletonGraphic Graphic =>
        _skeletonGraphic;

    protected void SetSkin(string name)
    {
        Debug.LogFormat("-> [{0}] Skin [{1}]", this, name);
        Graphic.Skeleton.SetSkin(name);
        // Slots are reset to the setup pose and the current animation state is reapplied so that
        // the skeleton reflects the new skin immediately.
        Graphic.Skeleton.SetSlotsToSetupPose();
        Graphic.AnimationState.Apply(Graphic.Skeleton);
    }

    protected IEnumerator PlayAnimation(string anim, bool loop = false)
    {
        Debug.LogFormat("-> [{0}] Play [{1}]", this, anim);
        // Replaces whatever is playing on track 0; a caller that yields this coroutine resumes
        // when the track entry completes.
        var track = Graphic.AnimationState.SetAnimation(0, anim, loop);
        yield return new WaitForSpineAnimationComplete(track);
    }

    protected IEnumerator PlayAnimation(int index, string anim, bool loop = false)
    {
        Debug.LogFormat("-> [{0}] Play [{1}]", this, anim);
        // Same as the track 0 overload, but it plays on the given track so that other tracks keep
        // playing.
        var track = Graphic.AnimationState.SetAnimation(index, anim, loop);
        yield return new WaitForSpineAnimationComplete(track);
    }
}
