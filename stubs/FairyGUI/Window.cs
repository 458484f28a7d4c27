// Stand-in for FairyGUI's Window, GRoot and Stage: windows shown on a 1280x720 root, kept across scene loads.
using System.Collections.Generic;

namespace FairyGUI
{
    public class Window : GComponent
    {
        GComponent _contentPane;
        bool inited;
        public bool modal;

        public GComponent contentPane
        {
            get => _contentPane;
            set
            {
                if (_contentPane != null) RemoveChild(_contentPane);
                _contentPane = value;
                if (value != null) { AddChild(value); width = value.width; height = value.height; }
            }
        }
        public bool isShowing => parent != null;

        // Show: OnInit the first time, then OnShown; showing a shown window only brings it to the front.
        public void Show()
        {
            if (isShowing) { BringToFront(); return; }
            GRoot.inst.AddChild(this);
            if (!inited) { inited = true; OnInit(); }
            OnShown();
        }
        public void Hide()
        {
            if (!isShowing) return;
            GRoot.inst.RemoveChild(this);
            OnHide();
        }
        public void Center() => SetXY((int)((GRoot.inst.width - width) / 2), (int)((GRoot.inst.height - height) / 2));
        public void BringToFront() { if (isShowing) GRoot.inst.AddChild(this); }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }
        protected virtual void OnHide() { }
    }

    public class GRoot : GComponent
    {
        public static GRoot inst { get; } = new GRoot { width = 1280, height = 720 };
    }

    public class Stage
    {
        // Set by the player while it delivers a click to the UI.
        public static bool isTouchOnUI;
    }

    public class NAudioClip { }

    public class UIConfig
    {
        public static NAudioClip buttonSound;
    }
}
