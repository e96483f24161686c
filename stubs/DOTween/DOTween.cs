// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences that run over the engine's frames
// by Time.deltaTime, with the eases the scripts name, callbacks, auto-kill, rewind and the shortcuts used.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InQuint, InExpo, OutElastic }

    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onUpdate, onStart, onRewind;
        internal float duration, delay, position, delayElapsed;
        internal bool playing, backwards, autoKill = true, killed, started, complete;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal UnityEngine.Object target;
        internal Sequence parent;

        internal virtual void OnFirstStart() { }
        internal abstract void Render();

        internal float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutElastic:
                    if (t == 0 || t == 1) return t;
                    const float period = 0.3f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + 1);
                default: return t;
            }
        }

        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Engine.Print("exception: " + e.GetType().Name + ": " + e.Message + " (in a tween callback)"); }
        }

        internal void Tick(float dt)
        {
            if (killed || !playing) return;
            if (!ReferenceEquals(target, null) && !target)
            {
                this.Kill();
                return;
            }
            if (!backwards && delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                OnFirstStart();
                Call(onStart);
            }
            position += backwards ? -dt : dt;
            if (!backwards && position >= duration)
            {
                position = duration;
                Render();
                complete = true;
                playing = false;
                Call(onUpdate);
                Call(onComplete);
                if (autoKill) this.Kill();
            }
            else if (backwards && position <= 0)
            {
                position = 0;
                Render();
                playing = false;
                Call(onUpdate);
                Call(onRewind);
            }
            else
            {
                Render();
                Call(onUpdate);
            }
        }

        internal void Rewind()
        {
            position = 0;
            complete = false;
        }
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
        public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false);
    }

    sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool startCaptured;

        public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void OnFirstStart()
        {
            if (!startCaptured) start = getter();
            startCaptured = true;
        }

        internal override void Render()
        {
            float t = duration > 0 ? Mathf.Clamp01(position / duration) : 1;
            setter(lerp(start, end, Eased(t)));
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            start = (T)newStartValue;
            startCaptured = true;
            if (newDuration > 0) duration = newDuration;
            Rewind();
            return this;
        }

        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false)
        {
            end = (T)newEndValue;
            if (snapStartValue) { start = getter(); startCaptured = true; }
            Rewind();
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        /// <summary>
        /// This stub never applies the sequence's own ease. Items are rendered from the raw
        /// position, so SetEase on a Sequence changes nothing here, whereas DOTween eases the whole
        /// timeline of a sequence.
        /// </summary>
        internal override void Render()
        {
            foreach (var (at, item) in items)
            {
                if (position < at || item.killed) continue;
                if (!item.started)
                {
                    item.started = true;
                    item.OnFirstStart();
                    Call(item.onStart);
                }
                item.position = Mathf.Clamp(position - at - item.delay, 0, item.duration);
                item.Render();
                Call(item.onUpdate);
                if (item.position >= item.duration && !item.complete)
                {
                    item.complete = true;
                    Call(item.onComplete);
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static AutoPlay defaultAutoPlay = AutoPlay.All;

        static Tweener Add(Tweener t)
        {
            t.playing = defaultAutoPlay == AutoPlay.All || defaultAutoPlay == AutoPlay.AutoPlayTweeners;
            active.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new TweenerCore<Color>(getter, setter, endValue, duration, Color.LerpUnclamped));

        public static Sequence Sequence()
        {
            var s = new Sequence { playing = defaultAutoPlay == AutoPlay.All || defaultAutoPlay == AutoPlay.AutoPlaySequences };
            active.Add(s);
            return s;
        }

        /// <summary>Advances every playing tween by this frame's Time.deltaTime.</summary>
        internal static void Tick()
        {
            foreach (var t in active.ToList())
            {
                if (t.parent != null) continue;
                try
                {
                    t.Tick(Time.deltaTime);
                }
                catch (Exception)
                {
                    // Safe mode: a tween whose target or field is gone is killed quietly.
                    t.Kill();
                }
            }
        }

        internal static void ResetState()
        {
            active.Clear();
            defaultAutoPlay = AutoPlay.All;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t == null) return t; t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { if (t == null) return t; t.curve = curve; if (curve == null) t.ease = Ease.Linear; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t == null) return t; t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (t == null) return t; t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t == null) return t; t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t == null) return t; t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t == null) return t; t.onStart = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t == null) return t; t.onRewind = action; return t; }

        internal static T SetTarget<T>(this T t, UnityEngine.Object target) where T : Tween { if (t == null) return t; t.target = target; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null) return s;
            t.parent = s;
            t.playing = false;
            DOTween.active.Remove(t);
            s.items.Add((s.duration, t));
            s.duration += t.delay + t.duration;
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null) return s;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || t.killed) return t;
            t.backwards = false;
            if (!t.complete) t.playing = true;
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || t.killed) return;
            t.backwards = true;
            t.complete = false;
            t.playing = true;
        }

        /// <summary>
        /// The complete argument is ignored here, and the tween just stops where it stands. In
        /// DOTween, Kill(true) first sends the tween to its end values and fires its OnComplete,
        /// and only then kills it.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            t.killed = true;
            t.playing = false;
            DOTween.active.Remove(t);
            if (t is Sequence s)
            {
                foreach (var (_, item) in s.items) item.killed = true;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration).SetTarget(target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration).SetTarget(target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration).SetTarget(target);

        /// <summary>
        /// The end angles are lerped one component at a time, starting from the current angles
        /// brought into -180..180. A turn can therefore take the long way round: from 170 to -170
        /// it sweeps 340 degrees. DOTween's default rotate mode takes the shortest route, 20
        /// degrees.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => Signed(target.eulerAngles), x => target.rotation = Quaternion.Euler(x), endValue, duration).SetTarget(target);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => Signed(target.localRotation.eulerAngles), x => target.localRotation = Quaternion.Euler(x), endValue, duration).SetTarget(target);

        static Vector3 Signed(Vector3 e) => new Vector3(e.x > 180 ? e.x - 360 : e.x, e.y > 180 ? e.y - 360 : e.y, e.z > 180 ? e.z - 360 : e.z);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.anchorMin, x => target.anchorMin = x, endValue, duration).SetTarget(target);

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.anchorMax, x => target.anchorMax = x, endValue, duration).SetTarget(target);
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of float tweens; the scripts import the namespace and use none of them.</summary>
    public struct FloatOptions { }
}
