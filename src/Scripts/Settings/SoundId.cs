/// <summary>
/// Serialized fields such as _soundId store the number, so inserting a member shifts saved choices.
/// </summary>
public enum SoundId
{
    ButtonClick,
    ButtonStart,
    Popup,
    TilesMove1,
    TilesMove2,
    TilesMerge,
    TileWithChain,
    TilesUnlock,
    GradesScroll,
    GradesBoxExplosion,
}
