/*
 * Debug panel behaviour that connects UI button handlers and keyboard shortcuts to game cheats.
 * Start matches the frame-rate index to the current Application.targetFrameRate and refreshes the
 * labels. The public methods are button targets: they toggle ads, time scale and frame rate, or
 * force a win, a loss, the promo menu or a data reset, and the toggles update their labels through
 * the private Update* helpers. Update checks keys every frame to open gun grades in the scroll
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameDebug : MonoBehaviour
{
    /// <summary>
    /// ToggleFrameRate cycles through these values; -1 is Unity's platform-default frame rate.
    /// </summary>
    List<int> _frameRates = new List<int>() { -1, 30, 40, 50, 60 };

    public Text _textTimeScale;
    public Text _textFrameRate;
    public Text _textDisableAds;
    public Text _textAds;

    bool _timeScale;
    int _iFrameRate;
    bool _adsPrevStatus;

    void Start()
    {
        // FindIndex gives -1 when the current rate is not in the list, and Max clamps that to
        // index 0. For example, a target of 45 selects entry -1, which UpdateFrameRate then
        // applies.
        _iFrameRate = Mathf.Max(0, _frameRates.FindIndex(fps => fps == Application.targetFrameRate));
        UpdateFrameRate();
        UpdateDisableAds();
    }

    private void Update()
    {
        // Found again every frame. Each key below asks it to open one grade for the current
        // TilesLevel: Q to P give grades 3 to 12, and A, S and D give 13, 14 and 15.
        var list = FindObjectOfType<GunGradesScrollControllerUI>();
        if (Input.GetKeyDown(KeyCode.Q))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 3);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 4);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 5);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 6);
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 7);
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 8);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 9);
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 10);
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 11);
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 12);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 13);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 14);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            list.OpenGrade(Game.Instance.TilesLevel, 15);
        }
    }

    public void DisableAds()
    {
        ScriptableSingleton<GameSettings>.Instance.DisableAds = !ScriptableSingleton<GameSettings>.Instance.DisableAds;
        // Sends the current RemoveAds amount as both values of the change message.
        MessagesSystem.Send(this, new ResourceChangedMessage(Resource.RemoveAds,
             MonoSingleton<GameApp>.Instance.UserData.Get(Resource.RemoveAds),
             MonoSingleton<GameApp>.Instance.UserData.Get(Resource.RemoveAds)));

        UpdateDisableAds();
    }

    public void GameWin()
    {
        ((IGameDebug)Game.Instance).GameWin();
    }

    public void GameLose()
    {
        ((IGameDebug)Game.Instance).GameOver();
    }

    public void PromoCodeEnter()
    {
        MenuManagerUI.Instance.PushMenu(MenuType.PromoCodeActivation);
    }

    public void ToggleTimeScale()
    {
        _timeScale = !_timeScale;
        UpdateTimeScale();
    }

    public void ClearData()
    {
        GameApp.Instance.ResetUserData();
        var scene = SceneManager.GetActiveScene();
        // Reloading the active scene by name rebuilds it after the user data reset.
        SceneManager.LoadScene(scene.name);
    }

    public void ToggleFrameRate()
    {
        _iFrameRate++;
        // Wraps after the last entry: index 4 (60) becomes 5, which equals Count, so it goes back
        // to 0 (-1).
        if (_iFrameRate >= _frameRates.Count)
        {
            _iFrameRate = 0;
        }
        UpdateFrameRate();
    }

    private void UpdateDisableAds()
    {
        // The label shows what GameApp.NoAdsMode(false) reports, not the GameSettings flag that
        // DisableAds toggles.
        _textDisableAds.text = "No Ads: " + MonoSingleton<GameApp>.Instance.NoAdsMode(false);
    }
    private void UpdateFrameRate()
    {
        Application.targetFrameRate = _frameRates[_iFrameRate];
        _textFrameRate.text = "FPS " + _frameRates[_iFrameRate];
    }
    private void UpdateTimeScale()
    {
        _textTimeScale.text = _timeScale ? "SLOW ON" : "SLOW OFF";
        // A scale of 0.1 runs scaled time at a tenth of normal speed.
        Time.timeScale = _timeScale ? 0.1f : 1f;
    }
}
