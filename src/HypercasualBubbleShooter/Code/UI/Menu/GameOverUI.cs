/*
 * Game-over screen that shows the score, play time and a gun grade from the GameResults passed on
 * entry. It has share and restart buttons, and each plays its button animation first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GameOverUI : BaseMenuUI
{
   [SerializeField] private Text       _totalScore;
   [SerializeField] private Text       _timer;
   [SerializeField] private GunGradeUI _gunGrade;
   
   private GameResults                 _results;

   public override MenuType Type => MenuType.GameOver;
   public void SharePressed()
   {
      StartCoroutine( AnimShareButtonCoroutine() );
   }

   public void RestartPressed()
   {
      StartCoroutine( RestartCoroutine() );
   }
   
   protected override IEnumerator OnEnter( StackOperation operation, BaseMenuUI fromMenu, params object[] data )
   {

      // Entering by Pop keeps the previously stored results instead of reading data.
      if ( operation != StackOperation.Pop )
      {
         _results = (GameResults)data.FirstOrDefault();
      }
      
      yield return AnimOpenCoroutine();
   }

   protected override IEnumerator OnExit( StackOperation operation, BaseMenuUI toMenu )
   {
      yield return AnimCloseCoroutine();
   }
   
   private IEnumerator RestartCoroutine()
   {
      SetInteractibleUI( false );
      
      yield return AnimRestartButtonCoroutine();
      
      // Uses Change rather than Push, so the game-over screen is replaced on the stack instead of
      // staying beneath the new-game menu.
      NewGameMenuUI.Change( _results.LevelUnlocked, false, false );
   }
   
   private IEnumerator AnimOpenCoroutine()
   {
      Anim.enabled = true;
      _gunGrade.Setup( _results.PlayLevel, _results.MaxGrade );
      _totalScore.text = _results.TotalScore.ToString();
      // Same clamp as on the complete screen: 65.4 minutes shows as 65:24, and 99 minutes or more
      // shows as 99:00.
      _timer.text = _results.PlayTime.TotalMinutes < 99 ? $"{(int)_results.PlayTime.TotalMinutes:0}:{_results.PlayTime.Seconds:00}" : "99:00";
      yield return PlayAnimation( "GameOver_open" );
   }

   private IEnumerator AnimCloseCoroutine()
   {
      yield return PlayAnimation( "GameOver_close" );
      Anim.enabled = false;
   }

   private IEnumerator AnimShareButtonCoroutine()
   {
      yield return PlayAnimation( "GameOver_share" );

      // The share view uses the game's last results, not _results, and is skipped when there are
      // none.
      if ( Game.Instance.LastGameResults != null )
      {
         yield return GameResultsShareUI.Instance.Show( Game.Instance.LastGameResults, Type );
      }
   }

   private IEnumerator AnimRestartButtonCoroutine()
   {
      yield return PlayAnimation( "GameOver_restart" );
   }
}
