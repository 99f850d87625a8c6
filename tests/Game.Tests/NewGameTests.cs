using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class NewGameTests
    {
        [Fact]
        public void Scratch()
        {
            var cmds = File.ReadAllLines("/tmp/jd/scratch.txt");
            using var s = Session.Saved(new[] { new[] { 1, 2, 3, 0 }, new int[4], new int[4], new[] { 0, 0, 0, 3 } }, d => { d.SetLevelTopGrade(1, 6); if (File.Exists("/tmp/jd/noads")) d.Set(Resource.RemoveAds, 1); d.Set(Resource.OpenLevel, 3); d.SetLevelTopGrade(3, 99); });
            var sb = new System.Text.StringBuilder();
            foreach (var c in cmds) sb.AppendLine("> " + c).AppendLine(s.Run(c));
            File.WriteAllText("/tmp/jd/out.txt", sb.ToString());
            File.WriteAllText("/tmp/jd/log.txt", s.Log);
        }
    }
}
