/*
 * After a game restart UI message, shows the GameHint menu unless the message follows the first
 * tutorial, the first hint was already shown, or any level has a top grade of 10 or more. A single
 * coroutine waits until no menu is open before pushing the menu.
 */
using System.Collections;
using UnityEngine;

public class GameHintsController : MonoBehaviour
{
    private Coroutine _scenario;

    void Awake()
    {
        MessagesSystem.AddListener<GameRestartUIMessage>(OnGameRestartUIMessage);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<GameRestartUIMessage>(OnGameRestartUIMessage);
    }

    private void OnGameRestartUIMessage(object sender, GameRestartUIMessage msg)
    {
        if (msg.AfterFirstTutor)
        {
            return;
        }

        if (GameApp.Instance.UserData.GameHint1Shown)
        {
            return;
        }

        // Levels are numbered from 1 to the level count inclusive.
        for (var i = 1; i <= GameSettings.Instance.GetLevelsCount(); i++)
        {
            if (GameApp.Instance.UserData.GetLevelTopGrade(i) >= 10)
            {
                return;
            }
        }

        if (_scenario == null)
        {
            _scenario = StartCoroutine(ScenarioCoroutine());
        }
    }

    private IEnumerator ScenarioCoroutine()
    {
        yield return new WaitWhileAnyMenuOpen();
        MenuManagerUI.Instance.PushMenu(MenuType.GameHint);
        // Clearing the handle allows a later restart message to schedule the hint again.
        _scenario = null;
    }
}
