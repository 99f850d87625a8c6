/*
 * Starts levels from the New Game menu, by the plain restart and by the popup that offers the
 * level's best grade. It checks the level, the board size and tiles, the field scale, the rewarded
 * video and the game hint.
 */
using System.Linq;
using Xunit;

namespace GameTests
{
    public class NewGameTests
    {
        static readonly int[][] Level1Board = { new[] { 1, 2, 3, 0 }, new int[4], new int[4], new[] { 0, 0, 0, 3 } };

        [Fact]
        public void FirstLevelFromTheMenuRestartsLevelOne()
        {
            // The saved score of 40 and top grade 3 show up in the Restart event.
            using var s = Session.Saved(Level1Board, d => d.GameStateData.Scores = 40);
            var menu = s.Run("click Settings", "click NewGame");
            Assert.Contains("menu: NewGame", menu);
            Assert.Contains("hint: BubbleHint", s.Run("click SecondLevel")); // level 2 is locked: its unlock hint
            // The tap dismisses the locked-level hint before level 1 is chosen.
            var view = s.Run("tap", "click FirstLevel");
            Assert.Contains("level: 1  score: 0", view);
            Assert.DoesNotContain("menu: NewGame", view);
            var board = Session.Board(view);
            Assert.Equal(4, board.Length);
            Assert.Equal(2, board.SelectMany(r => r).Count(g => g > 0));
            Assert.Contains("event Restart: Grade=3, Part=1, Score=40", s.Log);
        }

        // The popup offers the level's best grade (at most the next-to-last); Yes plays a video unless RemoveAds is owned.
        [Theory]
        [InlineData(1, 6, false, 6, 4)]
        [InlineData(1, 6, true, 6, 4)]
        [InlineData(3, 99, true, 14, 5)]
        public void PopupYesStartsWithOneTileOfTheChosenGrade(int level, int best, bool noAds, int grade, int side)
        {
            using var s = Session.Saved(Level1Board, d =>
            {
                d.Set(Resource.OpenLevel, 3);
                d.SetLevelTopGrade(level, best);
                if (noAds) d.Set(Resource.RemoveAds, 1);
            });
            s.Run("click Settings", "click NewGame");
            // Level 3 is on the next page; after Right, the FirstLevel button starts level 3.
            if (level == 3) s.Run("click Right");
            // A best of 99 is capped at 14 for level 3.
            Assert.Contains($"tier {grade}?", s.Run("click FirstLevel"));
            var view = s.Run("click PopupYes");
            Assert.Contains($"level: {level}", view);
            var tiles = Session.Board(view).SelectMany(r => r).Where(g => g > 0).ToArray();
            Assert.Equal(new[] { grade }, tiles);
            Assert.Equal(side, Session.Board(view).Length);
            // Level 3's field is 5 wide and scaled 0.8; five columns at 0.8 span the width of four
            // at scale 1.
            Assert.Equal(side == 5 ? 0.8f : 1f, UnityEngine.Object.FindObjectOfType<Tile>().transform.parent.localScale.x, 3); // the field scaled
            Assert.Equal(!noAds, s.Log.Contains("[ads] video rewarded"));
            if (best >= 10) return;   // no game hint past grade 10
            Assert.Contains("menu: GameHint", view);
            Assert.DoesNotContain("menu:", s.Run("click Close"));
            Assert.Matches(@"WindowGameHint: Time=\d", s.Log);
        }
    }
}
