public enum TutorialPartType
{
    GamePlay,
    Undo,
    Upgrade,
    Clear,
    Hammer,
    AskPromo,
    End,
}
