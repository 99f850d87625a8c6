/*
 * Teaches the upgrade booster once, with a hint and a hand pointer, the first time the top grade
 * reaches 9 while the tutorial is unpassed. ScenarioCoroutine waits for the board to await a turn
 * and for the unlock splash to close, then shows the hint. It stops if the next game state is not
 * UpgradeBooster, leaving the tutorial unpassed. Using the upgrade booster without cancelling also
 * marks it passed, so the scenario does not start after that.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Spine.Unity;

public class UpgradeBoosterTutorialController : MonoBehaviour
{
	[SerializeField] SkeletonGraphic _handGraphic;
	
	void Awake()
	{
		_handGraphic.gameObject.SetActive(false);
		MessagesSystem.AddListener<TopGradeMessage>(OnTopGradeMessage);
		MessagesSystem.AddListener<BoosterUsedMessage>(OnBoosterUsedMessage);
	}

	void OnDestroy()
	{
		MessagesSystem.RemoveListener<TopGradeMessage>(OnTopGradeMessage);
		MessagesSystem.RemoveListener<BoosterUsedMessage>(OnBoosterUsedMessage);
	}

	bool IsTutroPassed()
	{
		return GameApp.Instance.UserData.Get(Resource.TutorUpgradePassed) > 0;
	}

	void SetTutorPassed()
	{
		GameApp.Instance.UserData.Set(Resource.TutorUpgradePassed, 1);
	}

	void OnBoosterUsedMessage(object sender, BoosterUsedMessage msg)
	{
		if (msg.Booster == Resource.UpgradeBooster && !IsTutroPassed() && !msg.IsCancel)
		{
			SetTutorPassed();
		}
	}

	void OnTopGradeMessage(object sender, TopGradeMessage msg)
	{
		if (IsTutroPassed())
			return;

		if (msg.TopGrade != 9)
			return;

		var tile = msg.Game.Board.GetTopGradeTile();
		StartCoroutine(ScenarioCoroutine(tile));
	}

	IEnumerator ScenarioCoroutine(Tile tile)
	{
		Debug.Log("START UPGRADE BOOSTER TUTORIAL");
		var exit = true;

		yield return new WaitMessage<GameStateMessage>(msg => msg.State == GameState.WaitForTurn);
		yield return new WaitForSeconds(0.5f);

		var splash = GameObject.FindObjectOfType<WeaponUnlockedSplashUI>();
		yield return new WaitWhile(() => splash.gameObject.activeSelf);

		BubbleHintUI.Show("", "text_upgrade_tutor", "text_tapcontinue", BubbleType.Arrow2);

		// The predicate always accepts, so this waits for the very next state message and records
		// whether it entered UpgradeBooster.
		yield return new WaitMessage<GameStateMessage>(msg => { exit = (msg.State != GameState.UpgradeBooster); return true; });
		if (exit)
		{
			Debug.Log("CANCEL TUTORIAL");
			yield break;
		}

		SetTutorPassed();
		_handGraphic.gameObject.SetActive(true);
		_handGraphic.transform.position = tile.transform.position;

		yield return new WaitMessage<BoosterUsedMessage>();
		_handGraphic.gameObject.SetActive(false);

		Debug.Log("END UPGRADE BOOSTER TUTORIAL");
	}
}
