/*
 * Level-complete screen that shows the stored results' total score and play time. Its next-level
 * button locks the UI, plays a button animation, then pushes the new-game menu for the unlocked
 * level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GameCompleteUI : BaseMenuUI
{
   [SerializeField] private Text       _totalScoreLabel;
   [SerializeField] private Text       _totalScore;
   [SerializeField] private Text       _timer;
   
   private GameResults                 _results;
   
   public override MenuType Type => MenuType.GameComplete;

   public void NextLevelPressed()
   {
      StartCoroutine( NextLevelCoroutine() );
   }
   
   protected override IEnumerator OnEnter( StackOperation operation, BaseMenuUI fromMenu, params object[] data )
   {

      // Results are read from the first data item only on Push or Change. Returning by Pop keeps
      // the results from the earlier entry.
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

   private IEnumerator NextLevelCoroutine()
   {
      // Disables input so the button can't be pressed again while its animation plays.
      SetInteractibleUI( false );
      
      yield return AnimNextLevelButtonCoroutine();
      
      NewGameMenuUI.Push( _results.LevelUnlocked, false, false );
   }
   
   private IEnumerator AnimOpenCoroutine()
   {
      Anim.enabled = true;      
      _totalScore.text = _results.TotalScore.ToString();
      // Shows whole minutes and two-digit seconds: 125 seconds becomes 2:05, and 99 minutes or
      // more shows 99:00.
      _timer.text = _results.PlayTime.TotalMinutes < 99 ? $"{(int)_results.PlayTime.TotalMinutes:0}:{_results.PlayTime.Seconds:00}" : "99:00";
      yield return PlayAnimation( "Complete_open" );
   }

   private IEnumerator AnimCloseCoroutine()
   {
      yield return PlayAnimation( "Complete_close" );
      Anim.enabled = false;
   }

   private IEnumerator AnimNextLevelButtonCoroutine()
   {
      yield return PlayAnimation( "Complete_next" );
   }
}
