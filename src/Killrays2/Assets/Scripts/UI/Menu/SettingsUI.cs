/*
 * Drives the settings menu. Each button handler starts a coroutine that plays that button's Spine
 * animation and then acts on it. The actions flip the sound, music or grade-style flags in
 * UserData, open the language, tutorial, new-game or collection menus, or show a share card of the
 * current game. Labels for the toggles, language and grade style are filled from UserData on open
 * and refreshed after changes. The tutorial, language and grade-style buttons do nothing while the
 * game is in tutorial mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : BaseMenuUI {
    public override MenuType Type {
        get { return MenuType.Settings; }
    }

    [SerializeField] private SkeletonGraphic _toggleAnimSound;
    [SerializeField] private SkeletonGraphic _toggleAnimMusic;
    [SerializeField] private Text _toggleStateSound;
    [SerializeField] private Text _toggleStateMusic;
    [SerializeField] private Text _stateLanguage;
    [SerializeField] private Text _stateGradeStyles;

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data) {
        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu) {
        // The close animation is skipped only when leaving for the Language menu, which is pushed
        // over this one; a null target still animates.
        if (toMenu == null || toMenu.Type != MenuType.Language) {
            yield return AnimCloseCoroutine();
        }
    }

    /// <summary>
    /// The flag is flipped first, so the animation follows the new value: turning sound off plays
    /// "swt_off" and shows "title_off".
    /// </summary>
    public void SoundTogglePressed() {
        GameApp.Instance.UserData.SoundsEnabled = !GameApp.Instance.UserData.SoundsEnabled;
        StartCoroutine(AnimToggleCoroutine(_toggleAnimSound, _toggleStateSound, GameApp.Instance.UserData.SoundsEnabled));
    }

    public void MusicTogglePressed() {
        GameApp.Instance.UserData.MusicEnabled = !GameApp.Instance.UserData.MusicEnabled;        
        StartCoroutine(AnimToggleCoroutine(_toggleAnimMusic, _toggleStateMusic, GameApp.Instance.UserData.MusicEnabled));
    }

    public void LikePressed() {
        StartCoroutine(AnimLikeButtonCoroutine());
    }

    public void StarPressed() {
        StartCoroutine(AnimStarButtonCoroutine());
    }

    public void SizePressed() {
        StartCoroutine(AnimSizeButtonCoroutine());
    }

    public void NewGamePressed() {
        StartCoroutine(AnimNewButtonCoroutine());
    }

    public void TutorPressed() {
        StartCoroutine(AnimTutorButtonCoroutine());
    }

    public void LanguagePressed() {
        StartCoroutine(AnimLanguageButtonCoroutine());
    }

    public void GradeStylesPressed() {
        StartCoroutine(AnimGradeStyleButtonCoroutine());
    }

    /// <summary>
    /// Any grade style other than Numbers or Power leaves the previous text in place.
    /// </summary>
    public void UpdateStateText() {
        switch (GameApp.Instance.UserData.GradesStyle) {
            case GradeStyleType.Numbers: {
                _stateGradeStyles.text = "1..2..3..4";
                break;
            }
            case GradeStyleType.Power: {
                _stateGradeStyles.text = "2..4..8..16";
                break;
            }
        }

        // The whole key is lowercased, so a language whose string form is "En" gives "lang_en".
        var key = ("lang_" + GameApp.Instance.UserData.Language).ToLower();
        Localization.LocalizeText(_stateLanguage, key);
    }

    private IEnumerator AnimOpenCoroutine() {
        Anim.enabled = true;
        UpdateStateText();
        // Both toggles are set to their final pose without playing, so the menu opens already
        // showing the stored sound and music state.
        SetMenuSkin("sound_on");
        
        var isSound = GameApp.Instance.UserData.SoundsEnabled;
        var isMusic = GameApp.Instance.UserData.MusicEnabled;
        SetToggle(_toggleAnimSound, _toggleStateSound, isSound);
        SetToggle(_toggleAnimMusic, _toggleStateMusic, isMusic);

        yield return PlayAnimation("Settings_open");
    }

    private IEnumerator AnimCloseCoroutine() {
        yield return PlayAnimation("Settings_close");
        Anim.enabled = false;
    }

    private IEnumerator AnimNewButtonCoroutine() {
        SetInteractibleUI(false);
        yield return PlayAnimation("Settings_new");
        NewGameMenuUI.Change(-1, false, true);
    }

    private IEnumerator AnimTutorButtonCoroutine() {
        // In tutorial mode the coroutine ends before disabling input or animating, so the press
        // has no visible effect.
        if (Game.Instance.TutorialMode) {
            yield break;
        }

        SetInteractibleUI(false);
        yield return PlayAnimation("Settings_tutorial");
        MenuManagerUI.Instance.ChangeMenu(MenuType.Tutorial);
    }

    private IEnumerator AnimLanguageButtonCoroutine() {
        if (Game.Instance.TutorialMode) {
            yield break;
        }

        SetInteractibleUI(false);
        yield return PlayAnimation("Settings_language");
        MenuManagerUI.Instance.PushMenu(MenuType.Language);
    }

    private IEnumerator AnimGradeStyleButtonCoroutine() {
        if (Game.Instance.TutorialMode) {
            yield break;
        }

        // The style switches only after the animation ends. Numbers becomes Power, and any other
        // style becomes Numbers.
        yield return PlayAnimation("Settings_grade");

        var userData = GameApp.Instance.UserData;
        if (userData.GradesStyle == GradeStyleType.Numbers) {
            userData.GradesStyle = GradeStyleType.Power;
        }
        else {
            userData.GradesStyle = GradeStyleType.Numbers;
        }

        UpdateStateText();
    }

    private IEnumerator AnimLikeButtonCoroutine() {
        yield return PlayAnimation("Settings_like");

        // The share card is built from the live game's timer, top grade, tile level and scores, is
        // always tagged as a win, and is passed this menu's Type.
        var gameResult = new GameResults(GameResults.State.Win, Game.Instance.Timer, Game.Instance.Board.GetTopGrade(), Game.Instance.TilesLevel, -1, Game.Instance.Scores);
        yield return GameResultsShareUI.Instance.Show(gameResult, Type);
    }

    private IEnumerator AnimStarButtonCoroutine() {
        yield return PlayAnimation("Settings_star");
        MenuManagerUI.Instance.PushMenu(MenuType.GunsCollection);
    }

    /// <summary>
    /// Plays only its animation; no setting changes.
    /// </summary>
    private IEnumerator AnimSizeButtonCoroutine() {
        yield return PlayAnimation("Settings_size");
    }

    /// <summary>
    /// Unlike SetToggle, this plays the switch animation from the start on track 0 and waits until
    /// Spine reports it complete.
    /// </summary>
    private IEnumerator AnimToggleCoroutine(SkeletonGraphic toggle, Text state, bool enabled) {
        Localization.LocalizeText(state, enabled ? "title_on" : "title_off");
        var trackName = enabled ? "swt_on" : "swt_off";
        var track = toggle.AnimationState.SetAnimation(0, trackName, false);
        yield return new WaitForSpineAnimationComplete(track);
    }

    private void SetToggle(SkeletonGraphic toggle, Text state, bool enabled) {
        Localization.LocalizeText(state, enabled ? "title_on" : "title_off");
        var trackName = enabled ? "swt_on" : "swt_off";
        var track = toggle.AnimationState.SetAnimation(0, trackName, false);
        // Setting the track time to the animation's end shows the final frame at once instead of
        // playing the switch.
        track.TrackTime = track.AnimationEnd;
    }
}
