/*
 * Base for requirement assets, whose Check reports whether a condition currently holds.
 */
using UnityEngine;

public abstract class RequirementBase : ScriptableObject
{
    public abstract bool Check();
}
