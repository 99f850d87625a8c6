using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class SettingsTests
    {
        [Fact]
        public void SoundOffIsSilentAndRussianIsKeptAfterANewStart()
        {
            using var s = Session.Saved();
            Assert.Contains("text: Off", s.Run("click Settings", "click SoundToggle"));
            int at = s.Log.Length;
            s.Run("click Close", "swipe left", "swipe right");
            Assert.DoesNotContain("[audio] play Sounds/", s.Log.Substring(at));

            var languages = s.Run("click Settings", "click Language");
            Assert.True(languages.IndexOf("(English) [on]") < languages.IndexOf("(Русский) [off]"));
            Assert.Contains("text: Языки", s.Run("click Русский"));
            s.Run("quit");
            var settings = NewProgram(s.DataPath, "click Settings");    // a new process: the strings table loads as on a device
            Assert.Contains("text: Настройки", settings);
            Assert.Contains("text: Русский", settings);
        }

        [Fact]
        public void LoadDataSkipsTheHeaderAndUnknownLanguagesAndKeepsNewLines()
        {
            using var s = new Session();
            try
            {
                WithStrings("key\tEnglish\tKlingon\tRussian\r\nhello\tHi\\nthere\tnuqneH\tПривет\r\n");
                Assert.DoesNotContain("key", Localization.GetKeys());
                Assert.Equal("Hi\nthere", Localization.GetString("hello"));
                Localization.Language = GameLanguage.Russian;
                Assert.Equal("Привет", Localization.GetString("hello"));
                Assert.Contains("Language [Klingon] not found!", s.Log);
                Assert.Null(Localization.GetString("missing_key"));
                Assert.Contains("Key [missing_key] not found!", s.Log);
            }
            finally
            {
                Localization.Language = GameLanguage.English;
                EngineHost.Reset();
                Localization.LoadData();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SoundControllerPlaysOnlyWhileSoundsAreOn(bool on)
        {
            using var s = Session.Saved();
            GameApp.Instance.UserData.SoundsEnabled = on;
            int at = s.Log.Length;
            SoundController.Instance.Play(SoundId.ButtonClick);
            Assert.Equal(on, s.Log.Substring(at).Contains("[audio] play Sounds/button_click"));
        }

        static string NewProgram(string dataPath, string commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["UNITY_DATA_PATH"] = dataPath;
            using var p = Process.Start(start);
            p.StandardInput.Write(commands + "\n");
            p.StandardInput.Close();
            var view = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return view;
        }

        static void WithStrings(string table)
        {
            var cache = (Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("Cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache["txt|" + Localization.StringsAssetName] = new TextAsset(table);
            Localization.LoadData();
        }
    }
}
