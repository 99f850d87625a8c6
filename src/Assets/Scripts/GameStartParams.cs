/// <summary>
/// Describes how a game starts: a snapshot start takes its size from the snapshot, while a size
/// start leaves Snapshot null, and its default Level and MaxGrade of -1 make Game keep the current
/// level and place two grade-1 tiles.
/// </summary>
public struct GameStartParams
{
    public static readonly GameStartParams Default = new GameStartParams(BoardSize.Size4x4);

    public BoardSize Size { get; }
    public int Level { get; }
    public int MaxGrade { get; }
    public bool IsTutorialMode { get; }
    public BoardSnapshot Snapshot { get; }

    public GameStartParams(BoardSnapshot tutorSnapshot, int level, bool isTutorialMode = false)
    {
        IsTutorialMode = isTutorialMode;
        Size = tutorSnapshot.Size;
        Snapshot = tutorSnapshot;
        MaxGrade = -1;
        Level = level;
    }

    public GameStartParams(BoardSize boardSize, int level = -1, int maxGrade = -1)
    {
        IsTutorialMode = false;
        Size = boardSize;
        Snapshot = null;
        Level = level;
        MaxGrade = maxGrade;
    }
}
