/*
 * Runs the game from text commands. Main registers the scenes, starts the engine and reads lines
 * from the file named by the first argument, or from the console. It skips blank lines and lines
 * starting with '#', echoes each other line as "> line" and hands it to Commands.Run, until a quit
 * command or the end of input. Run splits off the command word and sends the rest to helpers.
 * These look objects up by name or path tail, in drawing order, and most of them advance the
 * engine a frame afterward so the effect shows before the next command. Lookups count an object
 * only when it is active and no ancestor is a hidden UIElement or a disabled Canvas. Taps also
 * skip anything under the all-time canvas's active modal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace AlmostThere.Example
{
    /// <summary>The start: loads scene 0 and plays the game on typed commands (see README).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Gravity and the scene list are set up before the engine starts, so they are in place
            // when it first runs.
            Scenes.Register();
            Engine.Start();
            // With an argument, the script comes from that file; without one, commands are typed
            // on the console.
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            // QuitRequested is checked before reading, so no further line is consumed after
            // "quit". A null from ReadLine means the input has ended.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                // Blank lines and '#' lines (leading whitespace allowed) are comments in a command
                // script. They are skipped without an echo.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Engine.Print("> " + line.Trim());
                Commands.Run(line);
            }
            // The exit code is 0 whenever the loop ends. A command that fails only prints a
            // message.
            return 0;
        }
    }

    /// <summary>The commands of DESIGN.md's table; the tests drive the game through them too.</summary>
    public static class Commands
    {
        /// <summary>
        /// Expects a line with at least one non-space word. Main filters out blank lines before
        /// calling, and parts[0] is read outside the try.
        /// </summary>
        public static void Run(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant();
            // arg is everything after the first space of the trimmed line, with inner spaces kept.
            // "tap settingsWindow/btnClose" gives "settingsWindow/btnClose", and "type txtName a
            // b" gives "txtName a b". A one-word line gives null.
            string arg = parts.Length > 1 ? line.Trim().Substring(line.Trim().IndexOf(' ') + 1) : null;
            try
            {
                switch (cmd)
                {
                    case "tap": Tap(arg); break;
                    case "touch":
                        // Expects a phase name (any case) and two coordinates, for example "touch
                        // began 100 200". A missing coordinate throws IndexOutOfRangeException,
                        // which the first catch reports as "cannot ...".
                        Input.SetTouch(Enum.Parse<TouchPhase>(parts[1], true), new Vector2(Num(parts[2]), Num(parts[3])));
                        Engine.Frame();
                        break;
                    case "key":
                        // A null arg makes Enum.Parse throw an ArgumentNullException, which is an
                        // ArgumentException and gets the short message.
                        Input.PressKey(Enum.Parse<KeyCode>(arg, true));
                        Engine.Frame();
                        break;
                    // The second word names the field, and the rest after it, trimmed, is the
                    // text. "type txtName a b" calls Type("txtName", "a b"), and "type txtName"
                    // clears the field.
                    case "type": Type(parts[1], parts.Length > 2 ? arg.Substring(parts[1].Length).Trim() : string.Empty); break;
                    case "drag": Drag(arg); break;
                    case "wait": Engine.Run(Num(arg)); break;
                    case "pause": Engine.SetApplicationPaused(true); break;
                    // Resuming runs one frame so the unpaused state takes effect at once. Pausing
                    // runs none.
                    case "resume": Engine.SetApplicationPaused(false); Engine.Frame(); break;
                    // With no argument, Show gets null and reports the whole scene.
                    case "show": Engine.Print(Show(arg)); break;
                    case "where": Engine.Print(Where(arg)); break;
                    case "quit": Engine.QuitRequested = true; break;
                    default: Engine.Print("unknown command: " + cmd); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Engine.Print("cannot " + line.Trim() + ": " + e.Message);
            }
            catch (Exception e)
            {
                Engine.Print("Exception in " + line.Trim() + ": " + e);
            }
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same under any system locale.
        /// </summary>
        static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Builds the path from the root down by inserting each parent's name at the front, for
        /// example "Menu/homeUI/btnPlay".
        /// </summary>
        public static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }

        /// <summary>Active, and not inside a hidden window or a disabled canvas.</summary>
        public static bool Visible(GameObject go)
        {
            // activeInHierarchy already covers inactive ancestors. The loop adds DoozyUI
            // visibility and Canvas.enabled, checked on the object itself and on each ancestor.
            if (!go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var element = t.GetComponent<UIElement>();
                if (element != null && !element.isVisible) return false;
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }

        /// <summary>
        /// A bare name matches any object with that name. "homeUI/btnPlay" matches only a btnPlay
        /// directly under a homeUI. Root objects, whose path has no slash, can match only by exact
        /// name.
        /// </summary>
        static bool Matches(GameObject go, string name) { return go.name == name || Path(go).EndsWith("/" + name); }

        /// <summary>Hierarchy (drawing) order: later ones are drawn on top.</summary>
        static List<GameObject> Ordered()
        {
            // Depth-first pre-order: each object comes before its children, and children come in
            // sibling order. An object later in the list is drawn over earlier ones, which Find
            // and Covered rely on.
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.gameObject);
                foreach (Transform c in t) Walk(c);
            }
            foreach (var go in Engine.AllGameObjects().Where(g => g.transform.parent == null)) Walk(go.transform);
            return list;
        }

        public static GameObject Find(string name, bool visibleOnly = true)
        {
            // The last match is the topmost drawn one. With visibleOnly false, visibility is not
            // checked at all.
            return Ordered().LastOrDefault(g => Matches(g, name) && (!visibleOnly || Visible(g)));
        }

        public static void Tap(string name)
        {
            var ordered = Ordered();
            // Keeps visible, uncovered matches, takes each one's Button or else its Toggle, and
            // picks the last interactable one. The cast to Selectable lets the two component types
            // share one ?? expression.
            var target = ordered.Where(g => Matches(g, name) && Visible(g) && !Covered(g, ordered))
                                  .Select(g => (Selectable)g.GetComponent<Button>() ?? g.GetComponent<Toggle>())
                                  .LastOrDefault(b => b != null && b.interactable);
            if (target == null)
            {
                Engine.Print("no active, interactable button " + name);
                return;
            }
            // Toggles are flipped through isOn. Buttons get their onClick invoked directly, with
            // no pointer events.
            if (target is Toggle toggle) toggle.isOn = !toggle.isOn; // a check box flips
            else ((Button)target).onClick.Invoke();
            Engine.Frame();
        }

        /// <summary>Under the all-time canvas's active modal or blocking rect, which catch the touches: that canvas is
        /// drawn over the scene's, and in it later ones over earlier ones (the modal itself and what is in it are not covered).</summary>
        static bool Covered(GameObject go, List<GameObject> ordered)
        {
            var canvas = AllTimeCanvas.Instance;
            // Without an all-time canvas, nothing counts as covered.
            if (canvas == null) return false;
            foreach (var name in new[] { "btnModal", "blockingRect" })
            {
                var modal = canvas.transform.Find(name).gameObject;
                // An active modal covers everything outside the all-time canvas, plus the objects
                // in it that come earlier in drawing order. So btnPlay under an active btnModal is
                // covered, but the modal itself (equal index) and its children (later indexes) are
                // not.
                if (modal.activeInHierarchy && (!IsUnder(go, canvas.gameObject) || ordered.IndexOf(go) < ordered.IndexOf(modal))) return true;
            }
            return false;
        }

        static void Type(string name, string text)
        {
            // Only visible objects are found. An input field takes precedence over a plain text
            // component on the same object, and no frame is run afterward.
            var go = Find(name);
            var field = go?.GetComponent<TMP_InputField>();
            var label = go?.GetComponent<TMP_Text>();
            if (field != null) field.text = text;
            else if (label != null) label.text = text;
            else Engine.Print("no text field " + name);
        }

        static void Drag(string name)
        {
            var go = Find(name);
            if (go == null)
            {
                Engine.Print("nothing to drag named " + name);
                return;
            }
            // One fresh PointerEventData with no movement is passed to begin, then end. Only
            // handlers on the object itself are called, not those on its parents.
            var data = new PointerEventData(EventSystem.current);
            foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            Engine.Frame();
        }

        public static string Show(string name = null)
        {
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            var sb = new StringBuilder();
            sb.Append("Scene: ").Append(scene.name).Append(" (").Append(scene.buildIndex).Append(")\n");
            // A name narrows the report to that visible object and its descendants. If it isn't
            // found, the report is only the scene line plus "nothing visible named".
            var root = name == null ? null : Find(name);
            if (name != null && root == null) return sb.Append("nothing visible named ").Append(name).ToString();
            var all = Ordered().Where(g => Visible(g) && (root == null || g == root || IsUnder(g, root))).ToList();
            var windows = all.Where(g => g.GetComponent<UIElement>() != null).Select(g => g.name).ToList();
            if (windows.Count > 0) sb.Append("Visible: ").Append(string.Join(", ", windows)).Append('\n');
            foreach (var g in all)
            {
                var text = g.GetComponent<TMP_Text>();
                // Newlines are escaped so each text stays on one output line.
                if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(Path(g)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
                var field = g.GetComponent<TMP_InputField>();
                if (field != null) sb.Append(Path(g)).Append(": [").Append(field.text).Append("]\n");
            }
            var buttons = all.Select(g => g.GetComponent<Button>()).Where(b => b != null && b.interactable).Select(b => b.name).ToList();
            // The Buttons line is written even when empty. The Toggles line appears only when
            // there is at least one toggle.
            sb.Append("Buttons: ").Append(string.Join(", ", buttons));
            var toggles = all.Select(g => g.GetComponent<Toggle>()).Where(t => t != null && t.interactable).Select(t => t.name + (t.isOn ? " [x]" : " [ ]")).ToList();
            if (toggles.Count > 0) sb.Append("\nToggles: ").Append(string.Join(", ", toggles));
            return sb.ToString();
        }

        static bool IsUnder(GameObject g, GameObject root)
        {
            // Starts at the parent, so an object is never under itself.
            for (var t = g.transform.parent; t != null; t = t.parent) if (t.gameObject == root) return true;
            return false;
        }

        public static string Where(string name)
        {
            // Visibility is ignored here, so hidden windows' objects can be located too. Position
            // and rotation are world values, and scale is local.
            var go = Find(name, false);
            if (go == null) return "nothing named " + name;
            var t = go.transform;
            return Path(go) + ": position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale + (go.activeInHierarchy ? " active" : " inactive");
        }
    }
}
