using UnityEngine;

public class WaitHintVisible : CustomYieldInstruction
{
    private readonly HintBaseUI _hint;

    public WaitHintVisible(HintBaseUI hint)
    {
        _hint = hint;
    }

    public override bool keepWaiting => _hint.IsVisible;
}
