/*
 * Hint popup that plays open and close animations and records in the user data that the first game
 * hint was shown. Its close button pops the menu stack.
 */
using System.Collections;

public class GameHint : BaseMenuUI
{
   public override MenuType Type => MenuType.GameHint;
   
   protected override IEnumerator OnEnter( StackOperation operation, BaseMenuUI fromMenu, params object[] data )
   {
      yield return AnimOpenCoroutine();
   }

   protected override IEnumerator OnExit( StackOperation operation, BaseMenuUI toMenu )
   {
      yield return AnimCloseCoroutine();
   }

   public void ClosePressed()
   {
      MenuManagerUI.Instance.PopMenu();
   }
   
   private IEnumerator AnimOpenCoroutine()
   {
      Anim.enabled = true;
      // The flag is set on every opening, not only the first.
      GameApp.Instance.UserData.GameHint1Shown = true;
      SetMenuSkin( "1btn" );
      yield return PlayAnimation( "Hint_open" );
   }

   private IEnumerator AnimCloseCoroutine()
   {
      yield return PlayAnimation( "Hint_close" );
      Anim.enabled = false;
   }
}
