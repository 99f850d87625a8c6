/*
 * Drives the top header: a Spine animation whose skin follows the current menu, plus texts for the
 * current and best scores. It reacts to game start, game end and menu enter/exit messages. The
 * start/end/menu listeners live from Awake to OnDestroy, while the score listener is only added on
 * a non-tutorial game start and removed on game end. Only one header animation coroutine is kept
 * in _coroutine, and each new one stops the previous. CurrentHeaderType records which header is
 * shown, and HeaderTypeChanged reports every assignment of it.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HeaderUI : MonoBehaviour
{
    [SerializeField] SkeletonGraphic    _animation;
    [SerializeField] Text               _scoresText;
    [SerializeField] Text               _bageText;

    Coroutine   _coroutine;
    Game        _game;

    public HeaderType   CurrentHeaderType   { get; private set; }
    /// <summary>
    /// This is invoked on every SetHeaderType call, even when the type does not change, for example
    /// each AnimHideTitle setting Default again.
    /// </summary>
    public Action<HeaderType> HeaderTypeChanged;

//-----------------------------------------------------------------------------

    void Awake()
    {
        MessagesSystem.AddListener<GameStartMessage>(OnGameStart);
        MessagesSystem.AddListener<GameEndMessage>(OnGameEnd);
        MessagesSystem.AddListener<MenuApperanceMessage>(OnMenuEvent);

        _game = Game.Instance;
    }

    void OnDestroy()
    {
        // The score listener is removed here too, because it is still registered if the object is
        // destroyed between game start and game end.
        MessagesSystem.RemoveListener<GameScoresMessage>(OnGameScoresChanged);
        MessagesSystem.RemoveListener<GameStartMessage>(OnGameStart);
        MessagesSystem.RemoveListener<GameEndMessage>(OnGameEnd);
        MessagesSystem.RemoveListener<MenuApperanceMessage>(OnMenuEvent);
    }

    void OnGameStart(object sender, GameStartMessage msg)
    {
        // A tutorial start leaves the header animation and the score subscription as they are.
        if (msg.Game.TutorialMode)
        {
            return;
        }
        
        if (_coroutine != null) StopCoroutine(_coroutine);
        
        // The first start plays the full "show_regular" with the default skin. Later starts play
        // "hide_go" to drop any title and return the type to Default.
        _coroutine = msg.FirstTime
            ? StartCoroutine(AnimShowDefault())
            : StartCoroutine(AnimHideTitle());

        // This check stops a second start without an end in between from adding the score handler
        // twice.
        if (!MessagesSystem.HasListener<GameScoresMessage>(OnGameScoresChanged))
        {
            MessagesSystem.AddListener<GameScoresMessage>(OnGameScoresChanged);
        }
    }

    void OnGameEnd(object sender, GameEndMessage msg)
    {
        MessagesSystem.RemoveListener<GameScoresMessage>(OnGameScoresChanged);
    }
    
    void OnGameScoresChanged(object sender, GameScoresMessage msg)
    {
        UpdateGameScores();
    }

    void OnMenuEvent(object sender, MenuApperanceMessage msg)
    {
        // EnterComplete and ExitComplete are ignored; the header only reacts when a menu begins to
        // appear or disappear.
        if (msg.Event != MenuApperanceMessage.EventType.Enter && 
            msg.Event != MenuApperanceMessage.EventType.Exit) return;
        
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            // _coroutine is cleared because the branches below may start nothing, and no stopped
            // coroutine should be kept around.
            _coroutine = null;
        }

        if (msg.Event == MenuApperanceMessage.EventType.Enter)
        {
            var type = GetMenuHeader(msg.Menu);
            
            // An unchanged header plays nothing. For example, going from Settings to Language maps
            // both to Settings, so the title stays.
            if (type != CurrentHeaderType)
            {
                _coroutine = StartCoroutine(AnimShowTitle(type));
            }
        }
        else if (msg.Event == MenuApperanceMessage.EventType.Exit)
        { 
            // On exit the title is hidden unless the next menu maps to the same header; no
            // destination always hides it. For example, leaving Shop for Purchase keeps the Shop
            // title.
            if (!msg.ToMenu.HasValue || GetMenuHeader(msg.ToMenu.Value) != CurrentHeaderType)
            {
                _coroutine = StartCoroutine(AnimHideTitle());
            }  
        }
    }

//-----------------------------------------------------------------------------

    void UpdateGameScores()
    {
        _scoresText.text = _game.Scores.ToString();
        _bageText.text  = _game.MaxScores.ToString();
    }
    
//-----------------------------------------------------------------------------

    IEnumerator AnimShowDefault()
    {
        // The score texts are refreshed before showing, since score messages may not have arrived
        // yet.
        UpdateGameScores();
        
        SetHeaderSkin(HeaderType.Default);
        SetHeaderType(HeaderType.Default);

        var track = _animation.AnimationState.SetAnimation(0, "show_regular", false);
        yield return new WaitForSpineAnimationComplete(track);
    }

    IEnumerator AnimHideTitle()
    {
        UpdateGameScores();
        
        // Only the type goes back to Default here. The title skin stays applied so "hide_go"
        // animates the title that is on screen.
        SetHeaderType(HeaderType.Default);
        var track = _animation.AnimationState.SetAnimation(0, "hide_go", false);
        yield return new WaitForSpineAnimationComplete(track);
    }

    IEnumerator AnimShowTitle(HeaderType type)
    {
        // The skin is applied before "show_go" starts, so the title animates with the right
        // attachments.
        SetHeaderSkin(type);
        SetHeaderType(type);
        
        var track = _animation.AnimationState.SetAnimation(0, "show_go", false);
        
        yield return new WaitForSpineAnimationComplete(track);
    }
    
    HeaderType GetMenuHeader(MenuType type)
    {
        // Menus not listed keep the current header type, so entering them starts no animation and
        // exiting to them does not hide the title.
        HeaderType newType = CurrentHeaderType;
        
        switch (type)
        {
            case MenuType.Settings:
            case MenuType.Language:
                newType = HeaderType.Settings;
                break;
            
            case MenuType.GameOver:
                newType = HeaderType.GameOver;
                break;
                
            case MenuType.Shop:
            case MenuType.Purchase:
                newType = HeaderType.Shop;
                break;
                
            case MenuType.GameComplete:
                newType = HeaderType.GameComplete;
                break;
            
            case MenuType.NewGame:
                newType = HeaderType.NewGame;
                break;
                
            case MenuType.Tutorial:
                newType = HeaderType.Tutorial;
                break;
        }
        return newType;
    }

    void SetHeaderSkin(HeaderType type)
    {
        // GameComplete and NewGame share the "levels" skin. A type with no case throws instead of
        // falling back.
        string name = "default";
        
        switch (type)
        {
            case HeaderType.Default:
                name = "default";
                break;
            
            case HeaderType.GameOver:
                name = "go";
                break;
            
            case HeaderType.GameComplete:
                name = "levels";
                break;
            
            case HeaderType.Settings:
                name = "settings";
                break;
            
            case HeaderType.Shop:
                name = "shop";
                break;

            case HeaderType.NewGame:
                name = "levels";
                break;
  
            case HeaderType.Tutorial:
                name = "tutorial";
                break;
                
            default:      
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
        
        Debug.Log("-> HEADER Set Skin [" + name + "]");
        _animation.Skeleton.SetSkin(name);
        // Slots are reset to the setup pose and the current animation is reapplied so the new
        // skin's attachments appear at once, not on the next update.
        _animation.Skeleton.SetSlotsToSetupPose();
        _animation.AnimationState.Apply(_animation.Skeleton);
    }

    void SetHeaderType(HeaderType type)
    {
        CurrentHeaderType = type;
        Debug.Log("-> CURRENT HEADER [" + CurrentHeaderType + "]");
        HeaderTypeChanged?.Invoke(type);
    }
}
