using Xunit;

namespace Game.Tests
{
    public class FirstStartTests
    {
        [Fact]
        public void FreshStartShowsTermsOverABoardOfTwoTiles()
        {
            using var s = new Session();
            var view = s.Run("show");
            Assert.Contains("menu: Terms", view);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(view, @"(?m)(?<=\s)1(?=\s|$)").Count - 1);
        }
    }
}
