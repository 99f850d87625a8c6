/*
 * Exercises the Undo, Clear, Upgrade and Hammer boosters through player input, and checks the
 * guards Game.Instance exposes for them plus UserData.Consume on its own. A player test runs in
 * order on one session, so each step starts from the board the previous step left. Boards are read
 * back from the view with Session.Board.
 */
using System.Linq;
using Xunit;

namespace GameTests
{
    public class BoosterTests
    {
        /// <summary>
        /// Holds 1 and 2 in the top row, an 11 at [2][1] (above the upgradable tiers) and a 3 at
        /// [3][3].
        /// </summary>
        static readonly int[][] Start = { new[] { 1, 2, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 11, 0, 0 }, new[] { 0, 0, 0, 3 } };

        /// <summary>
        /// Counts the non-empty cells of the board in the view.
        /// </summary>
        static int Tiles(string view) => Session.Board(view).SelectMany(r => r).Count(g => g > 0);

        [Fact]
        public void EachBoosterWorksOnceThroughThePlayer()
        {
            using var s = Session.Saved(Start, level: 3);
            var view = s.Run("swipe left", "click Undo");
            Assert.Equal(Start, Session.Board(view));
            Assert.Contains("undo 19", view);

            // Clear empties the top row's 1 and 2, leaving the 11 and the 3; a second Clear is
            // refused with an error.
            view = s.Run("click Clear");
            Assert.Equal(new[] { 0, 0, 0, 0 }, Session.Board(view)[0]);
            Assert.Equal(2, Tiles(view));
            Assert.Contains("clear 9", view);
            Assert.StartsWith("error:", s.Run("click Clear"));

            Assert.Contains("state: UpgradeBooster", s.Run("click Upgrade"));
            // "tap 1 2" hits the 11 at Board[2][1], so tap takes the column first and the row
            // second.
            view = s.Run("tap 1 2");
            Assert.Contains("Tiles above tier 10 can't be upgraded.", view);
            // Clicking Upgrade while choosing a tile backs out to WaitForTurn; that cancelled use
            // is logged below as Success=0.
            Assert.Contains("state: WaitForTurn", s.Run("click Upgrade"));
            view = s.Run("click Upgrade", "tap 3 3");
            Assert.Equal(4, Session.Board(view)[3][3]);
            Assert.Contains("upgrade 4", view);
            Assert.Contains("state: WaitForTurn", view);

            // The Hammer removes the 4 at [3][3], so only the 11 is left.
            view = s.Run("click Hammer", "tap 3 3");
            Assert.Equal(1, Tiles(view));
            Assert.Contains("hammer 9", view);
            Assert.StartsWith("error:", s.Run("click Hammer"));

            Assert.Contains("Boost=Upgrade, Success=0", s.Log);
            Assert.Contains("Boost=Hammer, Success=1", s.Log);
        }

        [Fact]
        public void AnEmptyBoosterOpensItsShop()
        {
            using var s = Session.Saved(Start, d => d.Set(Resource.HammerBooster, 0), level: 3);
            Assert.Contains("menu: Shop", s.Run("click Hammer"));
        }

        [Theory]
        [InlineData(new[] { 1, 3, 0, 0 }, true, true)]
        [InlineData(new[] { 1, 2, 0, 0 }, false, true)]
        [InlineData(new[] { 3, 4, 0, 0 }, false, true)]
        [InlineData(new[] { 3, 0, 0, 0 }, false, false)]
        public void GuardsOfClearAndHammer(int[] top, bool clear, bool hammer)
        {
            var empty = new[] { 0, 0, 0, 0 };
            using var s = Session.Saved(new[] { top, empty, empty, empty }, level: 3);
            Assert.Equal(clear, Game.Instance.CheckForClear());
            Assert.Equal(hammer, Game.Instance.CheckForHammer());
        }

        [Fact]
        public void UndoNeedsAMoveToUndo()
        {
            using var s = Session.Saved(Start, level: 3);
            Assert.False(Game.Instance.CheckForUndo());
            s.Run("swipe left");
            Assert.True(Game.Instance.CheckForUndo());
            Assert.Contains("undo 19", s.Run("click Undo"));
            Assert.False(Game.Instance.CheckForUndo());
        }

        [Fact]
        public void ConsumeNeverGoesBelowZero()
        {
            // No Session is made here, so the message listeners are cleared by hand before a bare
            // UserData is used.
            MessagesSystem.RemoveAllListeners();
            var data = new UserData();
            data.Set(Resource.HammerBooster, 1);
            // Asking for 2 with only 1 held fails and leaves the 1, as the next call proves.
            Assert.False(data.Consume(Resource.HammerBooster, 2));
            Assert.True(data.Consume(Resource.HammerBooster, 1));
            Assert.False(data.Consume(Resource.HammerBooster, 1));
            Assert.Equal(0, data.Get(Resource.HammerBooster));
        }
    }
}
