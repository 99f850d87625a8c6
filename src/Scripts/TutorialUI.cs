/*
 * Runs the tutorial as a menu. OnEnter starts TutorialCoroutine and returns at once, and OnExit
 * stops it and hides all hints. The coroutine waits until no other menu is stacked above, then
 * steps through the parts: a replayed gameplay demo on a 4x4 board, four booster hint bubbles,
 * marking the tutorial passed, an optional promo code prompt on the first run, and finally the new
 * game menu. _part survives a Pop, so re-entering resumes from the part that was current. Each
 * finished part is announced with a TutorialPartPassedMessage.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class TutorialUI : BaseMenuUI
{
    public override MenuType Type => MenuType.Tutorial;
    /// <summary>
    /// The demo stops when the hint is missing or no longer visible, for example closed by its
    /// button, or when a large swipe set _gestureCancel.
    /// </summary>
    private bool IsTilesTutorCancel => _hint == null || _hint.IsVisible == false || _gestureCancel;

    [SerializeField] private SkeletonGraphic _tutorGraphic;
    [SerializeField] private Transform _anchorHint;
    
    private TutorialPartType _part;
    private OneButtonHintUI _hint;
    private bool _gestureCancel;
    private bool _firstTutor;
    private Coroutine _tutorial;

    /// <summary>
    /// _firstTutor and _part are reset only when the menu is newly entered; on Pop they keep their
    /// values so the tutorial continues where it was.
    /// </summary>
    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        if (operation != StackOperation.Pop)
        {
            // True when the passed flag is still zero or below, which means this is the player's
            // first tutorial and the promo prompt will be offered.
            _firstTutor = GameApp.Instance.UserData.Get(Resource.TutorPassed) <= 0;
            _part = TutorialPartType.GamePlay;
        }
        
        Debug.Log("START TUTORIAL " + _part);
        
        _tutorial = StartCoroutine(TutorialCoroutine());
        yield break;
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        Debug.Log("END TUTORIAL");
        
        // Stopping the coroutine also ends any part in progress, so hints it opened are hidden
        // here.
        StopCoroutine(_tutorial);
        HintsManagerUI.Instance.HideAll();
        yield break;
    }

    private IEnumerator GamePlayPart()
    {
        // A fixed start position is built once and the board is restarted from it on every pass of
        // the demo loop.
        var snapshot = new BoardSnapshot(BoardSize.Size4x4);
        snapshot.SetGrade(0, 0, 4);
        snapshot.SetGrade(0, 1, 1);
        snapshot.SetGrade(0, 2, 3);
        snapshot.SetGrade(2, 1, 1);
        snapshot.SetGrade(3, 2, 2);

        var startParams = new GameStartParams(snapshot, 2, true);
        const float turnDelay = 1;
        
        _hint = HintsManagerUI.Instance.GetHint<OneButtonHintUI>();
        _gestureCancel = false;
        // Subscribed only for the demo, and removed after the loop, so swipes elsewhere don't set
        // _gestureCancel.
        InputWrapper.Gesture += OnGesture;
        
        OneButtonHintUI.Show("text_tutor_tiles");
        _tutorGraphic.enabled = true;
        
        // The demo repeats its four swipes until cancelled; the cancel check after every step ends
        // it mid-sequence instead of finishing the pass.
        while(IsTilesTutorCancel == false)
        {
            Game.Restart(startParams);

            yield return Turn(TurnType.Right, "right", turnDelay);
            if (IsTilesTutorCancel) break;
            yield return Turn(TurnType.Down, "bottom", turnDelay);
            if (IsTilesTutorCancel) break;
            
            // The hint's button appears only after the first two turns of each pass.
            _hint.ShowButton();
            
            yield return Turn(TurnType.Left, "left", turnDelay);
            if (IsTilesTutorCancel) break;
            yield return Turn(TurnType.Up, "top", turnDelay);
            if (IsTilesTutorCancel) break;

            var track = PlayHandAnimation("end");
            yield return new WaitForSpineAnimationComplete(track);
            if (IsTilesTutorCancel) break;
            
            yield return new WaitForSeconds(1f);
        }
        
        InputWrapper.Gesture -= OnGesture;
        _tutorGraphic.enabled = false;
        
        // When a swipe cancelled the demo the hint is still open, so it is closed and the part
        // waits until it is hidden.
        if (_hint.IsVisible)
        {
            _hint.Close();
            yield return new WaitHintVisible(_hint);
        }
        
        OnTutorialPartPassed(TutorialPartPassedMessage.PartType.GamePlay);
    }

    private IEnumerator BoosterUndoPart()
    {
        // Each booster part waits for its bubble to be dismissed before reporting the part as
        // passed.
        yield return BubbleHintUI.Show(_anchorHint.position, "title_tutor_undo", "text_tutor_undo",
            "text_tapcontinue", BubbleType.Arrow1);
        
        OnTutorialPartPassed(TutorialPartPassedMessage.PartType.Undo);
    }

    private IEnumerator BoosterUpgradePart()
    {
        yield return BubbleHintUI.Show(_anchorHint.position, "title_tutor_upgrade", "text_tutor_upgrade",
            "text_tapcontinue", BubbleType.Arrow2);
        
        OnTutorialPartPassed(TutorialPartPassedMessage.PartType.Upgrade);
    }
    
    private IEnumerator BoosterClearPart()
    {
        yield return BubbleHintUI.Show(_anchorHint.position, "title_tutor_clear", "text_tutor_clear",
            "text_tapcontinue", BubbleType.Arrow3);
        
        OnTutorialPartPassed(TutorialPartPassedMessage.PartType.Clear);
    }
    
    private IEnumerator BoosterHammerPart()
    {
        yield return BubbleHintUI.Show(_anchorHint.position, "title_tutor_hammer", "text_tutor_hammer",
            "text_tapcontinue", BubbleType.Arrow4);
        
        OnTutorialPartPassed(TutorialPartPassedMessage.PartType.Hammer);
    }
    
    private IEnumerator AskPromocodePart()
    {
        yield return BubbleHintUI.ShowYesNoBig("text_have_promocode", "", "button_yes", "button_skip");
        
        // IsCancel is false when the player chose yes; then the promo code menu is pushed and the
        // part waits until no menu is open.
        if(BubbleHintUI.IsCancel == false)
        {
            MenuManagerUI.Instance.PushMenu(MenuType.PromoCodeActivation);
            yield return new WaitWhileAnyMenuOpen();
        }     
    }

    private IEnumerator TutorialCoroutine()
    {
        // One frame is skipped so the menu entry finishes first, then the tutorial waits while
        // other menus are stacked above.
        yield return null;
        
        while (MenuManagerUI.Instance.StackCount > 1)
            yield return null;
        
        // Each case runs its part and then sets the next one, so the parts always run in the order
        // written here.
        while (_part != TutorialPartType.End)
        {
            switch (_part)
            {
                case TutorialPartType.GamePlay:

                    yield return GamePlayPart();
                    _part = TutorialPartType.Undo;
                    break;
                
                case TutorialPartType.Undo:
                    
                    yield return BoosterUndoPart();
                    _part = TutorialPartType.Upgrade;
                    break;
                
                case TutorialPartType.Upgrade:
                    
                    yield return BoosterUpgradePart();
                    _part = TutorialPartType.Clear;
                    break;
                
                case TutorialPartType.Clear:
                    
                    yield return BoosterClearPart();
                    _part = TutorialPartType.Hammer;
                    break;
                
                case TutorialPartType.Hammer:
                    
                    yield return BoosterHammerPart();
                    yield return new WaitForSeconds(0.5f);
                    // The tutorial is recorded as passed after the hammer part, before the promo
                    // prompt, so skipping the prompt doesn't undo it.
                    GameApp.Instance.UserData.Set(Resource.TutorPassed, 1);
                    _part = TutorialPartType.AskPromo;
                    break;
                
                case TutorialPartType.AskPromo:
                    // _part is set to End before the optional prompt, so the loop ends after this
                    // case whether or not the prompt is shown.
                    _part = TutorialPartType.End;
                    if (_firstTutor) yield return AskPromocodePart();
                    break;
            }
        }
        
        NewGameMenuUI.Change(-1, _firstTutor, false);
    }
    
    private void OnTutorialPartPassed(TutorialPartPassedMessage.PartType part)
    {
        // Reports Settings as the start mode when the tutorial was opened from the settings menu
        // and Intro otherwise, including when there is no previous menu.
        var startMode = FromMenu != null && FromMenu.Type == MenuType.Settings
            ? TutorialPartPassedMessage.StartMode.Settings
            : TutorialPartPassedMessage.StartMode.Intro;
        MessagesSystem.Send(this, new TutorialPartPassedMessage(part, startMode));
    }

    private void OnGesture(Gesture gesture)
    {
        if(gesture.Type == GestureType.Swipe)
        {
            // Only swipes longer than 20 units cancel the demo; shorter swipes are ignored.
            if (gesture.Delta.magnitude > 20) _gestureCancel = true;
        }
    }

    /// <summary>
    /// One demo step: start the hand animation, wait, apply the turn, wait until the game accepts
    /// turns again, then let the animation finish, checking for a cancel between the stages.
    /// </summary>
    private IEnumerator Turn(TurnType turn, string animName, float seconds)
    {
        var track = PlayHandAnimation(animName);

        yield return new WaitForSeconds(seconds);
        if (IsTilesTutorCancel) yield break;
        
        Game.Turn(turn);
        yield return new WaitWhile(() => Game.State != GameState.WaitForTurn);
        if (IsTilesTutorCancel) yield break;
        
        yield return new WaitForSpineAnimationComplete(track);
    }

    private TrackEntry PlayHandAnimation(string name)
    {
        // Track 0 without looping replaces any hand animation still playing.
        return _tutorGraphic.AnimationState.SetAnimation(0, name, false);
    }
}
