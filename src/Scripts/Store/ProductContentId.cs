public enum ProductContentId
{
    Undo,
    Upgrade,
    Clear,
    Hammer,
    RemoveAds,
}
