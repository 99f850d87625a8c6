/*
 * Singleton that spawns the configured explosion prefab, unrotated, at a world position under the
 * given parent.
 */
using UnityEngine;

public class EffectsController : MonoSingleton<EffectsController>
{
    [SerializeField] private GameObject _explosion;

    public GameObject CreateExplosion(Vector3 position, Transform parent)
    {
        return Instantiate(_explosion, position, Quaternion.identity, parent);
    }
}
