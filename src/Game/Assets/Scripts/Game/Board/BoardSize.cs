/// <summary>
/// Board dimensions; Size4x4 is zero, and each next value adds one to the side.
/// </summary>
public enum BoardSize
{
    Size4x4 = 0,
    Size5x5,
    Size6x6,
}
