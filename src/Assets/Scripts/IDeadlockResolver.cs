using UnityEngine;

/// <summary>
/// Members are left to the implementing class.
/// </summary>
public interface IDeadlockResolver
{
    bool DeadlockContinue { get; }
    Coroutine ResolveDeadlock();
}
