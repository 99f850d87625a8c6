/// <summary>
/// ShopMenuUI blocks an item while IsCharging and calls Discharge after an ad reward.
/// </summary>
public interface ICooldown
{
    bool IsCharging { get; }
    void Discharge();
}
