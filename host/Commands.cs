using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// The typed commands: show, click, drag, hover, key, set, menu, wait, quit. They know objects by
    /// path ("Canvas/Menu/NewGameButton", from the scene root) or by a unique name or path ending,
    /// never by game rules.
    /// </summary>
    public static class Commands
    {
        static GameObject s_HoveredUI;

        /// <summary>Runs one command line; what it shows goes to standard output.</summary>
        public static void Run(string line)
        {
            var args = Split(line);
            if (args.Count == 0) return;
            string cmd = args[0].ToLowerInvariant();
            switch (cmd)
            {
                case "show": Show(); break;
                case "click": Need(args, 2); Click(Find(args[1])); break;
                case "drag": Need(args, 3); Drag(Find(args[1]), Find(args[2])); break;
                case "hover": Need(args, 2); Hover(Find(args[1])); break;
                case "key": Need(args, 2); Key(args[1]); break;
                case "set": Need(args, 3); Set(Find(args[1]), string.Join(" ", args.Skip(2))); break;
                case "menu": Need(args, 3); Menu(Find(args[1], inactive: true), string.Join(" ", args.Skip(2))); break;
                case "wait": Need(args, 2); EngineLoop.Run(float.Parse(args[1], CultureInfo.InvariantCulture)); break;
                case "quit": Application.Quit(); break;
                default:
                    Console.WriteLine($"unknown command '{cmd}': show, click PATH, drag PATH PATH, hover PATH, key NAME, set PATH VALUE, menu PATH NAME, wait SECONDS, quit");
                    break;
            }
        }

        static void Need(List<string> args, int n)
        {
            if (args.Count < n) throw new ArgumentException($"'{args[0]}' needs {n - 1} argument(s)");
        }

        /// <summary>Splits on spaces; "double quotes" keep spaces inside one argument.</summary>
        static List<string> Split(string line)
        {
            var list = new List<string>();
            var cur = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) list.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(c); any = true; }
            }
            if (any) list.Add(cur.ToString());
            return list;
        }

        /// <summary>The path of an object from its scene root.</summary>
        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        /// <summary>Every active object in the loaded scenes, in creation order.</summary>
        static IEnumerable<GameObject> Live() => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);

        /// <summary>Every object in the loaded scenes, inactive ones too, as the editor's hierarchy lists them.</summary>
        static IEnumerable<GameObject> Hierarchy() => Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
            .SelectMany(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
            .SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject);

        /// <summary>The active object (or, for the inspector's menu, any object) at that path from its root, else the one whose path ends with it.</summary>
        public static GameObject Find(string path, bool inactive = false)
        {
            var live = (inactive ? Hierarchy() : Live()).ToList();
            // "PATH#2": the second of the objects sharing that path (as show lists them), e.g. copies of one prefab.
            int hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth) && nth > 0)
            {
                string p = path.Substring(0, hash);
                var same = live.Where(g => PathOf(g) == p || PathOf(g).EndsWith("/" + p)).ToList();
                if (nth <= same.Count) return same[nth - 1];
                throw new ArgumentException($"no {nth}. object '{p}' (there are {same.Count})");
            }
            var exact = live.Where(g => PathOf(g) == path).ToList();
            if (exact.Count >= 1) return exact[0];
            var ending = live.Where(g => PathOf(g).EndsWith("/" + path)).ToList();
            if (ending.Count == 1) return ending[0];
            if (ending.Count == 0) throw new ArgumentException($"no active object '{path}'");
            throw new ArgumentException($"'{path}' is ambiguous: " + string.Join(", ", ending.Take(6).Select(PathOf)));
        }

        /// <summary>An object is seen when no CanvasGroup above it is fully transparent.</summary>
        static bool Visible(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && g.alpha <= 0f) return false;
            }
            return true;
        }

        /// <summary>Prints each scene's visible texts, controls and clickable world objects with their paths.</summary>
        public static void Show()
        {
            foreach (var scene in Live().Where(Visible).GroupBy(g => g.scene.name))
            {
                bool header = false;
                void Line(string text)
                {
                    if (!header) Console.WriteLine($"[{scene.Key}]");
                    header = true;
                    Console.WriteLine("  " + text);
                }
                var places = scene.Where(Clickable).ToList();
                var standing = scene.Where(g => g.transform.parent == null && g.GetComponentsInChildren<Renderer>().Any(r => !(r is LineRenderer))
                                                && g.GetComponentInChildren<Canvas>() == null)
                    .Select(f => (figure: f, place: Under(f.transform.position, places, f)))
                    .Where(s => s.place != null && !s.place.transform.IsChildOf(s.figure.transform))
                    .ToLookup(s => s.place, s => PathOf(s.figure));
                var inControl = new HashSet<GameObject>();
                foreach (var go in scene)
                {
                    if (inControl.Contains(go)) continue;
                    var sel = go.GetComponent<Selectable>();
                    if (sel != null && sel.enabled)
                    {
                        foreach (var child in go.GetComponentsInChildren<Transform>())
                            if (OwnedBy(child.gameObject, go)) inControl.Add(child.gameObject);
                        Line(Describe(go, sel));
                        continue;
                    }
                    var text = go.GetComponent<TMP_Text>();
                    if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text))
                        Line($"{PathOf(go)}: {OneLine(text.text)}");
                    else if (Clickable(go))
                    {
                        Line($"object {PathOf(go)}{MaterialOf(go.GetComponent<Renderer>())}{(standing.Contains(go) ? ": " + string.Join(", ", standing[go]) : "")}");
                    }
                    var line = go.GetComponent<LineRenderer>();
                    if (line != null && line.enabled && line.positionCount > 1)
                        Line($"line {PathOf(go)}{MaterialOf(line)}: " + string.Join(" - ", Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i))
                            .Select(p => Under(p, places) is GameObject place ? PathOf(place) : p.ToString())));
                }
            }
        }

        /// <summary>A world object the mouse can click: an enabled collider and a script of its own.</summary>
        static bool Clickable(GameObject go) =>
            go.GetComponent<Collider>() != null && go.GetComponent<Collider>().enabled && go.GetComponents<MonoBehaviour>().Any(m => !(m is UIBehaviour));

        /// <summary>The widest clickable object whose collider holds the point in its ground plan, up to two units above it: the room a figure stands in or a line ends at.</summary>
        static GameObject Under(Vector3 p, List<GameObject> places, GameObject except = null) => places
            .Where(g => g != except).Select(g => (place: g, b: g.GetComponent<Collider>().bounds))
            .Where(x => p.x >= x.b.min.x && p.x <= x.b.max.x && p.z >= x.b.min.z && p.z <= x.b.max.z && p.y >= x.b.min.y - 0.5f && p.y <= x.b.max.y + 2f)
            .OrderByDescending(x => x.b.size.x * x.b.size.z).Select(x => x.place).FirstOrDefault();

        static string MaterialOf(Renderer r) => r?.sharedMaterial != null ? $" ({r.sharedMaterial.name.Replace(" (Instance)", "")})" : "";

        static string OneLine(string s) => s.Replace("\r", "").Replace("\n", " | ");

        /// <summary>
        /// A control's texts and the images inside it: one text, or one named Text or Label, is shown
        /// as it is; others are named after their object ("Health: 30"); an image shows as {Name} or {Name: sprite}.
        /// </summary>
        static string Label(GameObject go)
        {
            var texts = go.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled && !string.IsNullOrWhiteSpace(t.text) && OwnedBy(t.gameObject, go)).ToList();
            var parts = texts.Select(t => texts.Count == 1 || t.gameObject.name == "Text" || t.gameObject.name == "Label" ? OneLine(t.text) : $"{t.gameObject.name}: {OneLine(t.text)}").ToList();
            foreach (var image in go.GetComponentsInChildren<Image>())
                if (image.gameObject != go && image.enabled && image.GetComponent<Selectable>() == null && OwnedBy(image.gameObject, go))
                    parts.Add(image.sprite != null ? $"{{{image.gameObject.name}: {image.sprite.name}}}" : $"{{{image.gameObject.name}}}");
            return string.Join(" | ", parts);
        }

        /// <summary>Whether the nearest control at or above the object is this one.</summary>
        static bool OwnedBy(GameObject child, GameObject control)
        {
            for (var t = child.transform; t != null; t = t.parent)
                if (t.GetComponent<Selectable>() != null) return t.gameObject == control;
            return false;
        }

        static string Describe(GameObject go, Selectable sel)
        {
            string off = sel.IsInteractable() ? "" : " (disabled)";
            string label = Label(go);
            switch (sel)
            {
                case Toggle t: return $"toggle {PathOf(go)} [{(t.isOn ? "x" : " ")}]{off} {label}";
                case Slider s: return $"slider {PathOf(go)} = {s.value.ToString(CultureInfo.InvariantCulture)}{off}";
                case TMP_Dropdown d:
                    return $"dropdown {PathOf(go)} = {d.value} \"{(d.value < d.options.Count ? d.options[d.value].text : "")}\"{off} of: " +
                           string.Join(", ", d.options.Select((o, i) => $"{i} {o.text}"));
                default: return $"button {PathOf(go)}{off} {label}";
            }
        }

        /// <summary>Presses a UI control (the nearest pointer-click handler up the hierarchy), or clicks a world object with the mouse.</summary>
        static void Click(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<IPointerClickHandler>() != null)
                {
                    var sel = t.GetComponent<Selectable>();
                    if (sel != null && !sel.IsInteractable()) Console.WriteLine($"{PathOf(t.gameObject)} is disabled");
                    ExecuteEvents.Execute(t.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                    return;
                }
            }
            AimAt(go);
            Input.PressMouseButton(0);
            EngineLoop.Step();
        }

        /// <summary>Moves the mouse to the object's screen point.</summary>
        static void AimAt(GameObject go)
        {
            var cam = Camera.main ?? throw new InvalidOperationException("no main camera to aim with");
            Input.SetMousePosition(cam.WorldToScreenPoint(go.transform.position));
        }

        /// <summary>Presses on A, holds the button while the mouse moves to B over a few frames, then releases.</summary>
        static void Drag(GameObject from, GameObject to)
        {
            var cam = Camera.main ?? throw new InvalidOperationException("no main camera to aim with");
            Vector3 a = cam.WorldToScreenPoint(from.transform.position), b = cam.WorldToScreenPoint(to.transform.position);
            Input.SetMousePosition(a);
            Input.HoldMouseButton();
            EngineLoop.Step();
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.SetMousePosition(Vector3.Lerp(a, b, i / (float)steps));
                EngineLoop.Step();
            }
            Input.ReleaseMouseButton();
            EngineLoop.Step();
        }

        /// <summary>Points at a UI object (pointer enter, after leaving the last one) or moves the mouse over a world object.</summary>
        static void Hover(GameObject go)
        {
            if (s_HoveredUI != null && s_HoveredUI != go)
                ExecuteEvents.Execute(s_HoveredUI, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            s_HoveredUI = null;
            if (go.transform is RectTransform)
            {
                s_HoveredUI = go;
                ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
                return;
            }
            AimAt(go);
            EngineLoop.Step();
        }

        /// <summary>Performs the enabled input action of that name.</summary>
        static void Key(string name)
        {
            var action = InputManager._inputActions?.FindAction(name);
            if (action == null || !action.enabled)
            {
                Console.WriteLine($"no enabled input action '{name}'");
                return;
            }
            action.Trigger();
        }

        /// <summary>Sets a slider's value, a toggle's state or a dropdown's choice (index or option text).</summary>
        static void Set(GameObject go, string value)
        {
            var sel = go.GetComponent<Selectable>();
            if (sel == null || !sel.IsInteractable()) throw new ArgumentException($"'{PathOf(go)}' is no interactable control");
            switch (sel)
            {
                case Slider s: s.value = float.Parse(value, CultureInfo.InvariantCulture); break;
                case Toggle t: t.isOn = value == "on" || value == "true" || value == "1" || value == "x"; break;
                case TMP_Dropdown d:
                    int i = int.TryParse(value, out var n) ? n : d.options.FindIndex(o => o.text == value);
                    if (i < 0 || i >= d.options.Count) throw new ArgumentException($"no option '{value}'");
                    d.value = i;
                    break;
                default: throw new ArgumentException($"'{PathOf(go)}' takes no value");
            }
        }

        /// <summary>Runs a component's [ContextMenu] item of that name, as the inspector does.</summary>
        static void Menu(GameObject go, string item)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
                        {
                            m.Invoke(c, null);
                            return;
                        }
            throw new ArgumentException($"'{PathOf(go)}' has no menu item '{item}'");
        }
    }
}
