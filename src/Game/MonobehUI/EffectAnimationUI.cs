/*
 * Destroys its own game object once the Animator's layer 0 state has played through, with
 * normalized time reaching 1.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class EffectAnimationUI : MonoBehaviour
{
	Animator _animator;

	public void Start()
	{
		_animator = GetComponent<Animator>();
		StartCoroutine(WaitAndDestroyCoroutine());
	}

	IEnumerator WaitAndDestroyCoroutine()
    {
		while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			yield return null;
		Destroy(gameObject);
	}
}
