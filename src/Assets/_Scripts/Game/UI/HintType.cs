/// <summary>
/// Members take the values 0 and 1 by position.
/// </summary>
public enum HintType
{
    BubbleHint,
    OneButtonHint,
}
