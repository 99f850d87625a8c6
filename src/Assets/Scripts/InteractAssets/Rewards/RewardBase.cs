/*
 * Reward assets apply themselves in Award and return a result, or null when nothing was awarded.
 */
using UnityEngine;

public abstract class RewardResult
{

}

public abstract class RewardBase : ScriptableObject
{
    public abstract RewardResult Award();
}
