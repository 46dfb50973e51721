using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UIButton = UnityEngine.UI.Button;

/// <summary>
/// One run of the game: starts at TitleScene and carries out the player's commands (the same code serves the
/// console and the tests). Do returns what the command prints: the screen, or one "! ..." line per thing it
/// could not do and per exception the game threw meanwhile.
/// </summary>
public class GameSession
{
    private const float FrameTime = 1f / 30f;
    private int errorsSeen;

    /// <summary>What starting printed besides the screen (exceptions in the first frames).</summary>
    public string StartMessages { get; private set; }

    /// <summary>A new run: save folder, seed, TitleScene built and its first half second run.</summary>
    public static GameSession Start(string saveDir, int seed)
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.GetFullPath(saveDir);
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        UnityEngine.Random.InitState(seed);
        // A new run is a new process: the game's static state starts over.
        StoryManager.IsFirstPlay = false;
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
        {
            typeof(Purchaser).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        // The saved store is read again from its file, as a new process would.
        typeof(PreviewLabs.PlayerPrefs).GetField("loadedFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        EngineHost.BuildScene = SceneBuilder.Build;
        GameSession s = new GameSession();
        List<string> output = new List<string>();
        s.Guard(output, () =>
        {
            EngineHost.LoadSceneNow("TitleScene");
            EngineHost.Run(0.5f);
        });
        s.StartMessages = string.Join("\n", output);
        return s;
    }

    /// <summary>The app quits: both stores are written to their files, as Unity's PlayerPrefs (and its replacement) do on quit.</summary>
    public void Quit()
    {
        PreviewLabs.PlayerPrefs.Save();
        UnityEngine.PlayerPrefs.Save();
    }

    /// <summary>Carries out one command line (see README) and returns what it prints.</summary>
    public string Do(string commandLine)
    {
        List<string> output = new List<string>();
        string line = (commandLine ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return "";
        }
        string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = parts.Length > 1 ? parts[1] : "";
        Guard(output, () =>
        {
            float seconds = 0.1f;
            string refusal = null;
            // Input reaches a new scene only after its first frame (as in Unity, Start runs before the first input).
            while (SceneBuilder.Fresh && parts[0] != "wait")
            {
                SceneBuilder.Fresh = false;
                EngineHost.Frame(FrameTime);
            }
            switch (parts[0])
            {
                case "screen": output.Add(Screen()); return;
                case "scene": output.Add(EngineHost.ActiveSceneName); return;
                case "wait": refusal = TryFloat(rest, out seconds) ? null : "! bad number: " + rest; break;
                case "tap": refusal = Tap(rest); break;
                case "drag": refusal = Drag(rest); break;
                case "type": refusal = Type(rest); break;
                default: refusal = "! unknown command: " + parts[0]; break;
            }
            // After an input the frames run for 0.1 s so the game reacts.
            output.Add(refusal ?? "");
            if (refusal == null)
            {
                EngineHost.Run(seconds);
            }
        });
        return string.Join("\n", output.Where(s => s.Length > 0));
    }

    /// <summary>
    /// Every active Text (non-empty) and every active Image whose sprite tells something, in hierarchy order,
    /// one per line as "path: text" or "path: [sprite]"; a label not in the scenes' plain white adds its colour, and
    /// an active button that shows nothing under it is listed as "path: (button)" with its empty label's colour.
    /// </summary>
    public string Screen()
    {
        List<string> lines = new List<string>();
        List<(int at, GameObject button)> buttons = new List<(int, GameObject)>();
        foreach (GameObject go in EngineHost.AllObjects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            if (go.GetComponent<UIButton>() != null)
            {
                buttons.Add((lines.Count, go));
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null && !image.sprite.name.EndsWith("000"))
            {
                lines.Add(PathOf(go) + ": [" + image.sprite.name + "]");
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(PathOf(go) + ": " + text.text.Replace("\r", "").Replace("\n", "\\n") + Colour(text));
            }
        }
        // A button's own lines follow its place (depth first); inserted from the last, so the earlier places stay right.
        for (int i = buttons.Count - 1; i >= 0; i--)
        {
            string path = PathOf(buttons[i].button);
            if (!lines.Skip(buttons[i].at).Any(l => l.StartsWith(path + ": ") || l.StartsWith(path + "/")))
            {
                lines.Insert(buttons[i].at, path + ": (button)" + Colour(buttons[i].button.GetComponentInChildren<Text>()));
            }
        }
        return string.Join("\n", lines);
    }

    /// <summary>" (color #RRGGBBAA)" for a label that is not white, else "".</summary>
    private static string Colour(Text text)
    {
        if (text == null || text.color == Color.white)
        {
            return "";
        }
        Color c = text.color;
        return string.Format(" (color #{0:X2}{1:X2}{2:X2}{3:X2})", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255),
            (int)Math.Round(c.b * 255), (int)Math.Round(c.a * 255));
    }

    // ---- commands ----

    /// <summary>Presses the object (or the nearest parent that takes clicks, as a tap on a label reaches its button).</summary>
    private string Tap(string name)
    {
        GameObject go;
        string refusal = Target(name, out go);
        if (refusal != null)
        {
            return refusal;
        }
        if (!Hittable(go.transform))
        {
            return "! not hittable: " + name;
        }
        GameObject handler = Up(go, o => Handlers<IPointerClickHandler>(o).Any());
        if (handler == null)
        {
            return "! nothing to press: " + name;
        }
        UIButton button = handler.GetComponent<UIButton>();
        if (button != null && !button.IsInteractable())
        {
            return "! not interactable: " + name;
        }
        // A UI Button runs its onClick; otherwise the EventTrigger's PointerClick entries and the other click handlers run.
        foreach (IPointerClickHandler h in button != null ? new IPointerClickHandler[] { button } : Handlers<IPointerClickHandler>(handler).ToArray())
        {
            h.OnPointerClick(Pointer(go));
        }
        return null;
    }

    /// <summary>drag NAME DX DY: begin, ten drag steps a frame apart, end; positions in canvas units from the object's.</summary>
    private string Drag(string args)
    {
        string[] a = args.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float dx = 0f, dy = 0f;
        if (a.Length != 3 || !TryFloat(a[1], out dx) || !TryFloat(a[2], out dy))
        {
            return "! usage: drag NAME DX DY";
        }
        GameObject go;
        string refusal = Target(a[0], out go);
        GameObject handler = refusal == null ? Up(go, o => Handlers<IBeginDragHandler>(o).Any() || Handlers<IDragHandler>(o).Any()) : null;
        if (handler == null)
        {
            return refusal ?? "! nothing to drag: " + a[0];
        }
        Vector2 move = new Vector2(dx, dy) / 10f;
        PointerEventData data = Pointer(go);
        Handlers<IBeginDragHandler>(handler).ToList().ForEach(h => h.OnBeginDrag(data));
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Frame(FrameTime);
            data.delta = move;
            data.position += move;
            Handlers<IDragHandler>(handler).ToList().ForEach(h => h.OnDrag(data));
        }
        data.delta = Vector2.zero;
        Handlers<IEndDragHandler>(handler).ToList().ForEach(h => h.OnEndDrag(data));
        return null;
    }

    /// <summary>type NAME TEXT: sets the InputField's text (onValueChanged), then ends the edit (onEndEdit).</summary>
    private string Type(string args)
    {
        string[] a = args.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        GameObject go;
        string refusal = Target(a.Length > 0 ? a[0] : "", out go);
        if (refusal != null)
        {
            return refusal;
        }
        InputField input = go.GetComponent<InputField>();
        if (input == null || !input.IsInteractable())
        {
            return "! no input field: " + a[0];
        }
        input.text = a.Length > 1 ? a[1] : "";
        input.onEndEdit.Invoke(input.text);
        return null;
    }

    // ---- helpers ----

    /// <summary>The first active object named NAME (or at the path A/B), refused if covered by a blocker.</summary>
    private static string Target(string name, out GameObject found)
    {
        found = EngineHost.AllObjects().Where(o => Matches(o, name)).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
        if (found == null || !found.activeInHierarchy)
        {
            return (found == null ? "! not found: " : "! inactive: ") + name;
        }
        GameObject blocker = Blocking.BlockerOf(found);
        if (blocker != null)
        {
            return "! blocked by " + PathOf(blocker) + ": " + name;
        }
        return null;
    }

    private static bool Matches(GameObject go, string path)
    {
        string[] parts = path.Split('/');
        Transform t = go.transform;
        for (int i = parts.Length - 1; i >= 0; i--)
        {
            if (t == null || t.name != parts[i])
            {
                return false;
            }
            t = t.parent;
        }
        return true;
    }

    /// <summary>Whether a pointer can hit the object: it or an active child has an enabled Graphic that takes hits.</summary>
    private static bool Hittable(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return false;
        }
        Graphic g = t.GetComponent<Graphic>();
        return (g != null && g.enabled && g.raycastTarget) || Tree.Children(t).Any(Hittable);
    }

    private static GameObject Up(GameObject go, Func<GameObject, bool> test)
    {
        Transform t = go.transform;
        while (t != null && !test(t.gameObject))
        {
            t = t.parent;
        }
        return t != null ? t.gameObject : null;
    }

    /// <summary>The object's enabled components that take the event.</summary>
    private static IEnumerable<T> Handlers<T>(GameObject go)
    {
        return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).enabled)).Cast<T>();
    }

    private static PointerEventData Pointer(GameObject go)
    {
        Vector2 at = go.transform.position;
        return new PointerEventData(null) { position = at };
    }

    public static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    /// <summary>A command argument as the parameter's type: int, float, bool, string or an enum member's name.</summary>
    public static object Parse(string text, System.Type type)
    {
        return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static bool TryFloat(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>Runs a step; an exception (the game's or a bad argument) and any the engine logged meanwhile become "! exception:" lines.</summary>
    private void Guard(List<string> output, Action step)
    {
        try
        {
            step();
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            output.Add("! exception: " + inner.GetType().Name + ": " + inner.Message.Replace("\n", " "));
            Console.Error.WriteLine(inner);
        }
        for (; errorsSeen < EngineHost.Errors.Count; errorsSeen++)
        {
            Exception e = EngineHost.Errors[errorsSeen];
            output.Add("! exception: " + e.GetType().Name + ": " + e.Message.Replace("\n", " "));
        }
    }
}

/// <summary>
/// Which objects stop taps (keep simple): an active blocker with an enabled Image that takes hits stops a tap
/// on an object it does not contain when it is a full-screen panel drawn after the object (later in depth-first
/// hierarchy order), or an area blocker whose area holds the object. Full-screen: the panels the scenes mark
/// (ToutchCancelPanel, windows, lock screens, FadeWindow while not transparent), the SceneFadeManager's
/// FadeOverlay, UIDialog, the how-to copies and the ad stand-in's playing video (AdVideo). Area: ButtonScreen (the
/// bottom buttons before it), CardScreen (the cards), OptionButtonScreen (the option button), the treasure's
/// ItemGetButton and TresureCancelButton (the bottom-left and bottom-right buttons they stand over) and the tutorial
/// locks (each its control area).
/// </summary>
public static class Blocking
{
    public static readonly HashSet<GameObject> Full = new HashSet<GameObject>();
    public static readonly Dictionary<GameObject, Func<GameObject, bool>> Area = new Dictionary<GameObject, Func<GameObject, bool>>();
    public static readonly HashSet<string> FullNames = new HashSet<string> { "FadeOverlay", "UIDialog", "HowTo(Clone)", "AdVideo" };

    public static void Clear()
    {
        Full.Clear();
        Area.Clear();
    }

    /// <summary>The blocker that stops a tap on the object, or null.</summary>
    public static GameObject BlockerOf(GameObject target)
    {
        List<GameObject> order = EngineHost.AllObjects();
        int at = order.IndexOf(target);
        for (int i = 0; i < order.Count; i++)
        {
            GameObject b = order[i];
            Func<GameObject, bool> covers;
            Area.TryGetValue(b, out covers);
            bool full = Full.Contains(b) || FullNames.Contains(b.name);
            if ((!full && covers == null) || !b.activeInHierarchy || Tree.IsUnder(target.transform, b.transform))
            {
                continue;
            }
            Image image = b.GetComponent<Image>();
            if (image == null || !image.enabled || !image.raycastTarget || (b.name == "FadeWindow" && image.color.a <= 0f))
            {
                continue;
            }
            if ((full && i > at) || (covers != null && covers(target)))
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>An area: the objects (and what lies inside them).</summary>
    public static Func<GameObject, bool> Over(params GameObject[] area)
    {
        return target => area.Any(a => Tree.IsUnder(target.transform, a.transform));
    }

    /// <summary>An area: the siblings before the blocker.</summary>
    public static Func<GameObject, bool> Before(GameObject blocker)
    {
        return target =>
        {
            Transform parent = blocker.transform.parent;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t.parent == parent)
                {
                    return Tree.Children(parent).ToList().IndexOf(t) < Tree.Children(parent).ToList().IndexOf(blocker.transform);
                }
            }
            return false;
        };
    }
}

/// <summary>Hierarchy walks over the engine's Transform.</summary>
public static class Tree
{
    public static IEnumerable<Transform> Children(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(t.GetChild);
    }

    /// <summary>Whether t is the ancestor itself or lies below it.</summary>
    public static bool IsUnder(Transform t, Transform ancestor)
    {
        while (t != null && t != ancestor)
        {
            t = t.parent;
        }
        return t != null;
    }
}
