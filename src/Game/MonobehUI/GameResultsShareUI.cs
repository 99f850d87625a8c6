/*
 * Renders a shareable results card and hands it to the share controller. It fills in score, play
 * time and top gun, then briefly enables the capture camera, frame and container to take a
 * screenshot at the canvas reference resolution. It disables them again and waits for sharing to
 * finish before sending ShareResultsMessage with the source menu.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameResultsShareUI : MonoSingleton<GameResultsShareUI>
{
	[SerializeField] Text _totalScore;
	[SerializeField] Text _timer;
	[SerializeField] GunGradeUI _gunGrade;
	[SerializeField] Camera _camera;
	[SerializeField] GameObject _container;
	[SerializeField] RectTransform _frame;

	public Coroutine Show(GameResults results, MenuType fromMenu)
	{
		return StartCoroutine(ShowCoroutine(results, fromMenu));
	}

	IEnumerator ShowCoroutine(GameResults results, MenuType fromMenu)
	{	
		var scaler = GetComponentInParent<CanvasScaler>();

		_gunGrade.Setup(results.PlayLevel, results.MaxGrade);
		_totalScore.text = results.TotalScore.ToString();
		// Minutes and padded seconds, e.g. 125 seconds shows 2:05; 99 minutes or more shows 99:00.
		_timer.text = results.PlayTime.TotalMinutes < 99 ? string.Format("{0:0}:{1:00}", (int)results.PlayTime.TotalMinutes, results.PlayTime.Seconds) : "99:00";

		_camera.gameObject.SetActive(true);
		_frame.gameObject.SetActive(true);
		_container.SetActive(true);
		
		var width = (int)scaler.referenceResolution.x;
		var height = (int)scaler.referenceResolution.y;
		var image = GameApp.Instance.TakeRectScreen(_camera, _frame, width, height);

		_container.SetActive(false);
		_frame.gameObject.SetActive(false);
		_camera.gameObject.SetActive(false);

		var text = "2048 Guns is awesome! https://www.guns-studio.example/guns/";

		yield return ShareScreenController.Instance.Share(text, image, _frame);
		
		MessagesSystem.Send(this, new ShareResultsMessage(fromMenu, results.PlayLevel, results.MaxGrade));
	}
}
