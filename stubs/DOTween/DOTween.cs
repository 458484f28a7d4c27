// Stand-in for DOTween (DG.Tweening): transform tweens (move, blendable move, punch, shake) with OnComplete, on the engine stand-in's frames and scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static Tween() { Engine.onFrame += Tick; }

        internal Transform target;
        internal float duration, elapsed;
        internal Action<float> apply;   // gets the elapsed share of the duration, 0..1
        internal TweenCallback onComplete;

        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.apply = apply;
            running.Add(this);
        }

        static void Tick()
        {
            foreach (var t in running.ToArray())
            {
                if (t.target == null) { running.Remove(t); continue; }   // safe mode: a destroyed target ends its tween
                try
                {
                    t.elapsed += Time.deltaTime;
                    float p = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                    t.apply(p);
                    if (p < 1) continue;
                    running.Remove(t);
                    t.onComplete?.Invoke();
                }
                catch (Exception e) { running.Remove(t); Debug.LogException(e); }
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Transform target, float duration, Action<float> apply) : base(target, duration, apply) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float OutQuad(float p) => p * (2 - p);   // DOTween's default ease

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = target.position;
            return new Tweener(target, duration, p => target.position = from + (endValue - from) * OutQuad(p));
        }

        // Blendable moves add their change each frame, so several can run on one transform.
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            float done = 0;
            return new Tweener(target, duration, p => { float e = OutQuad(p); target.position += byValue * (e - done); done = e; });
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            float done = 0;
            return new Tweener(target, duration, p => { float e = OutQuad(p); target.localPosition += byValue * (e - done); done = e; });
        }

        // Goes out by punch and springs back vibrato times, each swing smaller (elasticity 1: back past the start), ending where it began.
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            Vector3 from = target.localPosition;
            return new Tweener(target, duration, p =>
            {
                float peak = 0.5f / (vibrato + 1), wave = (float)Math.Sin(p * Math.PI * (vibrato + 1));
                if (wave < 0) wave *= Mathf.Clamp01(elasticity);
                target.localPosition = from + punch * (wave * (p < peak ? 1 : (1 - p) / (1 - peak)));
            });
        }

        // Jumps to random offsets of up to strength around the start, vibrato times a second, fading out, ending where it began.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = target.localPosition;
            var rnd = new System.Random();
            int step = -1;
            return new Tweener(target, duration, p =>
            {
                int s = (int)(p * duration * vibrato);
                if (p >= 1) target.localPosition = from;
                else if (s != step)
                {
                    step = s;
                    float r = strength * (fadeOut ? 1 - p : 1), a = (float)(rnd.NextDouble() * Math.PI * 2);
                    target.localPosition = from + new Vector3((float)Math.Cos(a) * r, (float)Math.Sin(a) * r, 0);
                }
            });
        }
    }
}
