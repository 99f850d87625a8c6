/// <summary>
/// A direction of movement; Unknown is the default zero value.
/// </summary>
public enum Direction
{
    Unknown,
    Left,
    Right,
    Up,
    Down,
}
