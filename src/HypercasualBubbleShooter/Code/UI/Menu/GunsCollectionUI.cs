/*
 * Gun collection menu that pages through a scroll controller. Entering initializes the controller
 * before the open animation. Arrow presses start an arrow animation and scroll at once. Each
 * frame, the title and page counter are refreshed from the controller's current page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GunsCollectionUI : BaseMenuUI
{
   [SerializeField] private GunCollectionScrollControllerUI _scrollController;
   [SerializeField] private Text                            _title;
   [SerializeField] private Text                            _pages;

   public override MenuType Type => MenuType.GunsCollection;
   
   protected override IEnumerator OnEnter( StackOperation operation, BaseMenuUI fromMenu, params object[] data )
   {
      yield return AnimOpenCoroutine();
   }

   protected override IEnumerator OnExit( StackOperation operation, BaseMenuUI toMenu )
   {
      yield return AnimCloseCoroutine();
   }

   private void Update()
   {
      Localization.LocalizeText( _title, _scrollController.CurrentPage.TitleKey );
      _pages.text = $"{_scrollController.CurrentPageNumber} / {_scrollController.PagesCount}";
   }
   
   public void PressLeft()
   {
      // The animation coroutine is not awaited, so scrolling starts in the same frame.
      StartCoroutine( AnimLeftCoroutine() );
      _scrollController.ScrollLeftPressed();
   }
   
   public void PressRight()
   {
      StartCoroutine( AnimRightCoroutine() );
      _scrollController.ScrollRightPressed();
   }
   

   private IEnumerator AnimOpenCoroutine()
   {
      Anim.enabled = true;
      _scrollController.Init();
      yield return PlayAnimation( "Star_open" );
   }

   private IEnumerator AnimCloseCoroutine()
   {
      yield return PlayAnimation( "Star_close" );
      Anim.enabled = false;
   }
   
   private IEnumerator AnimLeftCoroutine()
   {
      yield return PlayAnimation( "Star_left" );
   }
   
   private IEnumerator AnimRightCoroutine()
   {
      yield return PlayAnimation( "Star_right" );
   }
}
