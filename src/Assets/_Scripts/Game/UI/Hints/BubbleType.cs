/// <summary>
/// ShopMenuUI uses Default for its purchases-unavailable bubble.
/// </summary>
public enum BubbleType
{
    Default,
    Arrow1,
    Arrow2,
    Arrow3,
    Arrow4,
    YesNo,
    YesNoBig,
}
