using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GameTests
{
    /// <summary>Analytics (Kochava, Facebook, Firebase stand-ins' log lines) and the debug panel (GameDebug).</summary>
    public class AnalyticsTests
    {
        /// <summary>
        /// Two grade-1 tiles sit side by side in the top row, so one left swipe merges them into a
        /// 2. A 3 sits in the bottom-right corner. Rows are indexed [row][column].
        /// </summary>
        static readonly int[][] TwoOnes = { new[] { 1, 1, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 3 } };

        /// <summary>
        /// Only whole lines equal to line count, after a trailing carriage return is trimmed, so a
        /// longer line that merely contains the text is not counted.
        /// </summary>
        static int Count(string log, string line) => log.Split('\n').Count(l => l.TrimEnd('\r') == line);

        [Fact]
        public void BoosterUseIsSentOnceByEachOfTheThreeAnalytics()
        {
            using var s = Session.Saved(TwoOnes);
            s.Run("swipe left", "click Undo");
            Assert.Equal(1, Count(s.Log, "[kochava] event Boost: Boost=Undo, Success=1"));
            Assert.Equal(1, Count(s.Log, "[facebook] event Boost: Boost=Undo, fb_success=1"));
            Assert.Equal(1, Count(s.Log, "[firebase] event Boost: Boost=Undo, Success=1"));
            // 19 is the same Undo count the view shows as "undo 19" after one use in BoosterTests.
            Assert.Contains("[firebase] user property Undo=19", s.Log);
        }

        [Fact]
        public void DebugWinEndsTheGameAsWonAtTheNextMove()
        {
            using var s = Session.Saved(TwoOnes);
            // GameWin on the debug panel leaves play in WaitForTurn; the game ends only on the
            // following move.
            Assert.Contains("state: WaitForTurn", s.Run("click GameWin"));
            var view = s.Run("swipe left");
            Assert.Contains("state: End", view);
            Assert.Contains("menu: GameComplete", view);
            Assert.Contains("[kochava] event Part Complete: Score=2, Part=1", s.Log);
        }

        [Fact]
        public void ClearDataBringsTheTutorialBackWithoutDoublingTheAnalytics()
        {
            using var s = Session.Saved(TwoOnes);
            // Completing the tutorial after ClearData must still yield exactly one completion
            // event per service, so the listeners are not registered twice.
            Assert.Contains("menu: Tutorial", s.Run("click ClearData"));
            s.Run("wait 3", "click OK");
            Assert.Equal(1, Count(s.Log, "[facebook] event fb_mobile_tutorial_completion: fb_content_id=GP, Mode=Intro, fb_success=1"));
            Assert.Equal(1, Count(s.Log, "[firebase] event Tutorial: ContentID=GP, Mode=Intro, Success=1"));

            // A reloaded scene holding a kept singleton makes a second copy: only the copy goes.
            var mark = s.Log.Length;
            new UnityEngine.GameObject("SoundController").AddComponent<SoundController>();
            // Only the log written after mark is searched, so earlier singleton messages don't
            // count.
            Assert.Contains("already exist", s.Log.Substring(mark));
            Assert.DoesNotContain("Destroy Singleton", s.Log.Substring(mark));
        }

        [Fact]
        public void DebugTogglesShowOnThePanelLabels()
        {
            using var s = Session.Saved();
            // Single throws if the debug line is missing or appears twice, so the view must hold
            // exactly one.
            var before = s.Run("show").Split('\n').Single(l => l.StartsWith("debug: "));
            var after = s.Run("click ToggleTimeScale", "click ToggleFrameRate", "click DisableAds").Split('\n').Single(l => l.StartsWith("debug: "));
            Assert.Equal("debug: SLOW OFF | FPS 60 | No Ads: False", before);
            Assert.Equal("debug: SLOW ON | FPS -1 | No Ads: True", after);
            // SLOW ON is read back here as an engine time scale of 0.1.
            Assert.Equal(0.1f, UnityEngine.Time.timeScale);
        }

        [Fact]
        public void GameHintMenuTimeIsSentWhenItCloses()
        {
            using var s = Session.Saved(TwoOnes);
            s.Run("click Settings", "click NewGame", "click FirstLevel");
            Assert.DoesNotContain("WindowGameHint", s.Log);
            s.Run("wait 3", "click Close");
            // Time is parsed with the invariant culture so a dot is the decimal point whatever the
            // machine's locale is. Three seconds were waited, so at least 3000 ms; the upper bound
            // leaves room for the frames run by the other commands.
            var ms = double.Parse(Regex.Match(s.Log, @"\[firebase\] event WindowGameHint: Time=([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(ms, 3000, 6000);
        }
    }
}
