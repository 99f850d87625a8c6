using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The host's part of Unity: boots the engine stand-in with the game's scene, runs frames of 1/60 s,
    /// turns commands into input and prints the view. One at a time (the engine is static).
    /// </summary>
    public class PlayerHost : IDisposable
    {
        /// <summary>
        /// Every engine step is this long, and Advance rounds a duration to whole steps: 2 s is 120
        /// frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// Game time run after each input command, so that animations and coroutines settle before
        /// the view is printed.
        /// </summary>
        public const float CommandTime = 2f;

        bool _quitSent;

        /// <summary>True once the program should end: `quit`, or the game called Application.Quit.</summary>
        public bool Exited { get; private set; }

        /// <summary>
        /// The builder is set before the scene loads, and the engine boots after that. The first
        /// CommandTime lets start-up run before the first view.
        /// </summary>
        public PlayerHost()
        {
            EngineHost.SetSceneBuilder(SceneBuilder.Build);
            EngineHost.LoadScene();
            EngineHost.Boot();
            Advance(CommandTime);
        }

        /// <summary>Runs one command line and returns the view after it, or an error line.</summary>
        public string Run(string line)
        {
            // A null separator splits on any whitespace. A blank line returns the current view
            // without stepping.
            var parts = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return View();
            // This is checked after the blank-line case, so an empty line still prints the view
            // after quitting.
            if (Exited) return "error: the game has quit";
            string error;
            try
            {
                // The trimmed raw line goes along so that click and type can keep spaces in names
                // and text.
                error = Execute(parts[0].ToLowerInvariant(), parts.Skip(1).ToArray(), line.Trim());
            }
            catch (Exception e)
            {
                // Any exception from a command becomes a single error line, so a script goes on
                // with its next line.
                error = "error: " + e.Message;
            }
            // A command can make the game call Application.Quit. This is checked even after a
            // failed command, so Exited is set and the quit message is sent once.
            if (EngineHost.QuitRequested) Quit();
            if (error != null) return error;
            return Exited ? "quit" : View();
        }

        public string View() => ViewPrinter.Print();

        /// <summary>Steps frames of 1/60 s for the given game time (stops early when the game quits).</summary>
        public void Advance(float seconds)
        {
            // Always at least one frame, even for "wait 0". For example, 0.5 s gives 30 frames.
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            // Stops as soon as the game asks to quit, so no frames run after that.
            for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
                EngineHost.Step(FrameTime);
        }

        /// <summary>OnApplicationQuit to the scene (it saves), once.</summary>
        public void Quit()
        {
            // Both the quit command and a game-requested quit lead here, but OnApplicationQuit is
            // sent only the first time.
            if (!_quitSent)
            {
                _quitSent = true;
                EngineHost.SendApplicationQuit();
            }
            Exited = true;
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        string Execute(string cmd, string[] args, string line)
        {
            switch (cmd)
            {
                case "swipe":
                    if (args.Length != 1 || !Directions.TryGetValue(args[0].ToLowerInvariant(), out var dir))
                        return "error: swipe left|right|up|down";
                    Swipe(dir);
                    break;
                case "key":
                    if (args.Length != 1 || !Enum.TryParse(args[0], true, out KeyCode key))
                        return "error: unknown key " + string.Join(" ", args);
                    EngineHost.PressKey(key);
                    break;
                case "tap":
                    // With no coordinates, the click goes to a corner that catches no pointer.
                    if (args.Length == 0) Click(EmptySpot());
                    else
                    {
                        if (args.Length != 2 || !int.TryParse(args[0], out int x) || !int.TryParse(args[1], out int y))
                            return "error: tap X Y";
                        // X and Y are board cells, not pixels. The click lands at the tile's
                        // transform position.
                        var tile = FindTile(x, y);
                        if (tile == null) return $"error: no tile at {x} {y}";
                        Click(tile.transform.position);
                    }
                    break;
                case "click":
                    if (args.Length == 0) return "error: click NAME";
                    // The name is everything after the command word, so names with spaces work.
                    var name = line.Substring(cmd.Length).Trim();
                    if (!ClickNamed(name)) return "error: nothing to click named " + name;
                    break;
                case "type":
                    if (args.Length < 1) return "error: type NAME TEXT";
                    // FindObjectsOfTypeAll also returns inactive objects, hence the filter on
                    // active, enabled and interactable.
                    var field = Resources.FindObjectsOfTypeAll<InputField>()
                        .FirstOrDefault(f => f.name == args[0] && f.gameObject.activeInHierarchy && f.enabled && f.interactable);
                    if (field == null) return "error: no input field named " + args[0];
                    // The text is whatever follows the field name, searched from past the command
                    // word. A name with no text clears the field.
                    field.text = args.Length > 1 ? line.Substring(line.IndexOf(args[0], cmd.Length) + args[0].Length).Trim() : "";
                    break;
                case "wait":
                    // Invariant culture makes "0.5" parse the same on every machine. Negative
                    // values are rejected.
                    if (args.Length != 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                        return "error: wait SECONDS";
                    Advance(seconds);
                    // Wait runs only its own duration, without the extra CommandTime.
                    return null;
                case "show":
                    // Show still runs CommandTime before the view is printed.
                    break;
                case "pause":
                    // Focus is lost before pausing, and the pause is lifted before focus returns.
                    EngineHost.SendApplicationFocus(false);
                    EngineHost.SendApplicationPause(true);
                    break;
                case "resume":
                    EngineHost.SendApplicationPause(false);
                    EngineHost.SendApplicationFocus(true);
                    break;
                case "quit":
                    Quit();
                    // Returning null makes Run print "quit" instead of a view.
                    return null;
                default:
                    return "error: unknown command " + cmd;
            }
            // Every other successful command is followed by 2 s of game time.
            Advance(CommandTime);
            return null;
        }

        static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
        {
            ["left"] = new Vector2(-1, 0), ["right"] = new Vector2(1, 0), ["up"] = new Vector2(0, 1), ["down"] = new Vector2(0, -1),
        };

        /// <summary>A mouse drag of 300 px from the board's centre, over several frames.</summary>
        void Swipe(Vector2 direction)
        {
            var board = Object.FindObjectOfType<BoardController>();
            // When no BoardController exists, the drag starts at the screen centre.
            Vector2 start = board != null ? (Vector2)board.transform.position : new Vector2(SceneBuilder.Width / 2, SceneBuilder.Height / 2);
            // The mouse is pressed for one frame, then moves in 6 steps of 50 px (300 / 6), then
            // is released at the full distance.
            EngineHost.SetMouse(start, true);
            EngineHost.Step(FrameTime);
            const int steps = 6;
            for (int i = 1; i <= steps; i++)
            {
                EngineHost.SetMouse(start + direction * (300f * i / steps), true);
                EngineHost.Step(FrameTime);
            }
            EngineHost.SetMouse(start + direction * 300f, false);
            EngineHost.Step(FrameTime);
        }

        /// <summary>Mouse down and up at a screen point, one frame each.</summary>
        void Click(Vector2 position)
        {
            EngineHost.SetMouse(position, true);
            EngineHost.Step(FrameTime);
            EngineHost.SetMouse(position, false);
            EngineHost.Step(FrameTime);
        }

        /// <summary>A screen corner where no graphic catches the pointer.</summary>
        static Vector2 EmptySpot()
        {
            // Each corner is 2 px inside the screen edge.
            var corners = new[] { new Vector2(2, 2), new Vector2(SceneBuilder.Width - 2, 2), new Vector2(2, SceneBuilder.Height - 2), new Vector2(SceneBuilder.Width - 2, SceneBuilder.Height - 2) };
            var system = EventSystem.current;
            if (system == null) return corners[0];
            foreach (var c in corners)
            {
                var results = new List<RaycastResult>();
                system.RaycastAll(new PointerEventData(system) { position = c }, results);
                // Returns the first corner no raycast hits. With no EventSystem, or with every
                // corner covered, the first corner is used.
                if (results.Count == 0) return c;
            }
            return corners[0];
        }

        /// <summary>The tile at that board position, or null.</summary>
        static Tile FindTile(int x, int y)
        {
            var board = (Board)Game.Instance.Board;
            // Coordinates outside the board return null before GetTileAt is reached.
            return x >= 0 && y >= 0 && x < board.Size.x && y < board.Size.y ? board.GetTileAt(x, y) : null;
        }

        /// <summary>Clicks the active, interactable Button or Toggle named NAME or labelled NAME: in the open hint, the top menu, then the rest.</summary>
        static bool ClickNamed(string name)
        {
            foreach (var scope in ViewPrinter.ClickScopes())
            {
                // Within one scope, an exact object name wins over a label. Scopes are tried in
                // the order ClickScopes gives.
                var target = ViewPrinter.Clickables(scope).FirstOrDefault(s => s.name == name)
                             ?? ViewPrinter.Clickables(scope).FirstOrDefault(s => ViewPrinter.Label(s) == name);
                if (target == null) continue;
                if (target is Button button) button.onClick.Invoke();
                else if (target is Toggle toggle) toggle.isOn = toggle.group != null || !toggle.isOn;
                return true;
            }
            return false;
        }
    }
}
