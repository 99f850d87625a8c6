/*
 * Static tables map each ShopItemId to its App Store and Google Play product strings and its Unity
 * IAP product type. GetProductContentId maps an id to the kind of content it grants. Only the
 * Google table decides which ids count as existing and which string GetProductString returns; the
 * two store tables hold the same strings. Tier-1 items appear in none of the tables, so they are
 * not store products, although GetProductContentId still handles them.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public static class ProductsMeta
{

    public static readonly Dictionary<ShopItemId, string> AppleProductsStrings = new()
    {
        {ShopItemId.Clear2, "cleaner3"},
        {ShopItemId.Clear3, "cleaner30"},

        {ShopItemId.Undo2, "undo5"},
        {ShopItemId.Undo3, "undox50"},

        {ShopItemId.Upgrade2, "upgrade3"},
        {ShopItemId.Upgrade3, "upgrade30"},

        {ShopItemId.Hammer2, "hammer3"},
        {ShopItemId.Hammer3, "hammer30"},

        {ShopItemId.RemoveAds, "noads"}
    };

    public static readonly Dictionary<ShopItemId, string> GoogleProductsStrings = new()
    {
        {ShopItemId.Clear2, "cleaner3"},
        {ShopItemId.Clear3, "cleaner30"},

        {ShopItemId.Undo2, "undo5"},
        {ShopItemId.Undo3, "undox50"},

        {ShopItemId.Upgrade2, "upgrade3"},
        {ShopItemId.Upgrade3, "upgrade30"},

        {ShopItemId.Hammer2, "hammer3"},
        {ShopItemId.Hammer3, "hammer30"},

        {ShopItemId.RemoveAds, "noads"}
    };

    /// <summary>
    /// RemoveAds is the only non-consumable, so it is owned once. The consumables can be bought
    /// repeatedly.
    /// </summary>
    public static readonly Dictionary<ShopItemId, ProductType> ProductTypes = new()
    {
        {ShopItemId.Clear2, ProductType.Consumable},
        {ShopItemId.Clear3, ProductType.Consumable},

        {ShopItemId.Undo2, ProductType.Consumable},
        {ShopItemId.Undo3, ProductType.Consumable},

        {ShopItemId.Upgrade2, ProductType.Consumable},
        {ShopItemId.Upgrade3, ProductType.Consumable},

        {ShopItemId.Hammer2, ProductType.Consumable},
        {ShopItemId.Hammer3, ProductType.Consumable},

        {ShopItemId.RemoveAds, ProductType.NonConsumable}
    };

    /// <summary>
    /// Folds the three tiers of each item kind into one content id; for example, Undo2 maps to
    /// Undo. Any other id throws ArgumentOutOfRangeException.
    /// </summary>
    public static ProductContentId GetProductContentId(ShopItemId id)
    {
        return id switch
        {
            ShopItemId.Undo1 or ShopItemId.Undo2 or ShopItemId.Undo3 => ProductContentId.Undo,
            ShopItemId.Upgrade1 or ShopItemId.Upgrade2 or ShopItemId.Upgrade3 => ProductContentId.Upgrade,
            ShopItemId.Clear1 or ShopItemId.Clear2 or ShopItemId.Clear3 => ProductContentId.Clear,
            ShopItemId.Hammer1 or ShopItemId.Hammer2 or ShopItemId.Hammer3 => ProductContentId.Hammer,
            ShopItemId.RemoveAds => ProductContentId.RemoveAds,
            _ => throw new ArgumentOutOfRangeException(nameof(id), id, null)
        };
    }

    /// <summary>
    /// Membership is tested against the Google table only.
    /// </summary>
    public static bool ProductExists(ShopItemId id)
    {
        return GoogleProductsStrings.ContainsKey(id);
    }

    public static string GetProductString(ShopItemId id)
    {
        // Throws KeyNotFoundException for an id that is not in the table, so callers check
        // ProductExists first.
        return GoogleProductsStrings[id];
    }
}
