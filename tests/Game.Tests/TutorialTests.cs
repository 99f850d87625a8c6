/*
 * Each test drives a Session with scripted input commands such as click, tap, wait, swipe and
 * quit, then checks the view text it returns and its accumulated Log. The first test covers the
 * first-run path from terms consent through the tutorial and promo-code question to the first
 * game. Calling Start after quit checks what survives a restart.
 */
using Xunit;

namespace GameTests
{
    public class TutorialTests
    {
        /// <summary>
        /// Builds the line a view shows for a localized string, with newlines turned into spaces so
        /// a multi-line text matches as one line. For example, "a\nb" becomes "text: a b".
        /// </summary>
        static string Text(string key) => "text: " + Localization.GetString(key).Replace("\n", " ");

        [Fact]
        public void FreshStartGoesFromTermsThroughTheTutorialToTheFirstGame()
        {
            using var s = new Session();
            s.Run("click Link");
            Assert.Contains("[app] OpenURL", s.Log);
            // Accepting the terms returns the tutorial demo straight away, which runs on level 2.
            var demo = s.Run("click Yes");
            Assert.Contains("[kochava] consent granted True", s.Log);
            Assert.Contains(Text("text_tutor_tiles"), demo);
            Assert.Contains("level: 2", demo);
            Assert.Contains("buttons: OK", s.Run("wait 3"));
            Assert.Contains(Text("title_tutor_undo"), s.Run("click OK"));
            // Four taps go through the tutorial pages until the promo-code question appears.
            var ask = s.Run("tap", "tap", "tap", "tap");
            Assert.Contains(Text("text_have_promocode"), ask);
            var newGame = s.Run("click No");
            Assert.Contains("menu: NewGame", newGame);
            Assert.DoesNotContain("Close", newGame);
            var game = s.Run("click FirstLevel");
            Assert.Contains("level: 1", game);
            Assert.DoesNotContain("menu:", game);

            // After a restart, no menu opens, because the tutorial and the first game are already
            // done.
            s.Run("quit");
            s.Start();
            Assert.DoesNotContain("menu:", s.Run("show"));
        }

        [Fact]
        public void ConsentIsKeptSoASecondStartSkipsTheTermsButNotAnUnfinishedTutorial()
        {
            using var s = new Session();
            s.Run("click Yes", "quit");
            s.Start();
            var view = s.Run("show");
            Assert.DoesNotContain("menu: Terms", view);
            Assert.Contains("menu: Tutorial", view);
        }

        [Fact]
        public void TutorFromSettingsSkipsThePromoQuestionAndTheGameHintOpensOnce()
        {
            // Saved() starts past the first run, so Settings can be reached at once.
            using var s = Session.Saved();
            s.Run("click Settings", "click Tutor", "swipe left");
            Assert.Contains("menu: NewGame", s.Run("tap", "tap", "tap", "tap"));
            Assert.Contains("Mode=Settings", s.Log);
            // Opening the tutorial from Settings logs Mode=Settings and never asks about a promo
            // code.
            Assert.DoesNotContain("text_have_promocode", s.Log);
            Assert.Contains("menu: GameHint", s.Run("click FirstLevel"));
            Assert.DoesNotContain("menu:", s.Run("click Close"));
            // Once the hint is closed, starting the first level again opens no menu.
            Assert.DoesNotContain("menu:", s.Run("click Settings", "click NewGame", "click FirstLevel"));
        }
    }
}
