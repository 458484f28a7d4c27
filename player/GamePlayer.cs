/*
 * Drives the game in-process from text commands. The constructor routes Unity's log to the output
 * and registers the scenes, and Start loads one scene and runs it briefly. Execute parses each
 * line, acts on the UI, a GameObject or the engine, then advances the engine by
 * framesAfterCommand. UI targets are found by a slash path through GRoot's children, and show
 * dumps every visible root before appending the battle board and the editor map. Bad arguments are
 * reported and ignored, and other exceptions are logged without ending the session.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Runs the game's scenes and takes the user's commands: show, click, press, release, type, tap,
/// wait and quit. Tests drive it in-process.
/// </summary>
public class GamePlayer
{
    readonly TextWriter output;
    /// <summary>
    /// The time passed to Engine.Run after Start and after each command that does not return early;
    /// quit, show, wait, unknown and malformed commands skip it.
    /// </summary>
    public float framesAfterCommand = 0.5f;

    public GamePlayer(TextWriter output)
    {
        this.output = output;
        Debug.logHandler = s => output.WriteLine(s);
        Scenes.Register();
    }

    public void Start(string scene)
    {
        Engine.LoadScene(scene);
        Engine.Run(framesAfterCommand);
    }

    /// <summary>Runs one command; false on quit.</summary>
    public bool Execute(string line)
    {
        // The line is split into at most three parts, so type keeps the spaces in its text: "type
        // chat/input hello world" gives parts[2] "hello world".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        try
        {
            switch (parts[0])
            {
                case "quit": return false;
                case "show": output.Write(Show()); return true;
                case "wait": Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture)); return true;
                case "tap": Engine.Tap(new Vector2(int.Parse(parts[1]), int.Parse(parts[2]))); break;
                case "click": OnUI(parts[1], o => o.Click()); break;
                case "type": OnUI(parts[1], o => o.text = parts.Length > 2 ? parts[2] : ""); break;
                case "press": Press(parts[1], true); break;
                case "release": Press(parts[1], false); break;
                default: output.WriteLine("未知命令: " + parts[0]); return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            // A missing argument (an index past the end of parts) or a number that fails to parse
            // ends up here.
            output.WriteLine("命令格式错误: " + line);
            return true;
        }
        catch (Exception e)
        {
            // As in Unity, an exception from a handler is logged and the game goes on.
            Debug.LogException(e);
        }
        Engine.Run(framesAfterCommand);
        return true;
    }

    /// <summary>The object at PATH: names from a shown window (or view) down, list rows by index.</summary>
    public static GObject Find(string path)
    {
        var names = path.Split('/');
        // LastOrDefault picks the last added visible root when names repeat, and a window is
        // matched by its content pane's name.
        GObject obj = GRoot.inst._children.LastOrDefault(c => c.visible && Name(c) == names[0]);
        if (obj is Window w) obj = w.contentPane;
        foreach (var name in names.Skip(1))
        {
            // Under a list, a numeric segment selects a row by index; an index out of range gives
            // null and ends the search.
            if (obj is GList list && int.TryParse(name, out int i)) obj = i >= 0 && i < list.numChildren ? list.GetChildAt(i) : null;
            else obj = (obj as GComponent)?.GetChild(name);
            if (obj == null) return null;
        }
        return obj;
    }

    static string Name(GObject o) => o is Window w && w.contentPane != null ? w.contentPane.name : o.name;

    void OnUI(string path, Action<GObject> act)
    {
        var obj = Find(path);
        if (obj == null || !obj.visible) { output.WriteLine("找不到: " + path); return; }
        // The touch is marked as on UI while the action runs and always cleared afterwards, even
        // if a handler throws.
        Stage.isTouchOnUI = true;
        try { act(obj); }
        finally { Stage.isTouchOnUI = false; }
    }

    void Press(string path, bool down)
    {
        // A scene GameObject with this path takes precedence over a UI object, and its pointer
        // handler gets a fresh PointerEventData.
        var go = GameObject.Find(path);
        if (go != null)
        {
            var data = new PointerEventData(EventSystem.current);
            if (down) go.GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
            else go.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
            return;
        }
        OnUI(path, o => { if (down) o.TouchBegin(); else o.TouchEnd(); });
    }

    /// <summary>Every shown window and view with its texts, buttons and list rows, then the board.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        foreach (var c in GRoot.inst._children.Where(c => c.visible))
        {
            sb.AppendLine("== " + Name(c) + " ==");
            Dump(c is Window w ? w.contentPane : c, sb, "  ");
        }
        GridScene.PrintBoard(sb);
        CreateScene.PrintMap(sb);
        return sb.ToString();
    }

    static void Dump(GObject obj, StringBuilder sb, string indent)
    {
        if (!(obj is GComponent com)) return;
        foreach (var c in com._children)
        {
            // A switch takes the first matching type, so GTextInput has to come before its base
            // GTextField.
            string kind = c switch { GButton => "button", GList => "list", GProgressBar => "progress", GTextInput => "input", GTextField => "text", GLoader => "loader", _ => "component" };
            string line = indent + kind + " " + c.name;
            // A hidden child gets only its kind and name, and its subtree is not dumped.
            if (!c.visible) { sb.AppendLine(line + " (hidden)"); continue; }
            if (c is GTextField t) line += ": " + t.text.Replace("\n", " ");
            if (c is GButton b && !string.IsNullOrEmpty(b.title)) line += " [" + b.title + "]";
            if (c is GProgressBar p) line += ": " + Math.Round(p.value, 1) + "/" + p.max;
            if (c is GLoader ld && !string.IsNullOrEmpty(ld.url)) line += ": " + ld.url;
            if (c is GList l) line += " (selected " + l.selectedIndex + ")";
            if (c is GComponent cc) foreach (var ctrl in cc.Controllers) line += " {" + ctrl.name + "=" + ctrl.selectedIndex + "}";
            if (c.grayed) line += " (grayed)";
            sb.AppendLine(line);
            // List rows are printed by index with their grayed flag and title, then dumped one
            // level deeper; other children recurse directly.
            if (c is GList list)
                for (int i = 0; i < list.numChildren; i++)
                {
                    var row = list.GetChildAt(i);
                    sb.AppendLine(indent + "  " + i + (row.grayed ? " (grayed)" : "") + (row is GButton rb && !string.IsNullOrEmpty(rb.title) ? " [" + rb.title + "]" : ""));
                    Dump(row, sb, indent + "    ");
                }
            else Dump(c, sb, indent + "  ");
        }
    }
}
