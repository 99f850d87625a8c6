using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class PromoCodeTests
    {
        /// <summary>The invite server stand-in as a process on 127.0.0.1 at a free port; WEB_HOST_MAP's value for it.</summary>
        sealed class InviteServer : IDisposable
        {
            readonly Process _process;
            public string Map { get; }

            public InviteServer()
            {
                var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "InvitesServer.dll"));
                info.ArgumentList.Add("0");
                _process = Process.Start(info);
                _process.ErrorDataReceived += (_, _) => { };
                _process.BeginErrorReadLine();
                var line = _process.StandardOutput.ReadLine() ?? "";
                Assert.StartsWith("listening on http://127.0.0.1:", line);
                Map = "api.invites.example=" + line.Substring("listening on ".Length);
            }

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit();
                _process.Dispose();
            }
        }

        static Session InGame(string user, string map, string dataPath = null)
        {
            var s = new Session(dataPath, user, map);
            if (dataPath != null) return s;
            s.Run("click Yes");
            GameApp.Instance.UserData.Set(Resource.TutorPassed, 1);
            GameApp.Instance.SaveUserData();
            s.Start();
            return s;
        }

        static int Undo(string view) => int.Parse(Regex.Match(view, @"undo (\d+)").Groups[1].Value);

        [Fact]
        public void FriendActivatesTheCodeAndTheInviterIsRewardedOnce()
        {
            using var server = new InviteServer();
            string code, dataA;
            using (var a = InGame("alice", server.Map))
            {
                var view = a.Run("click Promo");
                code = Regex.Match(view, @"text: ([A-Z0-9]{6})\s*$", RegexOptions.Multiline).Groups[1].Value;
                Assert.Contains("menu: PromoCodeInvite", view);
                Assert.NotEqual("", code);
                Assert.DoesNotContain("menu:", a.Run("click Share"));
                Assert.Contains("[share] text: 2048 Guns is awesome! https://www.game-studio.example/guns/" + code, a.Log);
                Assert.Contains("event PromoCode: Status=Sent", a.Log);
                dataA = a.DataPath;
                a.Run("quit");
            }
            using (var b = new Session(userId: "bob", webHostMap: server.Map))
            {
                var before = b.Run("click Yes", "wait 10", "click OK", "tap", "tap", "tap", "tap", "click Yes");
                Assert.Contains("menu: PromoCodeActivation", before);
                var after = b.Run("type Code " + code, "click Submit");
                Assert.Contains("The code is activated!", after);
                Assert.Contains("text: +5", after);
                Assert.Equal(Undo(before) + 5, Undo(after));
            }
            using (var a = InGame("alice", server.Map, dataA))
            {
                var view = a.Run("show");
                Assert.Contains("menu: PromoCodeReward", view);
                Assert.Equal(Undo(view) + 5, Undo(a.Run("click Close")));
                view = a.Run("click Promo");
                Assert.Contains("menu: PromoCodeInvite", view);
                Assert.Single(Regex.Matches(a.Log, @"\[firebase\] event PromoCode: Status=Rewarded"));
            }
        }

        [Theory]
        [InlineData(true, true, InviteError.AuthorizationError)]
        [InlineData(false, false, InviteError.RequestError)]
        [InlineData(false, true, InviteError.InvalidCode)]
        public void SubmitFailsWithoutRewardAndUnlocksTheScreen(bool signInFails, bool withServer, InviteError expected)
        {
            using var server = withServer ? new InviteServer() : null;
            using var s = new Session(userId: "carol", webHostMap: server?.Map);
            typeof(SocialControllerMB).GetField("_authError", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(SocialControllerMB.Instance, signInFails);
            var undo = GameApp.Instance.UserData.Get(Resource.UndoBooster);
            InviteError? error = null;
            RewardResult reward = null;
            InvitesControllerMB.Instance.SubmitInvite("WRONG", (e, r) => { error = e; reward = r; });
            s.Run("wait 1");
            Assert.Equal(expected, error);
            Assert.Null(reward);
            Assert.Equal(undo, GameApp.Instance.UserData.Get(Resource.UndoBooster));
            Assert.Equal(!signInFails, s.Log.Contains("Request: {\"uid\":\"carol\",\"secret\":\"WRONG\"}"));
            Assert.Contains("UnLocked by: Controllers (InvitesControllerMB)", s.Log);
            Assert.False(UnityEngine.Resources.FindObjectsOfTypeAll<Image>().Single(i => i.name == "ScreenLocker").gameObject.activeSelf);
        }
    }
}
