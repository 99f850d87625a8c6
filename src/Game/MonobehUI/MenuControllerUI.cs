using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuControllerUI : MonoSingleton<MenuControllerUI>, IDeadlockResolver
{
	[SerializeField] WeaponUnlockedSplashUI		_splash;

	Coroutine _inviteCoroutine;

	public bool DeadlockContinue { get; private set; }

	public void OpenSettings()
	{
		if (Game.Instance.TutorialMode)
			return;
		
		MenuManagerUI.Instance.PushMenu(MenuType.Settings);
	}

	public void OpenShop()
	{
		if (Game.Instance.TutorialMode)
			return;

		ShopMenuUI.Push();
	}

	public void OpenPromocodeInvite()
	{
		if (Game.Instance.TutorialMode)
			return;
		
		if (_inviteCoroutine == null)
		{
			_inviteCoroutine = StartCoroutine(PromocodeInviteCoroutine());
		}
	}

	protected override void OnSingletonInit()
	{
		MessagesSystem.AddListener<TopGradeMessage>(OnTopGradeMessage);
		MessagesSystem.AddListener<GameEndMessage>(OnGameEnd);
		MessagesSystem.AddListener<GameStartMessage>(OnGameStart);
		MessagesSystem.AddListener<BoosterUpgradeTryMessage>(OnBoosterUpgradeTryMessage);
	}

	protected override void OnSingletonDestroy()
	{
		MessagesSystem.RemoveListener<GameEndMessage>(OnGameEnd);
		MessagesSystem.RemoveListener<GameStartMessage>(OnGameStart);
		MessagesSystem.RemoveListener<BoosterUpgradeTryMessage>(OnBoosterUpgradeTryMessage);
		MessagesSystem.RemoveListener<TopGradeMessage>(OnTopGradeMessage);
	}
	
	void Start()
	{		
		Game.Instance.SetDeadlockResolver(this);
		StartCoroutine(AppStartCoroutine());
		StartCoroutine(AppUpdateCoroutine());
	}

	IEnumerator PromocodeInviteCoroutine()
	{
		yield return InvitesControllerMB.Instance.CheckInviteReward(
			WaitPromoCodeReward,
			(error) => {}
		);
		MenuManagerUI.Instance.ChangeMenu(MenuType.PromoCodeInvite);
		_inviteCoroutine = null;
	}

	IEnumerator WaitPromoCodeReward(RewardBase reward)
	{
		yield return PromoCodeRewardUI.Change(reward);
		yield return new WaitWhile(() => MenuManagerUI.Instance.InStack(MenuType.PromoCodeReward));
	}

	IEnumerator AppStartCoroutine()
	{
		if (Kochava.Tracker.GetConsentGrantedOrNotRequired() == false
			&& Kochava.Tracker.GetConsentShouldPrompt())
		{
			Kochava.Tracker.SetConsentPrompted();
			MenuManagerUI.Instance.PushMenu(MenuType.Terms);
		}

		yield return new WaitWhileAnyMenuOpen();
		
		if (GameApp.Instance.UserData.Get(Resource.TutorPassed) <= 0)
		{
			MenuManagerUI.Instance.PushMenu(MenuType.Tutorial);
		}
		else
		{
			yield return InvitesControllerMB.Instance.CheckInviteReward(WaitPromoCodeReward,
				(error) => {}
			);
		}
	}

	IEnumerator AppUpdateCoroutine()
	{
		while (true)
		{	
#if UNITY_ANDROID || UNITY_STANDALONE
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				if (Input.GetKeyDown(KeyCode.Escape) 
					&& !MenuManagerUI.Instance.InStack(MenuType.Quit) 
					&& !HintsManagerUI.Instance.IsModalOpen())
				{
					MenuManagerUI.Instance.PushMenu(MenuType.Quit);
				}
			}
#endif
			yield return null;
		}
	}

	private void OnTopGradeMessage(object sender, TopGradeMessage msg)
	{
		if (msg.Game.TutorialMode)
			return;
		
		var manager = GameSettings.Instance;
		if (msg.TopGrade < 3 || msg.TopGrade == manager.GetTileMaxGrade(msg.Level))
			return;

		var tileType = manager.GetTileGradeInfo(msg.Level, msg.TopGrade).Type;
		if (tileType != TileGradeType.Gun)
			return;

		_splash.Show(msg.Level, msg.TopGrade);
	}

	void OnGameEnd(object sender, GameEndMessage msg)
	{	
		MenuManagerUI.Instance.PopAll();
		if (msg.Result.Result == GameResults.State.Win)
		{
			MenuManagerUI.Instance.ChangeMenu(MenuType.GameComplete, msg.Result);
		}
		else
		{
			MenuManagerUI.Instance.ChangeMenu(MenuType.GameOver, msg.Result);
		}
	}

	void OnGameStart(object sender, GameStartMessage msg)
	{
		if (!msg.Game.TutorialMode)
			MenuManagerUI.Instance.PopAll();
	}

	void OnBoosterUpgradeTryMessage(object sender, BoosterUpgradeTryMessage msg)
	{
		if (msg.Success)
			return;

		StartCoroutine(TryUpgradeLocked());
	}

	IEnumerator TryUpgradeLocked()
	{
		yield return new WaitForSeconds(0.5f);
		yield return BubbleHintUI.Show("", "text_upgrade_locked", "text_tapcontinue");
	}

	public Coroutine ResolveDeadlock()
	{
		return StartCoroutine(ResolveDeadlockCoroutine());
	}

	IEnumerator ResolveDeadlockCoroutine()
	{
		yield return BubbleHintUI.ShowYesNoBig("title_deadlock", "text_deadlock2", "button_continue", "button_restart");
		DeadlockContinue = !BubbleHintUI.IsCancel;
	}
}
