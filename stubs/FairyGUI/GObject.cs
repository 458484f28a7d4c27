// Stand-in for FairyGUI's display objects: plain objects holding the state the game sets (texts, urls, values, flags), no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        public string name = "";
        public object data;
        public GComponent parent { get; internal set; }
        public bool grayed;
        public float x, y, width, height;
        bool _visible = true;
        internal Controller showCtrl;   // a view's "show=ctrl:pages": visible only on those pages
        internal int[] showPages;
        EventListener _onClick, _onTouchBegin, _onTouchEnd;

        public bool visible
        {
            // This stub folds the display controller's page into visible; in FairyGUI, visible
            // returns only the set flag, and page-based hiding shows in internalVisible instead.
            get => _visible && (showCtrl == null || Array.IndexOf(showPages, showCtrl.selectedIndex) >= 0);
            set => _visible = value;
        }
        public virtual string text { get => null; set { } }
        public EventListener onClick => _onClick ??= new EventListener(this);
        public EventListener onTouchBegin => _onTouchBegin ??= new EventListener(this);
        public EventListener onTouchEnd => _onTouchEnd ??= new EventListener(this);

        /// <summary>
        /// topLeftValue is ignored here; in FairyGUI it decides whether a pivot-anchored object's
        /// position is taken as its top-left corner.
        /// </summary>
        public void SetXY(float xv, float yv, bool topLeftValue = false) { x = xv; y = yv; }
        public void RemoveFromParent() => parent?.RemoveChild(this);
        public void RemoveEventListeners() { _onClick?.Clear(); _onTouchBegin?.Clear(); _onTouchEnd?.Clear(); }

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GList asList => this as GList;
        public GTextField asTextField => this as GTextField;
        public GProgressBar asProgress => this as GProgressBar;
        public GLoader asLoader => this as GLoader;
        public GTextInput asTextInput => this as GTextInput;

        // The player's hands: a click (a list row first sets its list's selection and linked controller),
        // a touch down and a touch up. Each event bubbles up the parents as in FairyGUI.
        public void Click()
        {
            (parent as GList)?.SelectItem(this);
            Bubble(o => o._onClick);
        }
        public void TouchBegin() => Bubble(o => o._onTouchBegin);
        public void TouchEnd() => Bubble(o => o._onTouchEnd);

        void Bubble(Func<GObject, EventListener> which)
        {
            var context = new EventContext();
            for (GObject o = this; o != null; o = o.parent)
                which(o)?.Invoke(context);
        }
    }

    public class GComponent : GObject
    {
        public readonly List<GObject> _children = new List<GObject>();
        public readonly List<Controller> Controllers = new List<Controller>();
        public int numChildren => _children.Count;

        public GObject GetChild(string name) => _children.Find(c => c.name == name);
        public GObject GetChildAt(int index) => _children[index];
        public Controller GetController(string name) => Controllers.Find(c => c.name == name);

        public GObject AddChild(GObject child)
        {
            child.parent?.RemoveChild(child);
            _children.Add(child);
            child.parent = this;
            return child;
        }
        public GObject RemoveChild(GObject child)
        {
            if (_children.Remove(child)) child.parent = null;
            return child;
        }
    }

    public class Controller
    {
        public string name;
        public string[] pageNames;   // blank names when the view gave only a count
        public int selectedIndex;
        public int pageCount => pageNames.Length;
    }

    public class GTextField : GObject
    {
        string _text = "";
        internal TypingEffect typing;
        internal int typed;
        public Color color = Color.black;
        public override string text { get => _text; set => _text = value ?? ""; }
    }

    public class GTextInput : GTextField { }

    public class GLoader : GObject
    {
        public string url = "";
    }

    public class GButton : GComponent
    {
        string _title = "";
        // As in FairyGUI, a button's title shows in its child named "title" when it has one.
        public string title
        {
            get => GetChild("title") is GObject t ? t.text : _title;
            set { _title = value; if (GetChild("title") is GObject t) t.text = value; }
        }
        public override string text { get => title; set => title = value; }
    }

    public class GProgressBar : GComponent
    {
        double _value;
        GTweener tween;
        public double max = 100;
        public double value { get => _value; set { tween?.Kill(); tween = null; _value = value; } }

        public GTweener TweenValue(double target, float duration)
        {
            tween?.Kill();
            double from = _value;
            return tween = new GTweener(duration, t => _value = from + (target - from) * t);
        }
    }
}
