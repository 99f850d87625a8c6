using UnityEngine;

public class WaitWhileAnyMenuOpen : CustomYieldInstruction
{
    public override bool keepWaiting => MonoSingleton<MenuManagerUI>.Instance.IsAnyOpen();
}
