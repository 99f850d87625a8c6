using UnityEngine;

public class WaitWhileAnyMenuOpen : CustomYieldInstruction
{
    /// <summary>
    /// Yielded from a coroutine, it resumes on the first frame when no menu is open.
    /// </summary>
    public override bool keepWaiting => MenuManagerUI.Instance.IsAnyOpen();
}
