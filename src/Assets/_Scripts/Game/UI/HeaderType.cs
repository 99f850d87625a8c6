/// <summary>
/// Members take the values 0 to 7 by position.
/// </summary>
public enum HeaderType
{
    Default,
    Short,
    Settings,
    GameOver,
    Shop,
    GameComplete,
    NewGame,
    Tutorial,
}
