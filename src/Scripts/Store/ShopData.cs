/*
 * A serializable shop catalog is configured in the inspector: ShopData holds shop types, and each
 * type holds item entries with a title key, reward, skip-time reward, offline price, ads flag and
 * cooldown. Item lookup walks the types in array order and returns the first item whose id
 * matches. Both lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ShopData
{
    public IEnumerable<ShopTypeData> ShopTypes => _shopTypes;
    [SerializeField, ArrayElementTitle("_shopType")]
    private ShopTypeData[] _shopTypes;

    /// <summary>
    /// If the same id appears under two shop types, the entry in the earlier type is returned.
    /// </summary>
    public ShopItemData FindItem(ShopItemId id)
    {
        foreach (var shopData in _shopTypes)
        {
            var item = shopData.FindItem(id);
            if (item != null) return item;
        }
        return null;
    }

    public ShopTypeData GetShop(ShopType type)
    {
        return _shopTypes.FirstOrDefault(t => t.ShopType == type);
    }
}

[Serializable]
public class ShopTypeData
{
    public ShopType ShopType => _shopType;

    public IEnumerable<ShopItemData> Items => _items;

    [SerializeField]
    private ShopType _shopType;

    [SerializeField, ArrayElementTitle("_id")]
    private ShopItemData[] _items;

    /// <summary>
    /// Returns the first item with the id in this type, or null.
    /// </summary>
    public ShopItemData FindItem(ShopItemId id)
    {
        return _items.FirstOrDefault(i => i.Id == id);
    }
}

[Serializable]
public class ShopItemData
{
    public ShopItemId Id => _id;
    public string Title => _title;
    public RewardBase Reward => _reward;
    public RequirementReward SkipTimeReward => _skipTimeReward;
    public float OfflinePrice => _offlinePrice;
    public bool IsAdsReward => _adsReward;

    public Cooldown Cooldown => _cooldown;

    [SerializeField]
    private ShopItemId _id;

    [SerializeField, LocalizationKey]
    private string _title;

    [SerializeField]
    private RewardBase _reward;

    [SerializeField]
    private float _offlinePrice;

    [SerializeField]    
    private bool _adsReward;
    
    [SerializeField]
    private Cooldown _cooldown;

    [SerializeField]
    private RequirementReward _skipTimeReward;
}
