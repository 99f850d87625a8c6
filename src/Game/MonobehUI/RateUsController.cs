/*
 * Offers the Rate menu when popping a Game or Shop menu leaves the menu stack empty. Nothing is
 * shown if rating is disabled, if the menu was shown less than 24 hours ago, or if level 1's top
 * grade is below 7.
 */
using UnityEngine;

using System;

public class RateUsController : MonoBehaviour
{
	void Awake()
	{
		MessagesSystem.AddListener<MenuStackChanged>(OnStackMenuChanged);
	}

	void OnDestroy()
	{
		MessagesSystem.RemoveListener<MenuStackChanged>(OnStackMenuChanged);
	}

	void OnStackMenuChanged(object sender, MenuStackChanged msg)
	{
		var userData = GameApp.Instance.UserData;
		if (userData.RateUsDisabled)
			return;
		
		if (msg.Operation != StackOperation.Pop || msg.FromMenu == null)
			return;

		if (MenuManagerUI.Instance.StackCount != 0)
			return;

		if (msg.FromMenu.Type != MenuType.Game && msg.FromMenu.Type != MenuType.Shop)
			return;

		var shownLasted = GameApp.Instance.UserData.RateUsShown;
		if (DateTime.Now - shownLasted < TimeSpan.FromHours(24.0))
			return;

		if (userData.GetLevelTopGrade(1) < 7)
			return;

		MenuManagerUI.Instance.PushMenu(MenuType.Rate);
	}
}
