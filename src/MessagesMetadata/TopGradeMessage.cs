/*
 * Holds two messages. One is a Game message with a level's top grade and whether it is the user's
 * top grade. The other is a plain message bundling the values the UI gets on a restart.
 */
using UnityEngine;

public class TopGradeMessage : GameMessage
{
    #region  Properties
    public int Level { get; private set; }
    public int TopGrade { get; private set; }
    public bool IsTopUserGrade { get; private set; }
    #endregion

    public TopGradeMessage(Game game, int level, int topGrade, bool isTopUserGrade) : base(game)
    {
        Level = level;
        TopGrade = topGrade;
        IsTopUserGrade = isTopUserGrade;
    }
}

/// <summary>
/// Carries the previous run's level, top grade, scores and tutorial flag next to the current level
/// and grade, plus the source menu and a background index.
/// </summary>
public class GameRestartUIMessage : MessageBase
{
    #region  Properties
    public MenuType FromMenu { get; private set; }
    public int LastLevel { get; private set; }
    public int LastTopGrade { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentGrade { get; private set; }
    public int LastScores { get; private set; }
    public bool LastTutorMode { get; private set; }
    public bool AfterFirstTutor { get; private set; }
    public int BackgroundIndex { get; private set; }
    #endregion
    
    public GameRestartUIMessage(MenuType fromMenu, int lastLevel, int lastTopGrade,
                                    int currentLevel, int currentGrade, int lastScores,
                                    bool lastTutorMode, bool afterFirstTutor, int background)
    {
        FromMenu = fromMenu;
        LastLevel = lastLevel;
        LastTopGrade = lastTopGrade;
        CurrentLevel = currentLevel;
        CurrentGrade = currentGrade;
        LastScores = lastScores;
        LastTutorMode = lastTutorMode;
        AfterFirstTutor = afterFirstTutor;
        // The constructor's background argument is stored as BackgroundIndex.
        BackgroundIndex = background;
    }
}
