using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GameTests
{
    public class PromptsTests
    {
        static DateTime[] Scheduled(string log) => Regex.Matches(log, @"\[notify\] schedule \d+ at (\S+ \S+):")
            .Select(m => DateTime.ParseExact(m.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).ToArray();

        [Fact]
        public void NotificationsPromptAfterTheShopAndAllowSchedules()
        {
            using var s = Session.Saved();
            Assert.Contains("menu: Notifications", s.Run("click Shop", "click Item1", "tap"));
            Assert.DoesNotContain("menu:", s.Run("click Later"));
            Assert.DoesNotContain("menu:", s.Run("click Shop", "click Close"));
            GameApp.Instance.UserData.AllowNotificationsShown = DateTime.Now.AddDays(-4);
            Assert.Contains("menu: Notifications", s.Run("click Shop", "click Close"));
            Assert.DoesNotContain("menu:", s.Run("click Allow"));
            Assert.True(GameApp.Instance.UserData.NotificationsActive);
            Assert.Contains("-> Notifications is granted", s.Log);
            Assert.Contains("[notify] schedule 0 at ", s.Log);
            Assert.Contains("2048 Guns / Your free booster is ready!", s.Log);
            GameApp.Instance.UserData.AllowNotificationsShown = DateTime.Now.AddDays(-4);
            Assert.DoesNotContain("menu:", s.Run("click Shop", "click Close"));
            s.Run("quit");
            s.Start();
            Assert.Contains("[notify] cancel 0", s.Log);
            Assert.Contains("[notify] schedule 1 at ", s.Log);
        }

        [Fact]
        public void SchedulerPicksTheCooldownNearestToItsEnd()
        {
            long In(int seconds) => (GameTime.GetUnixTime() + TimeSpan.FromSeconds(seconds)).Ticks;
            using var s = Session.Saved(edit: d => { d.NotificationsActive = true; d.Set(Resource.UndoTS, In(300)); d.Set(Resource.ClearTS, In(60)); });
            s.Run("wait 1");
            Assert.InRange(Scheduled(s.Log).Last(), DateTime.Now.AddSeconds(58), DateTime.Now.AddSeconds(64));
            GameApp.Instance.UserData.Set(Resource.ClearTS, 0);
            s.Run("wait 2");
            Assert.InRange(Scheduled(s.Log).Last(), DateTime.Now.AddSeconds(298), DateTime.Now.AddSeconds(304));
            GameApp.Instance.UserData.Set(Resource.UndoTS, 0);
            s.Run("wait 2");
            Assert.Contains("[notify] cancel 1", s.Log);
            Assert.Equal(2, Scheduled(s.Log).Length);
        }

        [Theory]
        [InlineData("Yes", false)]
        [InlineData("Later", true)]
        [InlineData("Close", false)]
        public void RatePromptAfterTheShopOnAGoodGrade(string button, bool comesBackTomorrow)
        {
            using var s = Session.Saved(edit: d => d.SetLevelTopGrade(1, 7));
            Assert.Contains("menu: Rate", s.Run("click Shop", "click Close"));
            Assert.DoesNotContain("menu:", s.Run("click " + button));
            Assert.Equal(button == "Yes", s.Log.Contains("[app] OpenURL market://details?id=com.example.guns2048"));
            Assert.DoesNotContain("menu:", s.Run("click Shop", "click Close"));
            GameApp.Instance.UserData.RateUsShown = DateTime.Now.AddHours(-25);
            Assert.Equal(comesBackTomorrow, s.Run("click Shop", "click Close").Contains("menu: Rate"));
        }

        [Fact]
        public void EscapeAsksToQuitAndYesSavesAndEnds()
        {
            using var s = Session.Saved();
            Assert.Contains("menu: Quit", s.Run("key Escape"));
            Assert.DoesNotContain("menu:", s.Run("click No"));
            Assert.Contains("menu: Quit", s.Run("key Escape"));
            Assert.Equal("quit", s.Run("click Yes"));
            Assert.True(s.Host.Exited);
            Assert.Contains("[User Data Save]", s.Log.Substring(s.Log.LastIndexOf("[app] Quit")));
        }
    }
}
