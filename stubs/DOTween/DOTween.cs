// Stand-in for DOTween (DG.Tweening): linear tweens advanced with game time by Host.Frames.Tick, for the console player.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Every tween is linear here; these are the names the scripts pass.
    public enum Ease { Linear, InOutBack, InElastic }

    public class Tweener
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal bool killed;
        TweenCallback onComplete;

        /// <summary>
        /// Ignores the ease and returns the same tweener, so every tween in this stub is linear;
        /// DOTween applies the chosen ease and defaults to OutQuad.
        /// </summary>
        public Tweener SetEase(Ease ease) { return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        // Advances by dt; a tween whose target was destroyed is dropped.
        internal void Step(float dt)
        {
            if ((object)target != null && target == null)
            {
                Kill();
                return;
            }
            elapsed += dt;
            if (elapsed >= duration)
                Complete();
            else
                apply(elapsed / duration);
        }

        // Applies the end value, drops the tween and calls OnComplete.
        internal void Complete()
        {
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
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> active = new List<Tweener>();

        static DOTween()
        {
            Host.Frames.Tick += Update;
            Host.Frames.Reset += () => active.Clear();
        }

        static void Update(float dt)
        {
            foreach (Tweener t in active.ToArray())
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

        // The start value is read when the tween first runs, as DOTween does.
        internal static Tweener Add<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            bool started = false;
            T from = default(T);
            Tweener t = new Tweener();
            t.target = target;
            t.duration = duration;
            t.apply = k =>
            {
                if (!started)
                {
                    started = true;
                    from = getter();
                }
                setter(lerp(from, endValue, k));
            };
            active.Add(t);
            return t;
        }

        // Completes (with OnComplete) or kills the tweens of a target.
        internal static void ForTarget(object target, bool complete)
        {
            foreach (Tweener t in active.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target))
                    continue;
                if (complete)
                    t.Complete();
                else
                    t.Kill();
            }
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration, Mathf.Lerp);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }

        static Color C(Color a, Color b, float k)
        {
            return new Color(Mathf.Lerp(a.r, b.r, k), Mathf.Lerp(a.g, b.g, k), Mathf.Lerp(a.b, b.b, k), Mathf.Lerp(a.a, b.a, k));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, Mathf.Lerp);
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
            }, endValue, duration, Mathf.Lerp);
        }

        /// <summary>
        /// This stub ignores snapping and never rounds the value; DOTween rounds tweened values to
        /// whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping)
        {
            return DOTween.Add(target, () => target.value, v => target.value = v, endValue, duration, Mathf.Lerp);
        }

        public static void DOComplete(this Component target, bool withCallbacks = false)
        {
            DOTween.ForTarget(target, true);
        }

        public static void DOKill(this Component target, bool complete)
        {
            DOTween.ForTarget(target, complete);
        }
    }
}
