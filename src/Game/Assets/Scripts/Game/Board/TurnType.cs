/// <summary>
/// Members take the values 0 to 3 by position.
/// </summary>
public enum TurnType
{
    Left,
    Right,
    Up,
    Down,
}
