/*
 * Base for menus driven by a Spine animation. Enter and Exit start coroutines that set button
 * interactivity and send a MenuApperanceMessage before the subclass OnEnter or OnExit runs (Enter,
 * Exit) and again after it finishes (EnterComplete, ExitComplete). Each message carries the other
 * menu's type or null. HeaderUI reacts to the Enter and Exit messages. The nested PopupBase lets
 * serializable helper objects play animations on the menu they point to.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class BaseMenuUI : MonoBehaviour
{
    [SerializeField] SkeletonGraphic   _animation;

    public abstract MenuType Type { get; }

    protected Game Game => Game.Instance;
    protected GameApp App => GameApp.Instance;
    protected SkeletonGraphic Anim => _animation;
    /// <summary>
    /// FromMenu is assigned before the coroutine starts, so OnEnter and later code can read it.
    /// </summary>
    protected BaseMenuUI      FromMenu { get; private set; }

    //-----------------------------------------------------------------------------

    public Coroutine Enter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        FromMenu = fromMenu;
        return StartCoroutine(InternalEnter(operation, fromMenu, data));
    }
    
    public Coroutine Exit(StackOperation operation, BaseMenuUI toMenu)
    {
        return StartCoroutine(InternalExit(operation, toMenu));
    }
    
    IEnumerator InternalEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        // With no source menu, the messages carry a null menu type.
        MenuType? fromMenuType = fromMenu != null ? fromMenu.Type : (MenuType?)null;

        SetInteractibleUI(true);
        MessagesSystem.Send(this, new MenuApperanceMessage(
            Type, 
            fromMenuType, 
            MenuApperanceMessage.EventType.Enter, 
            operation)
        );

        yield return OnEnter(operation, fromMenu, data);
        
        MessagesSystem.Send(this, new MenuApperanceMessage(
            Type, 
            fromMenuType,
            MenuApperanceMessage.EventType.EnterComplete, 
            operation)
        );
    }

    IEnumerator InternalExit(StackOperation operation, BaseMenuUI toMenu)
    {
        MenuType? toMenuType = toMenu != null ? toMenu.Type : (MenuType?)null;

        // Buttons are disabled as soon as exit starts, so nothing can be pressed during the exit
        // animation.
        SetInteractibleUI(false);
        MessagesSystem.Send(this, new MenuApperanceMessage(
            Type, 
            toMenuType, 
            MenuApperanceMessage.EventType.Exit, 
            operation)
        );

        yield return OnExit(operation, toMenu);
        
        // This is sent only after OnExit finishes; if the coroutine is stopped first, no
        // ExitComplete is sent.
        MessagesSystem.Send(this, new MenuApperanceMessage(
            Type, 
            toMenuType, 
            MenuApperanceMessage.EventType.ExitComplete, 
            operation)
        );
    }

    protected virtual IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        yield break;
    }
    
    protected virtual IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        yield break;
    }
    
    protected void SetMenuSkin(string name)
    {
        Debug.LogFormat("-> MENU Set Skin [{0}]", name);
        Anim.Skeleton.SetSkin(name);
        Anim.Skeleton.SetSlotsToSetupPose();
        Anim.AnimationState.Apply(Anim.Skeleton);
    }

    protected IEnumerator PlayAnimation(string anim)
    {
        Debug.LogFormat("-> MENU Play [{0}]", anim);
        var track = Anim.AnimationState.SetAnimation(0, anim, false);
        yield return new WaitForSpineAnimationComplete(track);
    }

    protected void SetInteractibleUI(bool enabled)
    {
        Debug.Log("SetInteractibleUI " + enabled);
        // Passing true includes buttons on inactive children, unlike the hint base class.
        var buttons = gameObject.GetComponentsInChildren<Button>(true);
        foreach (var b in buttons)
        {
            b.interactable = enabled;
        }
    }
    
    //-----------------------------------------------------------------------------

    [Serializable]
    public abstract class PopupBase
    {
        /// <summary>
        /// The menu is assigned through serialization.
        /// </summary>
        [SerializeField] BaseMenuUI _menu;
        
        protected BaseMenuUI Menu => _menu;
        
        protected IEnumerator PlayAnimation(string anim)
        {
            // The nested class can call the menu's protected PlayAnimation, and it waits for that
            // animation to complete.
            yield return _menu.PlayAnimation(anim);
        }
    }
}
