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

        [Fact]
        public void SavedBoardComesBackWithoutTermsOrTutorial()
        {
            using var s = Session.Saved(new[] { new[] { 1, 1, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 3 } });
            var view = s.Run("show");
            Assert.DoesNotContain("menu:", view);
            Assert.Equal(new[] { 1, 1, 0, 0 }, Session.Board(view)[0]);
        }
    }
}
