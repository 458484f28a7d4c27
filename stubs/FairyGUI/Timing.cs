// Stand-in for FairyGUI's GTween, Timers, TypingEffect and LongPressGesture, all ticked by the engine stand-in's frames on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    static class Ticker
    {
        static readonly List<Func<float, bool>> jobs = new List<Func<float, bool>>();   // a job returns false when done
        static Ticker() { Engine.onFrame += Tick; }
        internal static void Add(Func<float, bool> job) => jobs.Add(job);
        static void Tick()
        {
            foreach (var job in jobs.ToArray())
            {
                bool more;
                try { more = job(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more) jobs.Remove(job);
            }
        }
    }

    public delegate void GTweenCallback();

    // Eases out (quadratic), FairyGUI's default, on scaled time.
    public class GTweener
    {
        float elapsed;
        bool killed;
        GTweenCallback complete;

        internal GTweener(float duration, Action<float> apply)
        {
            Ticker.Add(dt =>
            {
                if (killed) return false;
                elapsed += dt;
                float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
                apply(t * (2 - t));
                if (t < 1) return true;
                complete?.Invoke();
                return false;
            });
        }
        public GTweener OnComplete(GTweenCallback callback) { complete = callback; return this; }
        internal void Kill() => killed = true;
    }

    public class Timers
    {
        public static Timers inst { get; } = new Timers();

        // Runs like a Unity coroutine: to the first yield now, then on frames; a yielded number waits that many seconds.
        public void StartCoroutine(IEnumerator routine)
        {
            float wait = 0;
            bool Step()
            {
                if (!routine.MoveNext()) return false;
                wait = routine.Current is float f ? f : 0;
                return true;
            }
            if (Step()) Ticker.Add(dt => (wait -= dt) > 0 || Step());
        }
    }

    public class TypingEffect
    {
        readonly GTextField field;
        public TypingEffect(GTextField textField) { field = textField; }

        public void Start() { field.typing = this; field.typed = 0; }

        // Shows one more character; false once all are shown.
        public bool Print()
        {
            if (field.typing != this) return false;
            if (field.typed >= field.text.Length) { field.typing = null; return false; }
            field.typed++;
            return true;
        }

        public IEnumerator Print(float interval)
        {
            while (Print()) yield return interval;
        }
    }

    // While the host is pressed: onAction after trigger seconds, then every interval seconds until the release.
    public class LongPressGesture
    {
        public float trigger = 1.5f, interval = 1f;
        public EventListener onAction;
        int press;

        public LongPressGesture(GObject host)
        {
            onAction = new EventListener(this);
            host.onTouchBegin.Add(() =>
            {
                int me = ++press;
                float next = trigger;
                Ticker.Add(dt =>
                {
                    if (me != press) return false;
                    if ((next -= dt) <= 0) { next += interval; onAction.Call(); }
                    return true;
                });
            });
            host.onTouchEnd.Add(() => press++);
        }
    }
}
