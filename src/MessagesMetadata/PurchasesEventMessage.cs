/*
 * Reports a store purchase starting, succeeding or failing, with the product, an optional reward
 * result and a failure reason that defaults to Unknown.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchasesEventMessage : MessageBase
{
    public enum EventType
    {
        StartBuy,
        SuccessBuy,
        FailedBuy,
    }

    #region  Properties
    public EventType Event { get; private set; }
    /// <summary>
    /// Parses the product id into ShopItemId on every access; an id that names no enum value makes
    /// Enum.Parse throw.
    /// </summary>
    public ShopItemId Id { get { return (ShopItemId)System.Enum.Parse(typeof(ShopItemId), Product.definition.id); } }
    /// <summary>
    /// Looks up the shop data through Id, so it depends on that same parse.
    /// </summary>
    public ShopItemData Data { get { return GameSettings.Instance.ShopData.FindItem(Id); } }
    public Product Product { get; private set; }
    public PurchaseFailureReason FailureReason { get; private set; }
    public RewardResult RewardResult { get; private set; }
    #endregion

    public PurchasesEventMessage(EventType eventType, Product product, RewardResult rewardResult = null, PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
    {
        Event = eventType;
        Product = product;
        RewardResult = rewardResult;
        FailureReason = failureReason;
    }
}
