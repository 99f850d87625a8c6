/*
 * Covers the gun-themed screens: sharing a game-over frame as a PNG, the collection pages, the
 * grade bar opening a new top grade, and the first-gun splash. Private fields of the UI are read
 * through Player.SceneKit.Get. Host time is advanced either by "wait" commands or directly through
 * s.Host.Advance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class GunsTests
    {
        /// <summary>
        /// Two tiles of the given grade start in the top row, so a left swipe makes grade + 1. A 1
        /// sits in the bottom-right corner.
        /// </summary>
        static int[][] Rows(int grade) => new[] { new[] { grade, grade, 0, 0 }, new int[4], new int[4], new[] { 0, 0, 0, 1 } };

        [Fact]
        public void GameOverShareWritesAPngOfTheFrameAndSharesIt()
        {
            // With 100 saved seconds plus the play time, the shared timer reads 1:4x or 1:5x.
            using var s = Session.Saved(Rows(2), d => d.GameStateData.Timer = TimeSpan.FromSeconds(100));
            var over = s.Run("click GameLose", "swipe left", "click Restart");
            Assert.Contains("menu: GameOver", over);
            s.Run("click Share", "wait 2");
            var timer = ((UnityEngine.UI.Text)Player.SceneKit.Get(GameResultsShareUI.Instance, "_timer")).text;
            Assert.Matches(@"^1:[45]\d$", timer);
            Assert.Contains("text: " + timer + "\n", over);
            // The PNG path is taken from the share log line.
            var file = Regex.Match(s.Log, @"\[share\] text: 2048 Guns .* \| files: (\S+\.png)").Groups[1].Value;
            var png = File.ReadAllBytes(file);
            var frame = (RectTransform)Player.SceneKit.Get(GameResultsShareUI.Instance, "_frame");
            // The first four bytes must be the PNG signature. Width and height follow the
            // signature, the IHDR length and the chunk type, at offsets 16 and 20, and must match
            // the frame's size.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            Assert.Equal((int)frame.sizeDelta.x, BigEndian(png, 16));
            Assert.Equal((int)frame.sizeDelta.y, BigEndian(png, 20));
            // Grade 3 is the merge of the two 2s.
            Assert.Contains("event Share: Grade=3, Part=1", s.Log);

            // A fade out started during a longer fade in ends clear.
            var white = (AlphaGraphicUI)Player.SceneKit.Get(ShareScreenController.Instance, "_whiteScreen");
            white.gameObject.SetActive(true);
            white.Show(2);
            white.Hide(0.5f);
            s.Run("wait 1");
            Assert.Equal(0f, white.Alpha);
        }

        /// <summary>
        /// Reads four bytes as a big-endian int; for example, bytes 00 00 02 D0 give 720.
        /// </summary>
        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        [Fact]
        public void CollectionShowsPagesOfNineWithOpenGunsForGradesReached()
        {
            // Level 1's top grade is 10, so page 2 shows gun 10 open and 11 in parentheses (not
            // yet open). Page 3 starts level 2 with its guns closed.
            using var s = Session.Saved(Rows(2), d => d.SetLevelTopGrade(1, 10));
            var first = s.Run("click Settings", "click Star");
            Assert.Contains("text: Part 1: Handguns\n  text: 1 / 6", first);
            Assert.Contains("guns: 1 2 3 4 5 6 7 8 9\n", first);
            Assert.Contains("text: 2 / 6\n  guns: 10 (11)\n", s.Run("click Right"));
            Assert.Contains("text: 3 / 6\n  guns: (1) (2)", s.Run("click Right"));
            // Going right and back left returns to page 3, whose title is Part 2.
            Assert.Contains("text: Part 2: Rifles\n  text: 3 / 6", s.Run("click Right", "click Left"));
        }

        // A new top grade opens its element in the grade bar, scrolled into view; a box (not a gun) with the box sound.
        [Theory]
        [InlineData(4, false)]
        [InlineData(8, true)]
        public void NewTopGradeOpensItsElementInTheGradeBar(int grade, bool gun)
        {
            using var s = Session.Saved(Rows(grade));
            // The merge opens grade + 1: grade 5 shows a box with the box sound, and grade 9 shows
            // a gun without it.
            Assert.False(Element(grade + 1).IsOpened);
            s.Run("swipe left");
            Assert.True(Element(grade + 1).IsOpened);
            Assert.Matches($@"grades: [\d ]*\b{grade + 1}\b", s.Run("show"));
            Assert.Equal(!gun, s.Log.Contains("grades_box_explosion"));
        }

        /// <summary>
        /// Single throws unless exactly one element of the bar has that grade.
        /// </summary>
        static GunGradeElementUI Element(int grade) =>
            UnityEngine.Object.FindObjectOfType<GunGradesScrollControllerUI>().GetComponentsInChildren<GunGradeElementUI>().Single(e => e.Grade == grade);

        [Fact]
        public void FirstGunShowsTheSplashThenTheUpgradeHintAndTheHand()
        {
            using var s = Session.Saved(Rows(8));
            // The key is pressed directly and only half a second is run, so the splash is caught
            // while it shows; "wait 1.5" then moves past it.
            EngineHost.PressKey(KeyCode.LeftArrow);
            s.Host.Advance(0.5f);
            Assert.Contains("splash: weapon unlocked Guns/l1_g9", s.Host.View());
            var view = s.Run("wait 1.5");
            Assert.DoesNotContain("splash:", view);
            Assert.Contains("text: Use the upgrade booster", view);
            // The hand points at [0][0], where the left swipe put the new grade 9.
            Assert.Contains("hand: on the tile 0 0", s.Run("tap", "click Upgrade"));
        }
    }
}
