using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class WeaponUnlockedSplashUI : MonoBehaviour
{
	[SerializeField] Image _gunImage;

	public void Show(int level, int grade)
	{
		gameObject.SetActive(true);
		_gunImage.sprite = GameSettings.Instance.GetTileGradeInfo(level, grade).Sprite;
		// Stops any running show, so a second call replays the animation from its start.
		StopAllCoroutines();
		StartCoroutine(ShowCoroutine());
	}

	IEnumerator ShowCoroutine()
	{
		var animator = GetComponent<Animator>();
		animator.Play("Show", 0, 0f);
		// Waits until layer 0 has played through once (normalized time 1), then hides.
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			yield return null;
		gameObject.SetActive(false);
	}
}
