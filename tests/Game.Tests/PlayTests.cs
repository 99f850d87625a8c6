using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class PlayTests
    {
        static readonly int[][] Start = { new[] { 1, 1, 0, 2 }, new[] { 0, 0, 0, 2 }, new int[4], new[] { 3, 0, 0, 0 } };

        /// <summary>The board equals the expected one but for exactly one new grade-1 tile in a cell expected empty.</summary>
        static void AssertOneNewTile(int[][] expected, int[][] board)
        {
            var diff = Enumerable.Range(0, 16).Where(i => expected[i / 4][i % 4] != board[i / 4][i % 4]).ToList();
            Assert.Single(diff);
            Assert.Equal((0, 1), (expected[diff[0] / 4][diff[0] % 4], board[diff[0] / 4][diff[0] % 4]));
        }

        /// <summary>A mouse drag of dx pixels from the screen centre.</summary>
        static string Drag(Session s, float dx)
        {
            var from = new Vector2(540, 960);
            EngineHost.SetMouse(from, true); EngineHost.Step(1 / 60f);
            EngineHost.SetMouse(from + new Vector2(dx, 0), true); EngineHost.Step(1 / 60f);
            EngineHost.SetMouse(from + new Vector2(dx, 0), false);
            return s.Run("wait 2", "show");
        }

        [Fact]
        public void SwipeSlidesMergesScoresAndAddsOneTile()
        {
            using var s = Session.Saved(Start);
            Assert.Equal(Start, Session.Board(s.Run("click Shop", "swipe down")));   // the open menu catches the swipe
            var view = s.Run("click Close", "swipe left");
            AssertOneNewTile(new[] { new[] { 2, 2, 0, 0 }, new[] { 2, 0, 0, 0 }, new int[4], new[] { 3, 0, 0, 0 } }, Session.Board(view));
            Assert.Contains("state: WaitForTurn  level: 1  score: 2  best: 2", view);
            Assert.Matches(@"tiles_move_\d[\s\S]*tiles_merge", s.Log);
            Assert.Contains("score: 5  best: 5", s.Run("swipe up"));
        }

        [Fact]
        public void NoChangeOrAShortSwipeAddsNoTile()
        {
            var still = new[] { new[] { 1, 2, 0, 0 }, new int[4], new int[4], new[] { 3, 0, 0, 0 } };
            using var s = Session.Saved(still);
            Assert.Equal(still, Session.Board(s.Run("swipe left")));
            Assert.Equal(still, Session.Board(s.Run("key LeftArrow")));
            Assert.Equal(still, Session.Board(Drag(s, 25)));   // 25 px at 160 dpi: 0.4 cm
            var view = Drag(s, 40);                            // 0.64 cm
            AssertOneNewTile(new[] { new[] { 0, 0, 1, 2 }, new int[4], new int[4], new[] { 0, 0, 0, 3 } }, Session.Board(view));
            Assert.Contains("state: WaitForTurn", view);
        }

        [Fact]
        public void ArrowKeysDoWhatSwipesDo()
        {
            string Play(params string[] commands) { using var s = Session.Saved(Start); return s.Run(commands); }
            var swiped = Play("swipe left", "swipe up", "swipe right", "swipe down");
            var keyed = Play("key LeftArrow", "key UpArrow", "key RightArrow", "key DownArrow");
            Assert.Equal(swiped.Split('\n').Take(6), keyed.Split('\n').Take(6));
            Assert.NotEqual(Start, Session.Board(swiped));
        }

        static Board MakeBoard(int[][] rows)
        {
            var board = new Board(BoardSize.Size4x4);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    if (rows[y][x] > 0)
                    {
                        var tile = Object.Instantiate(GameSettings.Instance.TilePrefab);
                        tile.SetCoords(x, y);
                        tile.SetGrade(rows[y][x]);
                        board.SetTileAt(x, y, tile);
                    }
            return board;
        }

        /// <summary>A line of four cells along the move: row 0 for Left/Right, column 0 (top to bottom) for Up/Down.</summary>
        [Theory]
        [InlineData(TurnType.Left, "0 0 0 1", "1 0 0 0")]
        [InlineData(TurnType.Right, "1 0 1 0", "0 0 0 2")]
        [InlineData(TurnType.Up, "2 2 3 3", "3 4 0 0")]
        [InlineData(TurnType.Down, "1 1 1 0", "0 0 1 2")]
        [InlineData(TurnType.Left, "1 1 1 0", "2 1 0 0")]
        [InlineData(TurnType.Right, "2 1 2 1", "2 1 2 1")]
        public void BoardTurnSlidesAndMergesOncePerTile(TurnType turn, string line, string expected)
        {
            using var s = new Session();
            var cells = line.Split(' ').Select(int.Parse).ToArray();
            bool vertical = turn == TurnType.Up || turn == TurnType.Down;
            var board = MakeBoard(Enumerable.Range(0, 4).Select(y => Enumerable.Range(0, 4)
                .Select(x => vertical ? (x == 0 ? cells[y] : 0) : (y == 0 ? cells[x] : 0)).ToArray()).ToArray());
            var result = board.Turn(turn);
            var after = Enumerable.Range(0, 4).Select(i => vertical ? board.GetTileAt(0, i) : board.GetTileAt(i, 0))
                .Select(t => t == null ? 0 : t.Grade + (result.Upgraded.Contains(t) ? 1 : 0));
            Assert.Equal(expected, string.Join(" ", after));
            Assert.Equal(line != expected, result.IsChanged);
            Assert.Equal(cells.Count(c => c > 0) - after.Count(c => c > 0), result.Merged.Count());
        }

        [Theory]
        [InlineData("1 2 3 4|2 3 4 5|3 4 5 6|4 5 6 0", true)]
        [InlineData("1 2 3 4|2 3 4 5|3 4 5 6|4 5 6 6", true)]
        [InlineData("1 2 3 4|2 3 4 5|3 4 5 6|4 5 6 7", false)]
        public void CanMakeTurnNeedsAnEmptyCellOrAPair(string rows, bool expected)
        {
            using var s = new Session();
            var board = MakeBoard(rows.Split('|').Select(r => r.Split(' ').Select(int.Parse).ToArray()).ToArray());
            Assert.Equal(expected, board.CanMakeTurn());
        }

        [Fact]
        public void StateMachineTakesOnlyDeclaredUnguardedTransitions()
        {
            bool allowed = false;
            int actions = 0;
            var machine = new StateMachine<GameState>();
            machine.In(GameState.WaitForTurn).Goto(GameState.UndoBooster).IfGuard(() => allowed).Execute(() => actions++);
            machine.In(GameState.UndoBooster).Goto(GameState.WaitForTurn);
            machine.Start(GameState.WaitForTurn);
            Assert.Equal(SwitchStateResult.TransitionIsLocked, machine.SwitchState(GameState.UndoBooster));
            Assert.Equal(SwitchStateResult.TransitionNotExist, machine.SwitchState(GameState.End));
            Assert.Equal(GameState.WaitForTurn, machine.CurrentStateId);
            allowed = true;
            Assert.Equal(SwitchStateResult.Success, machine.SwitchState(GameState.UndoBooster));
            Assert.Equal((GameState.UndoBooster, 1), (machine.CurrentStateId.Value, actions));
        }
    }
}
