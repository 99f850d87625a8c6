/*
 * Builds a plain-text snapshot of what is on screen after each command, and supplies the lookups a
 * click relies on. Print reads the live scene through FindObjectOfType and through private fields
 * fetched with SceneKit.Get. It then appends one line per part that exists: state and scores, the
 * board grid, boosters, grade bar, splash, tutorial hand, open menus and hints, screen lock and
 * debug texts. Describe expands each open menu or hint into its visible texts, inputs, images and
 * buttons. ClickScopes and Clickables give the search order and the candidates for a click, and
 * they share the label logic Describe uses for button captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>The view printed after each command: what a person would read on the screen.</summary>
    public static class ViewPrinter
    {
        /// <summary>
        /// Each part is added only when its object exists, so the output shrinks with the scene;
        /// without a Game the first line is just "state: (no game)" and no board follows.
        /// </summary>
        public static string Print()
        {
            var sb = new StringBuilder();
            var game = Object.FindObjectOfType<Game>();
            var header = Object.FindObjectOfType<HeaderUI>();
            // Score and best are the texts of the header's Text fields; "?" stands in when there
            // is no header or when the field holds no Text.
            string score = header != null ? TextOf(header, "_scoresText") : "?";
            string best = header != null ? TextOf(header, "_bageText") : "?";
            sb.AppendLine(game != null
                ? $"state: {game.State}  level: {game.TilesLevel}  score: {score}  best: {best}"
                : "state: (no game)");
            if (game != null && game.Board is Board board)
            {
                sb.AppendLine($"board {board.Size.x}x{board.Size.y}:");
                // Rows are printed from y = 0 on, one line each; every cell is padded on the left
                // to 6 characters, so a tile 2 prints as five spaces and "2", and an empty cell as
                // five spaces and ".".
                for (int y = 0; y < board.Size.y; y++)
                {
                    var row = new StringBuilder(" ");
                    for (int x = 0; x < board.Size.x; x++)
                    {
                        var tile = board.GetTileAt(x, y);
                        row.Append((tile != null ? TileValue(tile) : ".").PadLeft(6));
                    }
                    sb.AppendLine(row.ToString());
                }
            }
            // FindObjectsOfTypeAll also returns inactive objects, so buttons under a "Templates"
            // ancestor are dropped; each remaining one prints as its lowercased name and its count
            // text, e.g. a button named X with count 2 gives "x 2".
            var boosters = Resources.FindObjectsOfTypeAll<BoosterButtonUI>().Where(b => b != null && !IsTemplate(b.gameObject)).ToList();
            if (boosters.Count > 0)
                sb.AppendLine("boosters: " + string.Join("  ", boosters.Select(b => $"{b.name.ToLowerInvariant()} {TextOf(b, "_textCount")}")));
            // The grade bar's elements in view (closed ones in brackets), the weapon splash and the upgrade hint's hand.
            var bar = Object.FindObjectOfType<GunGradesScrollControllerUI>();
            // Only grade elements inside the scroll viewport are listed; a closed grade 7 prints
            // as "(7)", an opened one as "7".
            if (bar != null)
                sb.AppendLine("grades: " + string.Join(" ", bar.GetComponentsInChildren<GunGradeElementUI>().Where(e => InView(e)).Select(e => e.IsOpened ? $"{e.Grade}" : $"({e.Grade})")));
            var splash = Object.FindObjectOfType<WeaponUnlockedSplashUI>();
            // If the field is not an Image or has no sprite, the null name concatenates as empty
            // and the line ends after "unlocked ".
            if (splash != null) sb.AppendLine("splash: weapon unlocked " + (SceneKit.Get(splash, "_gunImage") as Image)?.sprite?.name);
            var tutor = Object.FindObjectOfType<UpgradeBoosterTutorialController>();
            var hand = tutor != null ? SceneKit.Get(tutor, "_handGraphic") as SkeletonGraphic : null;
            if (hand != null && hand.gameObject.activeInHierarchy)
            {
                // The hand is matched to a tile by world position (Vector3 == allows only a tiny
                // difference); with no matching tile, or no Game, the line only says "shown".
                var at = game?.TilesContainer.GetComponentsInChildren<Tile>().FirstOrDefault(t => t.transform.position == hand.transform.position);
                sb.AppendLine("hand: " + (at != null ? $"on the tile {at.Coords.x} {at.Coords.y}" : "shown"));
            }

            // Menus come first, with the top of the stack leading, then hints; each is followed by
            // its indented detail lines from Describe.
            foreach (var menu in OpenMenus())
                sb.AppendLine("menu: " + menu.Type + Describe(menu.gameObject));
            foreach (var hint in OpenHints())
                sb.AppendLine("hint: " + hint.Type + Describe(hint.gameObject));
            var locker = Object.FindObjectOfType<ScreenLockerController>();
            // Locked means at least one locker element is active in itself, whatever the state of
            // its parents.
            if (locker != null && ((GameObject[])SceneKit.Get(locker, "_lockerElements")).Any(g => g != null && g.activeSelf))
                sb.AppendLine("screen: locked");
            var debug = Object.FindObjectOfType<GameDebug>();
            if (debug != null)
                sb.AppendLine("debug: " + string.Join(" | ", new[] { debug._textTimeScale, debug._textFrameRate, debug._textDisableAds, debug._textAds }
                    .Where(t => t != null && !string.IsNullOrEmpty(t.text)).Select(t => t.text)));
            // AppendLine leaves a newline after the last part; trimming it keeps the view from
            // ending in a blank line.
            return sb.ToString().TrimEnd('\n', '\r');
        }

        /// <summary>A tile's grade, or with the powers-of-two style (a "v2" skin) the value 2^grade read from the skin.</summary>
        static string TileValue(Tile tile)
        {
            // With a SkeletonGraphic found (inactive ones included), a trailing "g" plus digits in
            // the skin name gives the grade: "v2_g5" yields 5 and, because it starts with "v2",
            // prints "32", while "x_g5" prints "5"; no skin or no match falls back to Tile.Grade.
            var skin = tile.GetComponentInChildren<SkeletonGraphic>(true)?.Skeleton?.Skin?.Name ?? "";
            var m = Regex.Match(skin, @"g(\d+)$");
            int grade = m.Success ? int.Parse(m.Groups[1].Value) : tile.Grade;
            return skin.StartsWith("v2") ? ((long)1 << grade).ToString() : grade.ToString();
        }

        static string TextOf(Component c, string field)
        {
            var t = SceneKit.Get(c, field) as Text;
            return t != null ? t.text : "?";
        }

        static bool IsTemplate(GameObject go)
        {
            // Walks from the object up to the root; any ancestor named exactly "Templates" marks
            // it as a template.
            for (var t = go.transform; t != null; t = t.parent)
                if (t.name == "Templates") return true;
            return false;
        }

        /// <summary>
        /// The top menu is the last non-null entry of the manager's stack list; the result is null
        /// when there is no manager, no list, or only null entries.
        /// </summary>
        public static BaseMenuUI TopMenu()
        {
            var manager = Object.FindObjectOfType<MenuManagerUI>();
            if (manager == null) return null;
            var stack = SceneKit.Get(manager, "_stack") as List<BaseMenuUI>;
            return stack?.LastOrDefault(m => m != null);
        }

        /// <summary>The menus on screen: the top of the menu stack first, then any other active one.</summary>
        public static IEnumerable<BaseMenuUI> OpenMenus()
        {
            var manager = Object.FindObjectOfType<MenuManagerUI>();
            if (manager == null) return Enumerable.Empty<BaseMenuUI>();
            var top = TopMenu();
            var active = ((BaseMenuUI[])SceneKit.Get(manager, "_menuArray")).Where(m => m != null && m.gameObject.activeInHierarchy);
            // The top menu leads only while it is active in the hierarchy, and it is then excluded
            // from the rest, so no menu is listed twice; the others keep the order of the
            // manager's array.
            return (top != null && top.gameObject.activeInHierarchy ? new[] { top } : new BaseMenuUI[0]).Concat(active.Where(m => m != top));
        }

        public static IEnumerable<HintBaseUI> OpenHints()
        {
            var manager = Object.FindObjectOfType<HintsManagerUI>();
            if (manager == null) return Enumerable.Empty<HintBaseUI>();
            return ((HintBaseUI[])SceneKit.Get(manager, "_hintsArray")).Where(h => h != null && h.gameObject.activeInHierarchy);
        }

        /// <summary>Where `click` looks, in order: the open hint, the top menu, then the rest (null); only the hint while it is modal.</summary>
        public static IEnumerable<GameObject> ClickScopes()
        {
            // The hints are collected into a list first so that their count is known before
            // deciding whether a modal hint ends the search.
            var hints = OpenHints().Select(h => h.gameObject).ToList();
            foreach (var h in hints) yield return h;
            var manager = Object.FindObjectOfType<HintsManagerUI>();
            // While a hint is open and the manager reports a modal one, no menus and no scene-wide
            // scope are offered.
            if (manager != null && hints.Count > 0 && manager.IsModalOpen()) yield break;
            foreach (var menu in OpenMenus()) yield return menu.gameObject;
            // To Clickables, a null scope means the whole scene, so this is the last resort unless
            // a modal hint ended the sequence.
            yield return null;
        }

        /// <summary>Active, enabled, interactable Buttons and Toggles under the scope (the whole scene when null).</summary>
        public static IEnumerable<Selectable> Clickables(GameObject scope)
        {
            // Without a scope, FindObjectsOfTypeAll also returns inactive objects, and the
            // activeInHierarchy test below removes them.
            var all = scope != null ? scope.GetComponentsInChildren<Selectable>() : Resources.FindObjectsOfTypeAll<Selectable>();
            return all.Where(s => s != null && (s is Button || s is Toggle) && s.enabled && s.interactable && s.gameObject.activeInHierarchy);
        }

        /// <summary>The text a button shows: its "Label" child, else its only text.</summary>
        public static string Label(Selectable s) => LabelText(s)?.text;

        static Text LabelText(Selectable s)
        {
            var texts = s.GetComponentsInChildren<Text>();
            // A child named "Label" wins; otherwise only a button with exactly one Text has a
            // label, so two unnamed texts give null.
            return texts.FirstOrDefault(t => t.name == "Label") ?? (texts.Length == 1 ? texts[0] : null);
        }

        /// <summary>The visible texts and the clickable buttons of a menu or hint.</summary>
        static string Describe(GameObject root)
        {
            var sb = new StringBuilder();
            var clickable = Clickables(root).ToList();
            // Texts that serve as button labels are skipped among the plain texts because the
            // buttons line already shows them.
            var buttonTexts = new HashSet<Text>(clickable.Select(LabelText).Where(t => t != null));
            var texts = root.GetComponentsInChildren<Text>()
                .Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text) && !buttonTexts.Contains(t) && InView(t) && t.GetComponentInParent<GunCollectionElementUI>() == null)
                .Select(t => t.text.Replace("\n", " ")).ToList();
            foreach (var t in texts) sb.Append("\n  text: ").Append(t);
            foreach (var f in root.GetComponentsInChildren<InputField>())
                sb.Append("\n  input ").Append(f.name).Append(": ").Append(f.text);
            foreach (var g in root.GetComponentsInChildren<GunGradeUI>().Select(g => g.GetComponent<Image>()).Where(i => i.enabled && i.sprite != null))
                sb.Append("\n  image ").Append(g.name).Append(": ").Append(g.sprite.name);
            // A cell counts only with an enabled, in-view Text and an image with a sprite; a
            // sprite name ending in "_open" marks the place as open.
            var cells = root.GetComponentsInChildren<GunCollectionElementUI>().Select(e => (t: SceneKit.Get(e, "_text") as Text, i: SceneKit.Get(e, "_image") as Image))
                .Where(c => c.t != null && c.t.enabled && c.i.sprite != null && InView(c.t)).ToList();
            if (cells.Count > 0) // the guns collection's places in view, closed ones in brackets
                sb.Append("\n  guns: ").Append(string.Join(" ", cells.Select(c => c.i.sprite.name.EndsWith("_open") ? c.t.text : $"({c.t.text})")));
            if (clickable.Count > 0)
                sb.Append("\n  buttons: ").Append(string.Join(", ", clickable.Select(s =>
                {
                    var label = Label(s);
                    var state = s is Toggle toggle ? (toggle.isOn ? " [on]" : " [off]") : "";
                    // A button named Start with the label "Play" prints "Start (Play)"; a toggle
                    // that is off, with no label, prints its name followed by " [off]".
                    return string.IsNullOrEmpty(label) || label == s.name ? s.name + state : $"{s.name} ({label}){state}";
                })));
            return sb.ToString();
        }

        /// <summary>Inside the viewport of the scroll view that holds it, if any.</summary>
        static bool InView(Component c)
        {
            // Objects outside any ScrollRect, or in one without a viewport, count as in view.
            var scroll = c.GetComponentInParent<ScrollRect>();
            if (scroll == null || scroll.viewport == null) return true;
            var corners = new Vector3[4];
            scroll.viewport.GetWorldCorners(corners);
            var p = c.transform.position;
            // Only the pivot position is tested against the viewport's bottom-left and top-right
            // corners, with 1 world unit of slack on each side, so a partly shown element counts
            // when its pivot is inside.
            return p.x >= corners[0].x - 1 && p.x <= corners[2].x + 1 && p.y >= corners[0].y - 1 && p.y <= corners[2].y + 1;
        }
    }
}
