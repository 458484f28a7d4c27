// Stand-in for FairyGUI's UIPackage: builds views from plain text files under Resources/UI/<package>/<view>.txt.
// View file format, one entry a line, blank lines and lines starting with '#' skipped:
//   kind button|progress|component          what the view is when built on its own (window pane, list row); default component
//   size W H                                its size in pixels;  controller NAME N  or  controller NAME page0,page1,...
//   KIND NAME [view=V] [item=V] [controller=C] [show=C:0,2] [hidden] [grayed] [text=rest of line, \n for a new line]
//   KIND is text, input, button, list, loader, progress or component; view=V gives a button/component/progress its children
//   from view V; item=V is a list's row view; controller=C is set by a list's selection; show= visible only on those pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        static readonly Dictionary<string, string[]> files = new Dictionary<string, string[]>();

        // Sounds and pictures are blank here.
        public static object GetItemAssetByURL(string url) => null;

        public static GObject CreateObject(string pkgName, string resName)
        {
            var lines = Read(pkgName, resName);
            if (lines == null) return null;
            string kind = "component";
            foreach (var l in lines) if (l.StartsWith("kind ")) kind = l.Substring(5).Trim();
            var obj = Make(kind, resName);
            Fill(obj, pkgName, lines);
            obj.name = resName;
            return obj;
        }

        // "ui://Package1/name" or a bare view name of Package1
        internal static GObject CreateObjectFromURL(string url)
        {
            var parts = (url ?? "").Replace("ui://", "").Split('/');
            return parts.Length > 1 ? CreateObject(parts[0], parts[1]) : CreateObject("Package1", parts[0]);
        }

        static string[] Read(string pkg, string name)
        {
            string key = pkg + "/" + name;
            if (!files.TryGetValue(key, out var lines))
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "UI", pkg, name + ".txt");
                lines = File.Exists(path) ? Array.ConvertAll(File.ReadAllLines(path), l => l.Trim()) : null;
                lines = lines == null ? null : Array.FindAll(lines, l => l.Length > 0 && !l.StartsWith("#"));
                files[key] = lines;
            }
            if (lines == null) Debug.LogError("FairyGUI: resource not found - " + name + " in " + pkg);
            return lines;
        }

        static GObject Make(string kind, string name) => kind switch
        {
            "text" => new GTextField(),
            "input" => new GTextInput(),
            "button" => new GButton(),
            "list" => new GList(),
            "loader" => new GLoader(),
            "progress" => new GProgressBar(),
            "component" => new GComponent(),
            _ => throw new InvalidDataException("FairyGUI view: unknown kind '" + kind + "' of " + name),
        };

        static void Fill(GObject obj, string pkg, string[] lines)
        {
            var com = obj as GComponent;
            foreach (var l in lines)
            {
                var w = l.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w[0] == "size") { obj.width = float.Parse(w[1]); obj.height = float.Parse(w[2]); }
                else if (w[0] == "controller")
                    com.Controllers.Add(new Controller { name = w[1], pageNames = int.TryParse(w[2], out int n) ? Enumerable.Repeat("", n).ToArray() : w[2].Split(',') });
            }
            foreach (var l in lines)
            {
                var w = l.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w[0] == "kind" || w[0] == "size" || w[0] == "controller") continue;
                var child = Make(w[0], l);
                child.name = w[1];
                for (int i = 2; i < w.Length; i++)
                {
                    var kv = w[i].Split('=', 2);
                    string v = kv.Length > 1 ? kv[1] : null;
                    switch (kv[0])
                    {
                        case "view": Fill(child, pkg, Read(pkg, v) ?? new string[0]); break;
                        case "item": ((GList)child).defaultItem = "ui://" + pkg + "/" + v; break;
                        case "controller": ((GList)child).selectionController = Ctrl(com, v); break;
                        case "show":
                            var cp = v.Split(':');
                            child.showCtrl = Ctrl(com, cp[0]);
                            child.showPages = Array.ConvertAll(cp[1].Split(','), int.Parse);
                            break;
                        case "hidden": child.visible = false; break;
                        case "grayed": child.grayed = true; break;
                        case "text": child.text = l.Substring(l.IndexOf(" text=") + 6).Replace("\\n", "\n"); i = w.Length; break;
                        default: throw new InvalidDataException("FairyGUI view: unknown '" + w[i] + "' in: " + l);
                    }
                }
                com.AddChild(child);
            }
        }

        static Controller Ctrl(GComponent com, string name) =>
            com.GetController(name) ?? throw new InvalidDataException("FairyGUI view: no controller " + name + " in " + com.name);
    }
}
