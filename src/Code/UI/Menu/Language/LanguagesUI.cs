/*
 * Language selection menu that rebuilds its list of entries each time it is entered. It orders the
 * entries by the Order of each language's font data, highlights the current language, then plays
 * its open animation. Leaving the menu plays the close animation.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
#endregion

public class LanguagesUI : BaseMenuUI
{
   [SerializeField] private LanguageElementUI _prefab;
   [SerializeField] private Transform         _list;
   [SerializeField] private AlphaGraphicChildsUI _listAlpha;
   public override MenuType Type => MenuType.Language;

   protected override IEnumerator OnEnter( StackOperation operation, BaseMenuUI fromMenu, params object[] data )
   {
      // Clears the entries left from the previous visit before creating one entry per GameLanguage
      // value.
      foreach ( Transform child in _list )
      {
         Destroy( child.gameObject );
      }
      
      var languages = new List<LanguageElementUI>();
      
      foreach ( GameLanguage lang in EnumUtils.Values<GameLanguage>() )
      {
         LanguageElementUI element = Instantiate( _prefab, _list );
         element.Setup( lang );
         
         languages.Add( element );
      }
      
      // Sorts by ascending font Order, so Order 1 comes before Order 2. List.Sort is not stable,
      // so languages with equal Order can end up in any relative order.
      languages.Sort( ( a, b ) =>
      {
         LocalizationFont f1 = GameSettings.Instance.GetFontData( a.Language );
         LocalizationFont f2 = GameSettings.Instance.GetFontData( b.Language );
         
         if ( f1.Order == f2.Order )
         {
            return 0;
         }

         if ( f1.Order <= f2.Order )
         {
            return -1;
         }

         return 1;
      });
      
      // Applies the sorted order to the hierarchy so the layout shows the entries in that order.
      for ( var i = 0; i < languages.Count; i++ )
      {
         languages[i].transform.SetSiblingIndex( i );
      }

      _list.GetComponentsInChildren<LanguageElementUI>().FirstOrDefault( e => e.Language == Localization.Language ).Active( true );
      yield return AnimOpenCoroutine();
   }

   protected override IEnumerator OnExit( StackOperation operation, BaseMenuUI toMenu )
   {
      yield return AnimCloseCoroutine();
   }


   private IEnumerator AnimOpenCoroutine()
   {
      Anim.enabled = true;
      _listAlpha.Show( 1f );
      yield return PlayAnimation( "Settings_clear_w" );
   }

   private IEnumerator AnimCloseCoroutine()
   {
      // The list fade is started but not awaited, so it runs alongside the close animation. The
      // Animator is disabled only after the animation finishes.
      _listAlpha.Hide( 0.5f );
      yield return PlayAnimation( "Settings_clear_close_w" );
      Anim.enabled = false;
   }

}
