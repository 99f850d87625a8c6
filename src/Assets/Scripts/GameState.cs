/// <summary>
/// Game phases, from Begin through turns and booster modes to End.
/// </summary>
public enum GameState
{
    Begin,
    WaitForTurn,
    TurnMove,
    CheckTurnResult,
    UndoBooster,
    ClearBooster,
    UpgradeBooster,
    HammerBooster,
    End,
}
