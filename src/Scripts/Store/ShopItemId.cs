public enum ShopItemId
{
    Undo1,
    Undo2,
    Undo3,
    Upgrade1,
    Upgrade2,
    Upgrade3,
    Clear1,
    Clear2,
    Clear3,
    Hammer1,
    Hammer2,
    Hammer3,
    RemoveAds,
}
