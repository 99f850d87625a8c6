using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace GameTests
{
    public class ShopTests
    {
        static UserData Data => GameApp.Instance.UserData;
        static TimeSpan Now => GameTime.GetUnixTime();
        static TimeSpan Stored(Resource r) => TimeSpan.FromTicks(Data.Get(r));

        // A data asset of the game with its serialized fields set (the engine must be up: inside a Session).
        static T Make<T>(params (string name, object value)[] fields) where T : ScriptableObject
        {
            var so = ScriptableObject.CreateInstance<T>();
            foreach (var (name, value) in fields)
                for (var t = typeof(T); t != null; t = t.BaseType)
                    t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(so, value);
            return so;
        }

        [Fact]
        public void ShopShowsStorePricesAndAnUnpaidPurchaseAwardsNothingUnlessATestPays()
        {
            using var s = Session.Saved();
            var view = s.Run("click Shop");
            foreach (var text in new[] { "1 undo", "Free", "5 undos", "0.99 USD", "4.99 USD", "No ads", "2.99 USD", "-49%", "Item4", "Restore" })
                Assert.Contains(text, view);
            view = s.Run("click Right");
            Assert.Contains("3 upgrades", view);
            Assert.Contains("Offer", view);
            Assert.DoesNotContain("Item4", view);
            Assert.Contains("1 undo", s.Run("click Left"));
            Assert.Contains("1 hammer", s.Run("click Left"));
            Assert.Contains("1 undo", s.Run("click Right"));

            view = s.Run("click Item2");
            Assert.DoesNotContain("menu:", view);
            Assert.Contains("undo 20", view);
            Assert.Contains("payment declined", s.Log);
            Assert.Contains("Purchase Cancelled", s.Log);
            Assert.Contains("UnLocked by: GameApp (Purchases)", s.Log);

            s.Run("click Shop");
            StandInStore.PayNextPurchase();
            view = s.Run("click Item2");
            Assert.Contains("x5", view);
            Assert.Contains("undo 25", view);
            Assert.DoesNotContain("menu:", s.Run("tap")); // closed: its gesture handler is static
            s.Start();
            Assert.Contains("undo 25", s.Run("show"));
        }

        [Fact]
        public void FreeItemIsGivenThenCoolsDownAndVideosSkipTheTime()
        {
            using var s = Session.Saved();
            var view = s.Run("click Shop", "click Item1");
            Assert.Contains("x1", view);
            Assert.Contains("You got 1 undo!", view);
            Assert.Contains("undo 21", view);
            view = s.Run("tap", "click Later", "click Shop"); // Later: the allow-notifications prompt after the shop
            Assert.Contains("text: 0:2", view);
            Assert.Contains("Skip1 (-00:00:25)", view);
            Assert.DoesNotContain("Item1", view);
            Assert.Contains("text: 0:0", s.Run("click Skip1"));
            view = s.Run("click Skip1");
            Assert.Contains("Item1", view);
            Assert.Contains("Free", view);
            Assert.Equal(2, Data.Get(Resource.VideoRewardsCounter));
            Assert.DoesNotContain("menu:", s.Run("click Restore"));
            Assert.Contains("RestorePurchases FAIL. Not supported", s.Log);
        }

        [Fact]
        public void WithoutAdsTheSkipTimeIsTakenAtOnce()
        {
            using var s = Session.Saved(edit: d => d.Set(Resource.RemoveAds, 1));
            Assert.Contains("Item1", s.Run("click Shop", "click Item1", "tap", "click Later", "click Shop"));
            Assert.Contains("Auto skip [Undo1] - 2 times", s.Log);
            Assert.Contains("Set Skin [shop1_noads]", s.Log);
        }

        [Fact]
        public void DailyResetClearsTheVideoCounterAndWaitsForTheNextDay()
        {
            using var s = Session.Saved(edit: d => { d.Set(Resource.VideoRewardsCounter, 7); d.Set(Resource.VideoRewardsCounterTS, 0); });
            s.Run("show");
            Assert.Equal(0, Data.Get(Resource.VideoRewardsCounter));
            Assert.Equal(TimeSpan.FromDays((int)Now.TotalDays + 1), Stored(Resource.VideoRewardsCounterTS));
            Data.Set(Resource.VideoRewardsCounter, 3);
            s.Run("show");
            Assert.Equal(3, Data.Get(Resource.VideoRewardsCounter));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(23)]
        public void DayTimeCooldownEndsAtTheNextTimeOfDay(int hoursAhead)
        {
            using var s = new Session();
            var at = DateTime.UtcNow.AddHours(hoursAhead).TimeOfDay;
            var cd = Make<DayTimeCooldown>(("_resourceTS", Resource.UndoTS), ("_time", $"{at.Hours:00}:{at.Minutes:00}:{at.Seconds:00}"));
            Assert.False(cd.IsCharging);
            cd.Discharge();
            Assert.InRange(cd.Remaining().TotalHours, hoursAhead - 0.001, hoursAhead);
            Data.Set(Resource.UndoTS, (Now + TimeSpan.FromMinutes(1)).Ticks);
            cd.Discharge();
            Assert.InRange(cd.Remaining().TotalSeconds, 58, 60);
        }

        [Fact]
        public void CooldownRunsFromItsDischargeAndItsRequirementFollowsIt()
        {
            using var s = new Session();
            var cd = Resources.Load<Cooldown>("Cooldowns/Undo1");
            var charging = Make<CooldownRequirement>(("_cooldown", cd), ("_operation", CooldownRequirement.OperationType.IsCharging));
            var idle = Make<CooldownRequirement>(("_cooldown", cd), ("_operation", CooldownRequirement.OperationType.IsNotCharging));
            Assert.Equal(TimeSpan.Zero, cd.Remaining());
            Assert.True(idle.Check() && !charging.Check());
            cd.Discharge();
            Assert.InRange(cd.Remaining().TotalSeconds, 29, 30);
            Assert.True(charging.Check() && !idle.Check());
            Data.Set(Resource.UndoTS, (Now - TimeSpan.FromSeconds(1)).Ticks);
            Assert.False(cd.IsCharging);
        }

        [Theory]
        [InlineData(ResourceRequirement.OperationType.Equal, false, true, false)]
        [InlineData(ResourceRequirement.OperationType.NotEqual, true, false, true)]
        [InlineData(ResourceRequirement.OperationType.Less, true, false, false)]
        [InlineData(ResourceRequirement.OperationType.LessOrEqual, true, true, false)]
        [InlineData(ResourceRequirement.OperationType.Greater, false, false, true)]
        [InlineData(ResourceRequirement.OperationType.GreaterOrEqual, false, true, true)]
        public void ResourceRequirementComparesWithItsAmount(ResourceRequirement.OperationType op, bool below, bool at, bool above)
        {
            using var s = new Session();
            var req = Make<ResourceRequirement>(("_type", Resource.VideoRewardsCounter), ("_operation", op), ("_amount", 5));
            var got = new[] { 4, 5, 6 }.Select(v => { Data.Set(Resource.VideoRewardsCounter, v); return req.Check(); });
            Assert.Equal(new[] { below, at, above }, got.ToArray());
        }

        [Fact]
        public void SkipTimeRewardTakesTimeCountsVideosAndIsRefusedAtTheLimit()
        {
            using var s = new Session();
            var skip = Resources.Load<RequirementReward>("Rewards/UndoSkipTime");
            var end = Now + TimeSpan.FromSeconds(30);
            Data.Set(Resource.UndoTS, end.Ticks);
            var results = RewardsUtils.DecompositeResults<ResourceRewardResult>(skip.Award());
            Assert.Equal(new[] { (Resource.UndoTS, -25000), (Resource.VideoRewardsCounter, 1) }, results.Select(r => (r.Type, r.Amount)));
            Assert.Equal(end - TimeSpan.FromSeconds(25), Stored(Resource.UndoTS));
            Assert.Equal(-25000, skip.DecompositeRewards<ResourceReward>(r => r.IsTime).Single().Amount);

            Data.Set(Resource.VideoRewardsCounter, 10);
            Assert.Null(skip.Award());
            Assert.Empty(skip.DecompositeRewards<ResourceReward>());
            Assert.Equal(end - TimeSpan.FromSeconds(25), Stored(Resource.UndoTS));

            var more = Make<ResourceReward>(("_type", Resource.UndoTS), ("_amount", 1000), ("_isTime", true));
            more.Award();
            Assert.Equal(end - TimeSpan.FromSeconds(24), Stored(Resource.UndoTS));
        }
    }
}
