/*
 * Keeps a stack of menu screens and moves between them with coroutines. Push covers the top menu,
 * Change replaces it, Pop removes it and shows the one beneath, and PopAll empties the stack. Each
 * operation waits for the outgoing menu's Exit, deactivates that menu, updates _stack, activates
 * the incoming menu and waits for its Enter. It then sends a MenuStackChanged message with the
 * operation, the old top and the new top. Menus are found by MenuType in the serialized
 * _menuArray, and only the last stack entry stays active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuManagerUI : MonoSingleton<MenuManagerUI>
{
   [SerializeField] private BaseMenuUI[]   _menuArray;

   public int StackCount => _stack.Count;

   public bool InStack( MenuType type )
   {
      return _stack.Any( m => m.Type == type );
   }
   
   public bool IsAnyOpen()
   {
      return _stack.Count > 0;
   }
   
   public Coroutine PushMenu( MenuType type, params object[] data )
   {
      BaseMenuUI menu = GetMenu(type);
      return StartCoroutine( PushMenuCoroutine( menu, data ) );
   }

   public Coroutine ChangeMenu( MenuType type, params object[] data )
   {
      BaseMenuUI menu = GetMenu(type);
      return StartCoroutine( ChangeMenuCoroutine( menu, data ) );
   }

   public void PopMenu( params object[] data )
   {
      StartCoroutine( PopMenuCoroutine( data ) );
   }

   public void PopMenu()
   {
      StartCoroutine( PopMenuCoroutine() );
   }

   public void PopAll()
   {
      StartCoroutine( PopAllMenuCoroutine() );
   }

   private BaseMenuUI GetMenu( MenuType type )
   {
      // Returns the first serialized menu with a matching Type, or null when none matches.
      return _menuArray.FirstOrDefault( m => m.Type == type );
   }

   protected override void OnSingletonInit()
   {
   }

   private IEnumerator PushMenuCoroutine( BaseMenuUI menu, params object[] data )
   {
      BaseMenuUI topMenu = null;

      if ( _stack.Count > 0 )
      {
         topMenu = _stack.Last();
         
         // Pushing the menu that is already on top does nothing. A menu deeper in the stack is
         // added again, so one instance can appear twice.
         if ( menu == topMenu )
            yield break;
         
         yield return topMenu.Exit( StackOperation.Push, menu );
         topMenu.gameObject.SetActive( false );
      }

      _stack.Add( menu );
      menu.gameObject.SetActive( true );

      yield return menu.Enter( StackOperation.Push, topMenu, data );
      
      MessagesSystem.Send( this, new MenuStackChanged( StackOperation.Push, topMenu, menu ) );
   }

   private IEnumerator ChangeMenuCoroutine( BaseMenuUI menu, params object[] data )
   {
      BaseMenuUI topMenu = null;

      if ( _stack.Count > 0 )
      {
         topMenu = _stack.Last();
         
         if ( menu == topMenu )
            yield break;

         yield return topMenu.Exit( StackOperation.Change, menu );
         topMenu.gameObject.SetActive( false );
         _stack.RemoveAt( _stack.Count - 1 );
      }

      _stack.Add( menu );
      menu.gameObject.SetActive( true );

      yield return menu.Enter( StackOperation.Change, topMenu, data );
      
      MessagesSystem.Send( this, new MenuStackChanged( StackOperation.Change, topMenu, menu ) );
   }

   private IEnumerator PopMenuCoroutine( params object[] data )
   {
      BaseMenuUI topMenu = _stack.LastOrDefault();

      if ( topMenu == null )
         yield break;

      // This is the menu beneath the top, or null when only one menu is open. It is passed to Exit
      // as the destination.
      BaseMenuUI selectedMenu = _stack.Count >= 2 ? _stack[_stack.Count - 2] : null;

      yield return topMenu.Exit( StackOperation.Pop, selectedMenu );
      topMenu.gameObject.SetActive( false );
      _stack.RemoveAt( _stack.Count - 1 );

      BaseMenuUI menu = _stack.LastOrDefault();

      // Popping the last menu leaves the stack empty, so no Enter runs and the message reports a
      // null new top.
      if ( menu != null )
      {
         menu.gameObject.SetActive( true );

         yield return menu.Enter( StackOperation.Pop, topMenu, data );
      }
      
      MessagesSystem.Send( this, new MenuStackChanged( StackOperation.Pop, topMenu, menu ) );
   }

   private IEnumerator PopAllMenuCoroutine()
   {
      BaseMenuUI topMenu = _stack.LastOrDefault();

      if ( topMenu == null )
         yield break;

      // Only the top menu gets an Exit call. Lower entries were deactivated when they were covered
      // and are dropped without Exit.
      yield return topMenu.Exit( StackOperation.Pop, null );
      topMenu.gameObject.SetActive( false );
      _stack.Clear();
      
      MessagesSystem.Send( this, new MenuStackChanged( StackOperation.Pop, topMenu, null ) );
   }
   
   /// <summary>
   /// Ordered from bottom to top; the last entry is the current menu.
   /// </summary>
   private List<BaseMenuUI>      _stack = new List<BaseMenuUI>();
   
}
