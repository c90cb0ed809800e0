// Stand-in for the DOTween tweening library (DG.Tweening): tweens advanced by the engine each frame over
// their duration on scaled time, with delay, loops, relative values, OnUpdate, OnComplete and
// WaitForCompletion; a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal int loops = 1;
        internal int loopsDone;
        internal bool relative;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        internal abstract void Begin();

        internal abstract void Apply(float progress);

        public YieldInstruction WaitForCompletion()
        {
            return new TweenWait(this);
        }

        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                killed = true;
                return;
            }
            elapsed += dt;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            var time = elapsed - delay - loopsDone * duration;
            while (time >= duration && (loops < 0 || loopsDone + 1 < loops))
            {
                loopsDone++;
                time -= duration;
            }
            if (time >= duration)
            {
                Finish();
                return;
            }
            var p = duration <= 0f ? 1f : time / duration;
            Apply(1f - (1f - p) * (1f - p));
            onUpdate?.Invoke();
        }

        void Finish()
        {
            Apply(1f);
            complete = true;
            onUpdate?.Invoke();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;

        internal override void Begin()
        {
            begin();
        }

        internal override void Apply(float progress)
        {
            apply(progress);
        }
    }

    sealed class TweenWait : YieldInstruction
    {
        readonly Tween tween;

        internal TweenWait(Tween tween)
        {
            this.tween = tween;
        }

        internal override bool KeepWaiting
        {
            get { return !tween.killed && !tween.complete; }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.killed && !t.complete)
                {
                    t.Advance(dt);
                }
            }
            tweens.RemoveAll(t => t.killed || t.complete);
        }

        /// <summary>
        /// A tween between the getter's value at start (after any delay) and the end value, which
        /// SetRelative makes an offset from the start.
        /// </summary>
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tweener = new Tweener { target = target, duration = duration };
            T from = default(T);
            T to = endValue;
            tweener.begin = () =>
            {
                from = getter();
                to = tweener.relative ? add(from, endValue) : endValue;
            };
            tweener.apply = p => setter(p >= 1f ? to : lerp(from, to, p));
            tweens.Add(tweener);
            return tweener;
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, p) => (long)Math.Round(a + (b - a) * (double)p), (a, b) => a + b);
        }

        internal static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
        }

        internal static Tweener To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Vector3.Lerp, (a, b) => a + b);
        }

        internal static Tweener To(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Quaternion.Slerp, (a, b) => a * b);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>-1 loops forever; each loop restarts from the start value.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and in DOMoveX, DOMoveY, DOLocalMove and DOValue, unlike
        /// DOTween, which rounds the values to whole numbers when it is set.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored in this stub: every rotation takes the shortest path through
            // Quaternion.Slerp, unlike DOTween, where FastBeyond360 can turn past 360 degrees and
            // the axis-add modes add to the current rotation.
            return target.DORotateQuaternion(Quaternion.Euler(endValue), duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.To(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.value, v => target.value = v, endValue, duration);
        }
    }
}
