/*
 * Record of a finished game built by Game when a session ends: win or loss, play time, top grade,
 * level played, level newly unlocked (-1 if none) and total score.
 */
using System;

public class GameResults
{
    public enum State
    {
        Win,
        Lose
    }

    public State Result { get; private set; }
    public TimeSpan PlayTime { get; private set; }
    public int MaxGrade { get; private set; }
    public int TotalScore { get; private set; }
    public int PlayLevel { get; private set; }
    public int LevelUnlocked { get; private set; }

    public GameResults(State result, TimeSpan playTime, int maxGrade, int level, int levelUnlocked, int totalScore)
    {
        Result = result;
        PlayTime = playTime;
        MaxGrade = maxGrade;
        PlayLevel = level;
        LevelUnlocked = levelUnlocked;
        TotalScore = totalScore;
    }
}
