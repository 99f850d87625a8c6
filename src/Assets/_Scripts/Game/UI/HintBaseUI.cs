/*
 * Base for hint popups driven by a Spine animation. Show marks the hint opened, enables its
 * buttons, broadcasts a Show message and runs the subclass ShowCoroutine, and the caller can yield
 * on that coroutine. Close only disables the buttons and clears IsOpened. Subclasses poll
 * IsOpened, then call InternalClose, which broadcasts Close and runs CloseCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public abstract class HintBaseUI : MonoBehaviour
{
    [SerializeField] SkeletonGraphic    _animation;

    public abstract HintType  Type { get;  }
    /// <summary>
    /// This is the GameObject's active flag, which HintsManagerUI switches; it is separate from
    /// IsOpened.
    /// </summary>
    public bool               IsVisible => gameObject.activeSelf;
    public bool               IsOpened  { get; private set; }

    protected Game             Game => Game.Instance;
    protected GameApp          App => GameApp.Instance;
    protected SkeletonGraphic  Anim => _animation;

    //-----------------------------------------------------------------------------

    public Coroutine Show(params object[] data)
    {
        IsOpened = true;
        SetInteractableUI(true);
        
        MessagesSystem.Send(this, new HintApperanceMessage(
            Type, 
            HintApperanceMessage.EventType.Show)
        );
        
        return StartCoroutine(ShowCoroutine(data));
    }
    
    /// <summary>
    /// No animation plays here. The closing animation runs when the subclass coroutine notices
    /// IsOpened is false.
    /// </summary>
    public void Close()
    {
        SetInteractableUI(false);
        IsOpened = false;
    }

    void SetInteractableUI(bool enabled)
    {
        // Without the include-inactive argument, buttons on inactive children are skipped.
        var buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (var b in buttons)
        {
            b.interactable = enabled;
        }
    }

    protected Coroutine InternalClose()
    {
        MessagesSystem.Send(this, new HintApperanceMessage(
            Type, 
            HintApperanceMessage.EventType.Close)
        );
        
        return StartCoroutine(CloseCoroutine());
    }

    protected virtual IEnumerator ShowCoroutine(params object[] data)
    {
        yield break;
    }
    
    protected virtual IEnumerator CloseCoroutine()
    {
        yield break;
    }
    
    protected IEnumerator PlayAnimation(string anim)
    {
        Debug.LogFormat("-> HINT Play [{0}]", anim);
        var track = Anim.AnimationState.SetAnimation(0, anim, false);
        
        yield return new WaitForSpineAnimationComplete(track);
        Debug.LogFormat("-> END HINT Play [{0}]", anim);
    }
    
    protected void SetSkin(string name)
    {
        Debug.LogFormat("-> HINT Set Skin [{0}]", name);
        Anim.Skeleton.SetSkin(name);
        // Slots are reset and the state reapplied so the new skin shows immediately.
        Anim.Skeleton.SetSlotsToSetupPose();
        Anim.AnimationState.Apply(Anim.Skeleton);
    }
}
