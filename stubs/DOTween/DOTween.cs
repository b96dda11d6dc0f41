// Stand-in for DOTween (DG.Tweening): tweens advanced with game time by Host.Frames.Tick, for the console player.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InOutBack, InElastic }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action startup;
        internal Action<float> apply;
        internal bool started, killed;
        TweenCallback onComplete;

        public Tween SetEase(Ease ease) { this.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        // Advances by dt; at the end applies the end value, drops the tween and calls OnComplete.
        internal void Step(float dt)
        {
            if ((object)target != null && target == null)
            {
                Kill();
                return;
            }
            if (!started)
            {
                started = true;
                startup();
            }
            elapsed += dt;
            if (elapsed >= duration)
                Complete();
            else
                apply(Evaluate(ease, elapsed / duration));
        }

        internal void Complete()
        {
            if (killed)
                return;
            if (!started)
            {
                started = true;
                startup();
            }
            apply(1f);
            Kill();
            if (onComplete != null)
                onComplete();
        }

        internal void Kill()
        {
            killed = true;
            DOTween.active.Remove(this);
        }

        static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return k;
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    k *= 2f;
                    if (k < 1f)
                        return 0.5f * (k * k * ((s + 1f) * k - s));
                    k -= 2f;
                    return 0.5f * (k * k * ((s + 1f) * k + s) + 2f);
                case Ease.InElastic:
                    if (k <= 0f)
                        return 0f;
                    const float p = 0.3f;
                    k -= 1f;
                    return -(float)(Math.Pow(2, 10 * k) * Math.Sin((k - p / 4f) * 2 * Math.PI / p));
                default:
                    return -k * (k - 2f);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            Host.Frames.Tick += Update;
            Host.Frames.Reset += () => active.Clear();
        }

        static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed)
                    continue;
                try
                {
                    t.Step(dt);
                }
                catch (Exception e)
                {
                    t.Kill();
                    Debug.LogException(e);
                }
            }
        }

        internal static Tweener Add<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            Tweener t = new Tweener();
            t.target = target;
            t.duration = duration;
            t.startup = () => from = getter();
            t.apply = k => setter(lerp(from, endValue, k));
            active.Add(t);
            return t;
        }

        // Completes (with OnComplete) or kills the tweens of a target; returns how many.
        internal static int ForTarget(object target, bool complete, bool kill)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target))
                    continue;
                n++;
                if (complete)
                    t.Complete();
                if (kill)
                    t.Kill();
            }
            return n;
        }

        internal static float Lerp(float a, float b, float k) { return a + (b - a) * k; }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration, Lerp);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }

        static Color C(Color a, Color b, float k)
        {
            return new Color(DOTween.Lerp(a.r, b.r, k), DOTween.Lerp(a.g, b.g, k), DOTween.Lerp(a.b, b.b, k), DOTween.Lerp(a.a, b.a, k));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(target, () => target.color, c => target.color = c, endValue, duration, C);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Add(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(target, () => target.value, v => target.value = snapping ? (float)Math.Round(v) : v, endValue, duration, DOTween.Lerp);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.ForTarget(target, true, false);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.ForTarget(target, complete, true);
        }
    }
}
