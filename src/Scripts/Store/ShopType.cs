public enum ShopType
{
    UndoShop,
    UpgrdeShop,
    ClearShop,
    HummerShop,
}
