/*
 * Plays games to their end, won by a merge or lost after a deadlock, and checks the end menus, the
 * level unlocks and the analytics. A GameEndMessage listener captures the result so its fields can
 * be compared. A theory calls the game-complete reward directly and checks that the open level
 * stops rising at 3.
 */
using System.Linq;
using Xunit;

namespace GameTests
{
    public class GameEndTests
    {
        /// <summary>
        /// Set by the listener added in Saved; it holds the result of the last game end in the
        /// session.
        /// </summary>
        GameResults Results;

        /// <summary>A start on the saved board that keeps the results of the game's end.</summary>
        Session Saved(params int[][] rows)
        {
            var s = Session.Saved(rows);
            MessagesSystem.AddListener<GameEndMessage>((_, m) => Results = m.Result);
            return s;
        }

        [Fact]
        public void WinningMergeCompletesTheLevelAndOpensTheNext()
        {
            // Merging the two 10s gives an 11, which ends level 1 as won and unlocks level 2.
            using var s = Saved(new[] { 10, 10, 0, 0 }, new int[4], new int[4], new[] { 0, 0, 0, 3 });
            var view = s.Run("swipe left");
            Assert.Equal(11, Session.Board(view)[0][0]);
            Assert.Contains("state: End  level: 1  score: 11", view);
            Assert.Matches(@"menu: GameComplete[\s\S]*Total score\n  text: 11\n  text: Time\n  text: 0:\d\d\n  buttons: NextLevel", view);
            // A tuple lets one assertion compare the five result fields together.
            Assert.Equal((GameResults.State.Win, 11, 1, 2, 11), (Results.Result, Results.MaxGrade, Results.PlayLevel, Results.LevelUnlocked, Results.TotalScore));
            Assert.Equal(2, GameApp.Instance.UserData.Get(Resource.OpenLevel));
            Assert.Contains("[firebase] event Part Complete: Score=11, Part=2", s.Log);
            view = s.Run("click NextLevel");
            Assert.Contains("menu: NewGame", view);
            Assert.Contains("Part 2 Rifles\n  text: Play", view);
            Assert.Contains("tiles_unlock", s.Log);
            view = s.Run("click SecondLevel");
            Assert.Contains("state: WaitForTurn  level: 2  score: 0", view);
        }

        [Fact]
        public void DeadlockContinuesOrRestartsIntoGameOver()
        {
            // No two neighbours are equal, so a left swipe can't move and the no-moves hint
            // appears.
            using var s = Saved(new[] { 1, 2, 3, 4 }, new[] { 2, 3, 4, 5 }, new[] { 3, 4, 5, 6 }, new[] { 4, 5, 6, 7 });
            var view = s.Run("swipe left");
            Assert.Contains("hint: BubbleHint\n  text: No moves left!\n  text: Use a booster to continue or start again?\n  buttons: Yes (Continue), No (Restart)", view);
            Assert.Contains("state: WaitForTurn", s.Run("click Yes"));
            // Upgrade on [3][3] turns its 7 into the 8 that MaxGrade reports after the loss.
            view = s.Run("click Upgrade", "tap 3 3");
            Assert.Contains("upgrade 4", view);
            Assert.Equal(8, Session.Board(view)[3][3]);
            view = s.Run("swipe left", "click No");
            Assert.Contains("state: End", view);
            Assert.Matches(@"menu: GameOver[\s\S]*Total score\n  text: 0\n  text: Time\n  text: 0:\d\d\n  image GunGrade: Guns/l1_g8", view);
            // A loss unlocks nothing (-1) and scores 0.
            Assert.Equal((GameResults.State.Lose, 8, 1, -1, 0), (Results.Result, Results.MaxGrade, Results.PlayLevel, Results.LevelUnlocked, Results.TotalScore));
            Assert.Contains("menu: NewGame", s.Run("click Restart"));
            view = s.Run("click FirstLevel");
            // If a best-grade popup is offered, PopupNo declines it, so the level starts from the
            // plain board.
            if (view.Contains("PopupNo")) view = s.Run("click PopupNo");
            Assert.Contains("state: WaitForTurn  level: 1  score: 0", view);
            // A fresh level 1 holds exactly two grade-1 tiles.
            Assert.Equal(new[] { 1, 1 }, Session.Board(view).SelectMany(r => r).Where(g => g > 0));
        }

        [Theory]
        [InlineData(1, 2, 3)]
        [InlineData(2, 3, 3)]
        public void GameCompleteRewardStopsAtTheLastLevel(int open, int afterOne, int afterTwo)
        {
            // Each Award raises OpenLevel by one up to 3: from 1 it goes to 2 then 3, and from 2
            // it goes to 3 and stays there.
            using var s = new Session();
            var data = GameApp.Instance.UserData;
            data.Set(Resource.OpenLevel, open);
            GameSettings.Instance.GameCompleteReward.Award();
            Assert.Equal(afterOne, data.Get(Resource.OpenLevel));
            GameSettings.Instance.GameCompleteReward.Award();
            Assert.Equal(afterTwo, data.Get(Resource.OpenLevel));
        }
    }
}
