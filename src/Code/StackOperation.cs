/// <summary>
/// On Pop, ShopMenuUI keeps the shop it showed before instead of reading menu data.
/// </summary>
public enum StackOperation
{
    Push,
    Pop,
    Change,
}
