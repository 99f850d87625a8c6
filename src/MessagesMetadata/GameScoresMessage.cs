/*
 * Game message carrying both the current Scores and MaxScores values, set once at construction.
 */
using UnityEngine;

public class GameScoresMessage : GameMessage
{
    #region  Properties
    public int MaxScores { get; private set; }
    public int Scores { get; private set; }
    #endregion

    public GameScoresMessage(Game game, int maxScores, int scores) : base(game)
    {
        MaxScores = maxScores;
        Scores = scores;
    }
}
