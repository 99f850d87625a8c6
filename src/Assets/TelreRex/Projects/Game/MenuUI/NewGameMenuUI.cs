/*
 * Level-selection menu that shows levels two per page: zero-based page p holds levels 2p+1 and
 * 2p+2. OnEnter reads up to three optional arguments (a level just unlocked, a tap-hint flag and a
 * close-button flag), picks the page holding that level or the current game level, fills it with
 * SetupPage, then plays the open animation. The lock that SetupPage marks then plays its unlock
 * animation. Left and right presses wrap around the pages. Pressing an opened level either
 * restarts the game at once or, when the player's best grade is at least 5, opens the nested
 * WatchAdsPopup, whose answer calls back into RestartGame.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class NewGameMenuUI : BaseMenuUI
{
#pragma warning disable 649

    [SerializeField]
    private SkeletonGraphic _lockFirstGraphic;

    [SerializeField]
    private SkeletonGraphic _lockSecondGraphic;

    [SerializeField]
    private SkeletonGraphic _tapGraphic;

    [SerializeField]
    private Image _imageFirst;

    [SerializeField]
    private Image _imageSecond;

    [SerializeField]
    private Text _textFirst;

    [SerializeField]
    private Text _textSecond;

    [SerializeField]
    private Button _buttonFirst;

    [SerializeField]
    private Button _buttonSecond;

    [SerializeField]
    private Image _imageLevelFirst;

    [SerializeField]
    private Image _imageLevelSecond;

    [SerializeField]
    private Text _textLevelFirst;

    [SerializeField]
    private Text _textLevelSecond;

    [SerializeField]
    private Transform _anchorFirstHint;

    [SerializeField]
    private Transform _anchorSecondHint;

    [SerializeField]
    private Sprite _spritePlay;

    [SerializeField]
    private Sprite _spriteRestart;

    [SerializeField]
    private Button _buttonClose;

    [SerializeField]
    private GameObject _menu;

    [SerializeField]
    private WatchAdsPopup _popup;

#pragma warning restore 649

    /// <summary>
    /// Lock graphic that SetupPage picks to play the unlock animation after the menu opens; it is
    /// set back to null once that animation completes.
    /// </summary>
    private SkeletonGraphic _unlockGraphicReference;
    /// <summary>
    /// Zero-based page index; page p shows levels 2p+1 and 2p+2.
    /// </summary>
    private int _pageIndex;
    /// <summary>
    /// Level passed to OnEnter to animate as newly unlocked, or -1 when there is none; SetupPage
    /// sets it back to -1 after marking the matching lock, so the unlock plays only once.
    /// </summary>
    private int _levelUnlocked;
    private bool _needCloseButton;
    /// <summary>
    /// True when the second OnEnter argument is true; it shows the tap hint on the first page and
    /// is passed on in the restart message.
    /// </summary>
    private bool _afterFirstTutor;

    public override MenuType Type => MenuType.NewGame;

    //------------------------------------------------------------------------------------------------------------------
    public static void Push(int levelUnlocked, bool tap, bool closeButton)
    {
        MenuManagerUI.Instance.PushMenu(MenuType.NewGame, levelUnlocked, tap, closeButton);
    }

    public static void Change(int levelUnlocked, bool tap, bool closeButton)
    {
        MenuManagerUI.Instance.ChangeMenu(MenuType.NewGame, levelUnlocked, tap, closeButton);
    }

    //------------------------------------------------------------------------------------------------------------------
    public void PressLeft()
    {
        StartCoroutine(AnimLeftCoroutine());
    }

    public void PressRight()
    {
        StartCoroutine(AnimRightCoroutine());
    }

    public void FirstLevelPressed()
    {
        // The first slot of page p is level 2p+1, so page 1 gives level 3.
        int level = (_pageIndex + 1) * 2 - 1;
        StartCoroutine(AnimLevelButtonCoroutine(level, "NewGame_lvl1", _lockFirstGraphic, _anchorFirstHint.position));
    }

    public void SecondLevelPressed()
    {
        // The second slot of page p is level 2p+2, so page 1 gives level 4.
        int level = (_pageIndex + 1) * 2;
        StartCoroutine(AnimLevelButtonCoroutine(level, "NewGame_lvl2", _lockSecondGraphic, _anchorSecondHint.position));
    }

    public void PopupYesPressed()
    {
        _popup.YesPressed();
    }

    public void PopupNoPressed()
    {
        _popup.NoPressed();
    }

    //------------------------------------------------------------------------------------------------------------------
    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        // These defaults stay in place when no arguments are passed.
        _levelUnlocked = -1;
        _needCloseButton = false;
        _tapGraphic.enabled = false;
        StopCoroutine(AnimTapCoroutine());
        _afterFirstTutor = false;
        if (data != null && data.Length >= 1)
        {
            // First it's level if exist
            if (data.Length >= 1)
            {
                // The cast throws if the first argument is not a boxed int.
                _levelUnlocked = (int) data[0];
            }

            if (data.Length >= 2 && (bool) data[1])
            {
                _afterFirstTutor = true;
                StartCoroutine(AnimTapCoroutine());
            }

            if (data.Length >= 3)
            {
                _needCloseButton = (bool) data[2];
            }
        }

        // A positive unlocked level picks its own page; otherwise the page of the level being
        // played is used. For example, level 5 gives page ceil(5/2) - 1 = 2.
        if (_levelUnlocked > 0)
        {
            _pageIndex = GetPageByLevel(_levelUnlocked) - 1;
        }
        else
        {
            _pageIndex = GetPageByLevel(Game.TilesLevel) - 1;
        }

        SetupPage(_pageIndex);
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        yield return AnimCloseCoroutine();
    }

    //------------------------------------------------------------------------------------------------------------------
    private int GetPageByLevel(int level)
    {
        // Maps a level to a one-based page: levels 1 and 2 give 1, and level 3 gives 2. Dividing
        // by 2f keeps the fraction, so CeilToInt rounds up.
        return Mathf.CeilToInt(level / 2f);
    }

    private int PagesCount()
    {
        // With an odd level count, the last page has no second level.
        return GetPageByLevel(GameSettings.Instance.GetLevelsCount());
    }

    private void SetupPage(int pageIndex)
    {
        var firstLevel = (pageIndex + 1) * 2 - 1;
        var secondLevel = (pageIndex + 1) * 2;

        var firstLevelInfo = GameSettings.Instance.GetLevelInfo(firstLevel);
        var secondLevelInfo = GameSettings.Instance.GetLevelInfo(secondLevel);
        var currentTilesLevel = Game.TilesLevel;
        // Zero-based page that holds the level currently being played.
        var currentPage = GetPageByLevel(currentTilesLevel) - 1;

        if (pageIndex == currentPage)
        {
            // On the current page, the slot holding the current level shows restart and the other
            // slot shows play. An odd level sits in the first slot, for example level 3 on page 1.
            if ((currentTilesLevel & 1) == 1)
            {
                // Odd
                _imageLevelFirst.sprite = _spriteRestart;
                _imageLevelSecond.sprite = _spritePlay;
                Localization.LocalizeText(_textLevelFirst, "button_restart");
                Localization.LocalizeText(_textLevelSecond, "button_play");
            }
            else
            {
                // Even
                _imageLevelFirst.sprite = _spritePlay;
                _imageLevelSecond.sprite = _spriteRestart;
                Localization.LocalizeText(_textLevelFirst, "button_play");
                Localization.LocalizeText(_textLevelSecond, "button_restart");
            }
        }
        else
        {
            _imageLevelFirst.sprite = _spritePlay;
            _imageLevelSecond.sprite = _spritePlay;
            Localization.LocalizeText(_textLevelFirst, "button_play");
            Localization.LocalizeText(_textLevelSecond, "button_play");
        }

        // The swapped sprites can differ in size, so each image is resized to its new sprite.
        _imageLevelFirst.SetNativeSize();
        _imageLevelSecond.SetNativeSize();

        string skin = "";
        // When the second level does not exist, its play button, image and text are turned off,
        // and the coming-soon art and text take their place.
        if (secondLevelInfo == null)
        {
            skin = "2btn";

            _buttonSecond.enabled = false;

            _imageLevelSecond.enabled = false;
            _textLevelSecond.enabled = false;

            _imageSecond.sprite = GameSettings.Instance.ComingSoonSprite;
            Localization.LocalizeText(_textSecond, GameSettings.Instance.LevelComingSoonKey);
        }
        else
        {
            skin = "1btn";

            _buttonSecond.enabled = true;

            _imageLevelSecond.enabled = true;
            _textLevelSecond.enabled = true;

            _imageSecond.sprite = secondLevelInfo.LevelSprite;
            Localization.LocalizeText(_textSecond, secondLevelInfo.DescriptionKey);
        }

        // The first level's info is used without a null check, so every page index passed in must
        // have a first level.
        _imageFirst.sprite = firstLevelInfo.LevelSprite;
        Localization.LocalizeText(_textFirst, firstLevelInfo.DescriptionKey);

        // Without the close-button flag, the close button is made non-interactable and the skin
        // name gets the _nox suffix, for example 1btn_nox.
        var noCloseButton = !_needCloseButton;
        _buttonClose.interactable = !noCloseButton;
        skin += (noCloseButton) ? "_nox" : "";

        // Highest level the player has opened; each slot's level is compared with it to decide
        // which locks show.
        var levelUnlocked = GameApp.Instance.UserData.Get(Resource.OpenLevel);
        // Levels above the opened level stay locked. The level just unlocked also keeps its lock
        // visible, so the unlock animation can remove it after the menu opens.
        if (levelUnlocked < firstLevel)
        {
            _lockFirstGraphic.enabled = true;
        }
        else if (firstLevel == _levelUnlocked)
        {
            _lockFirstGraphic.enabled = true;
            _unlockGraphicReference = _lockFirstGraphic;
            _levelUnlocked = -1;
        }
        else
        {
            _lockFirstGraphic.enabled = false;
        }

        // The second lock shows only when that level exists.
        if (levelUnlocked < secondLevel && secondLevelInfo != null)
        {
            _lockSecondGraphic.enabled = true;
        }
        else if (secondLevel == _levelUnlocked && secondLevelInfo != null)
        {
            _lockSecondGraphic.enabled = true;
            _unlockGraphicReference = _lockSecondGraphic;
            _levelUnlocked = -1;
        }
        else
        {
            _lockSecondGraphic.enabled = false;
        }

        // Both locks go back to idle, so a locked or unlock animation from an earlier page does
        // not carry over.
        _lockFirstGraphic.AnimationState.SetAnimation(0, "idle", false);
        _lockSecondGraphic.AnimationState.SetAnimation(0, "idle", false);

        // The tap hint shows only on the first page, and only after the tutorial flag was passed.
        _tapGraphic.enabled = _afterFirstTutor && pageIndex == 0;
        SetMenuSkin(skin);
    }

    /// <summary>
    /// Captures the running game's score, top tile grade, level and tutorial mode before the
    /// restart. It sends them in a GameRestartUIMessage with the new level, the grade and a new
    /// background index, then restarts on a board sized by level. A grade of -1 means no starting
    /// grade was chosen.
    /// </summary>
    private void RestartGame(int level, int grade)
    {
        var scores = Game.Scores;
        var maxTileNumber = Game.Board.GetTopGrade();
        var oldLevel = Game.TilesLevel;
        var oldTutor = Game.TutorialMode;
        var backIndex = BackgroundUI.Instance.ChangeBackground();

        // The origin menu falls back to Main when this menu was opened without one.
        MessagesSystem.Send(this, new GameRestartUIMessage(FromMenu?.Type ?? MenuType.Main, oldLevel, maxTileNumber,
            level, grade, scores, oldTutor, _afterFirstTutor, backIndex));

        // Level 3 gets a 5x5 board; levels 1 and 2, and any other level, keep the 4x4 default.
        var boardSize = BoardSize.Size4x4;
        switch (level)
        {
            case 1:
                boardSize = BoardSize.Size4x4;
                break;
            case 2:
                boardSize = BoardSize.Size4x4;
                break;
            case 3:
                boardSize = BoardSize.Size5x5;
                break;
        }

        var data = new GameStartParams(boardSize, level, grade);
        Game.Restart(data);
    }

    //------------------------------------------------------------------------------------------------------------------
    private IEnumerator AnimTapCoroutine()
    {
        // Plays the tap animation over and over, waiting for each run to complete, until the
        // coroutine stops or its GameObject is deactivated.
        _tapGraphic.enabled = true;
        while (true)
        {
            var entry = _tapGraphic.AnimationState.SetAnimation(0, "tap", false);
            yield return new WaitForSpineAnimationComplete(entry);
        }
    }

    private IEnumerator AnimOpenCoroutine()
    {
        Anim.enabled = true;
        _menu.SetActive(true);
        yield return PlayAnimation("NewGame_open");

        // The unlock animation waits until the menu is fully open, so the player sees the lock
        // open.
        if (_unlockGraphicReference != null)
        {
            SoundController.Instance.Play(SoundId.TilesUnlock);
            var entry = _unlockGraphicReference.AnimationState.SetAnimation(0, "unlock", false);
            yield return new WaitForSpineAnimationComplete(entry);
            _unlockGraphicReference = null;
        }
    }

    private IEnumerator AnimCloseCoroutine()
    {
        // While the popup is open the menu panel is hidden, so closing plays the popup's close
        // animation instead of the menu's.
        if (_popup.IsOpen)
        {
            yield return _popup.Close();
        }
        else
        {
            yield return PlayAnimation("NewGame_close");
        }

        Anim.enabled = false;
    }

    /// <summary>
    /// An opened level plays its button animation and then starts, either directly or through the
    /// grade popup. A locked level plays the lock's locked animation and shows a bubble at hintPos
    /// with the level's unlock text.
    /// </summary>
    private IEnumerator AnimLevelButtonCoroutine(int level, string name, SkeletonGraphic lockGraphic, Vector3 hintPos)
    {
        var levelInfo = GameSettings.Instance.GetLevelInfo(level);
        if (GameApp.Instance.UserData.Get(Resource.OpenLevel) >= level)
        {
            SoundController.Instance.Play(SoundId.ButtonStart);

            yield return PlayAnimation(name);

            var playerGrade = GameApp.Instance.UserData.GetLevelTopGrade(level);
            // A best grade of 5 or more offers a head start, capped one below the level's maximum
            // tile grade. For example, a maximum of 10 and a best of 12 give 9.
            if (playerGrade >= 5)
            {
                playerGrade = Math.Min(
                    GameSettings.Instance.GetTileMaxGrade(level) - 1,
                    playerGrade
                );
                // The menu panel is hidden while the popup shows; RestartGame is the callback the
                // popup calls with its answer.
                _menu.SetActive(false);
                _popup.Show(level, playerGrade, RestartGame);
            }
            else
            {
                // Lower grades start the level directly, with no starting grade.
                RestartGame(level, -1);
            }
        }
        else
        {
            SoundController.Instance.Play(SoundId.TileWithChain);
            lockGraphic.AnimationState.SetAnimation(0, "locked", false);

            yield return BubbleHintUI.Show(hintPos, "", levelInfo.UnlockTextKey, "text_tapcontinue", BubbleType.Arrow4);
        }
    }

    private IEnumerator AnimLeftCoroutine()
    {
        yield return PlayAnimation("NewGame_left");
        // Moving left from the first page wraps to the last; with 3 pages, page 0 goes to page 2.
        if (_pageIndex - 1 < 0)
        {
            _pageIndex = PagesCount() - 1;
        }
        else
        {
            _pageIndex -= 1;
        }

        SetupPage(_pageIndex);
    }

    private IEnumerator AnimRightCoroutine()
    {
        // The page content is replaced only after the slide animation completes.
        yield return PlayAnimation("NewGame_right");
        // Moving right from the last page wraps to page 0.
        if (_pageIndex + 1 >= PagesCount())
        {
            _pageIndex = 0;
        }
        else
        {
            _pageIndex += 1;
        }

        SetupPage(_pageIndex);
    }

    //------------------------------------------------------------------------------------------------------------------
    [System.Serializable]
    public class WatchAdsPopup : PopupBase
    {
#pragma warning disable 649
        [SerializeField]
        private SkeletonGraphic _tileGraphic;
        [SerializeField]
        private Text _text;
        [SerializeField]
        private GameObject _pop;
#pragma warning restore 649

        //--------------------------------------------------------------------------------------------------------------
        private WatchAdsPopupResult _result;

        /// <summary>
        /// Level and grade stored by ShowCoroutine; yes passes both to the restart callback, and no
        /// passes -1 as the grade.
        /// </summary>
        private int _level;
        private int _grade;
        private Action<int, int> _actionRestartGame;

        public WatchAdsPopupResult Result => _result;

        /// <summary>
        /// True from just before the pop animation until the close animation ends; the menu's close
        /// checks it.
        /// </summary>
        public bool IsOpen { get; private set; }

        //--------------------------------------------------------------------------------------------------------------
        public void YesPressed()
        {
            Menu.StartCoroutine(AnimPopYesCoroutine());
        }

        public void NoPressed()
        {
            Menu.StartCoroutine(AnimPopNoCoroutine());
        }

        /// <summary>
        /// The result is reset to Unknown first, so ShowCoroutine waits for a new answer.
        /// </summary>
        public Coroutine Show(int level, int grade, Action<int, int> actionStartGame)
        {
            _result = WatchAdsPopupResult.Unknown;
            _actionRestartGame = actionStartGame;
            return Menu.StartCoroutine(ShowCoroutine(level, grade));
        }

        public Coroutine Close()
        {
            return Menu.StartCoroutine(AnimCloseCoroutine());
        }

        //--------------------------------------------------------------------------------------------------------------
        private IEnumerator ShowCoroutine(int level, int grade)
        {
            Debug.LogFormat("Enter Popup, level:{0}, grade:{1}", level, grade);
            _grade = grade;
            _level = level;

            // The tile shows the grade's skin, with a v2 prefix when the player uses the power
            // grade style.
            var skinName = GameSettings.Instance.GetTileGradeInfo(level, grade).SkinName;
            if (GameApp.Instance.UserData.GradesStyle == GradeStyleType.Power)
            {
                skinName = "v2" + skinName;
            }
            // The skeleton is initialized on first use so that its skin can be set.
            if (!_tileGraphic.IsValid)
            {
                _tileGraphic.Initialize(false);
            }
            if (_tileGraphic.IsValid)
            {
                _tileGraphic.Skeleton.SetSkin(skinName);
            }

            // The text asks the player to watch an ad, unless no-ads mode is on, in which case it
            // offers to start at the tier directly. The grade is formatted into it.
            string textKey = !MonoSingleton<GameApp>.Instance.NoAdsMode(false) ? "text_watchads_for_tier" : "text_start_with_tier";
            Localization.LocalizeTextFormat(_text, textKey, grade);

            IsOpen = true;
            yield return PlayAnimation("NewGame_pop");
            _pop.SetActive(true);

            // Checks every frame until the yes or no coroutine sets the result.
            while (_result == WatchAdsPopupResult.Unknown)
            {
                yield return null;
            }

            Debug.Log("Exit Popup");
        }

        private IEnumerator AnimCloseCoroutine()
        {
            _pop.SetActive(false);
            yield return PlayAnimation("NewGame_pop_close");
            IsOpen = false;
        }

        private IEnumerator AnimPopYesCoroutine()
        {
            yield return PlayAnimation("NewGame_pop_yes");
            _result = WatchAdsPopupResult.Yes;

            // In no-ads mode the game restarts at once; otherwise it restarts only after the video
            // reports success. In both cases the whole menu stack is then popped.
            if (MonoSingleton<GameApp>.Instance.NoAdsMode(false))
            {
                _actionRestartGame(_level, _grade);
                MenuManagerUI.Instance.PopAll();
            }
            else
            {
                GameApp.Instance.Ads.ShowVideo(VideoReasonType.StartWithGrade, (success, result) =>
                {
                    // When the video does not succeed nothing happens, although the result is
                    // already Yes, so ShowCoroutine has finished.
                    if(!success) return;
                    
                    _actionRestartGame(_level, _grade);
                    MenuManagerUI.Instance.PopAll();
                });
            }
        }

        private IEnumerator AnimPopNoCoroutine()
        {
            yield return PlayAnimation("NewGame_pop_no");
            _result = WatchAdsPopupResult.No;
            // Declining still restarts the level, with no starting grade.
            _actionRestartGame(_level, -1);
        }
    }

    public enum WatchAdsPopupResult
    {
        Unknown, Yes, No
    }
}
