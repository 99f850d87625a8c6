using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class GunsTests
    {
        [Fact]
        public void Scratch()
        {
            var cmds = File.ReadAllLines("/tmp/jd/scratch2.txt");
            var rows = Array.ConvertAll(File.ReadAllLines("/tmp/jd/rows.txt"), l => Array.ConvertAll(l.Split(' '), int.Parse));
            using var s = Session.Saved(rows, d => { });
            var sb = new System.Text.StringBuilder();
            foreach (var c in cmds) sb.AppendLine("> " + c).AppendLine(s.Run(c));
            File.WriteAllText("/tmp/jd/out2.txt", sb.ToString());
            File.WriteAllText("/tmp/jd/log2.txt", s.Log);
        }
    }
}
