/*
 * Checks that a Session with no saved data opens on the Terms menu over a board of exactly two
 * tiles.
 */
using System.Linq;
using Xunit;

namespace GameTests
{
    public class FirstStartTests
    {
        [Fact]
        public void FreshStartShowsTermsOverABoardOfTwoTiles()
        {
            using var s = new Session();
            var view = s.Run("show");
            Assert.Contains("menu: Terms", view);
            Assert.Equal(2, Session.Board(view).SelectMany(r => r).Count(g => g > 0));
        }
    }
}
