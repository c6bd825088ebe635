// Stand-in for the DOTween tweening library (not the library): real tweens, advanced by the host loop
// through DOTween.ManualTick. Only the members the game's code calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();
    public enum Ease { Unset, OutSine, OutQuad, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Late, Fixed }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, elapsed, overshoot = 1.70158f;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, independent, started, complete, active = true;
        internal TweenCallback onComplete;

        internal abstract void Begin();
        internal abstract void Apply(float eased);
        internal abstract void Finish(bool atEnd);

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete(); else active = false;
        }

        public YieldInstruction WaitForCompletion() { return new WaitCompletion(this); }

        class WaitCompletion : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitCompletion(Tween t) { this.t = t; }
            public override bool keepWaiting { get { return t.active && !t.complete; } }
        }

        void Complete()
        {
            if (!started) { started = true; Begin(); }
            Finish(loopType != LoopType.Yoyo || loops < 0 || loops % 2 == 1);
            complete = true;
            active = false;
            if (onComplete != null) onComplete();
        }

        internal void Update(float step)
        {
            if (target is UnityEngine.Object o && !o) { active = false; return; }
            if (delayElapsed < delay)
            {
                delayElapsed += step;
                if (delayElapsed < delay) return;
                step = delayElapsed - delay;
            }
            if (!started) { started = true; Begin(); }
            elapsed += step;
            if (duration <= 0 || (loops >= 0 && elapsed >= duration * loops)) { Complete(); return; }
            int loop = (int)(elapsed / duration);
            float p = elapsed / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Apply(Evaluate(p));
        }

        float Evaluate(float p)
        {
            float s = overshoot;
            switch (ease)
            {
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
                default: return p * (2 - p);
            }
        }
    }

    public abstract class Tweener : Tween { }

    sealed class Core<T> : Tweener
    {
        readonly DOGetter<T> get;
        readonly DOSetter<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add, absolute;
        readonly T given;
        T start, end;

        internal Core(DOGetter<T> get, DOSetter<T> set, T given, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> absolute = null)
        {
            this.get = get; this.set = set; this.given = given; this.lerp = lerp; this.add = add; this.absolute = absolute;
        }

        internal override void Begin()
        {
            start = get();
            end = relative ? add(start, given) : absolute != null ? absolute(start, given) : given;
        }
        internal override void Apply(float eased) { set(lerp(start, end, eased)); }
        internal override void Finish(bool atEnd) { set(atEnd ? end : start); }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static readonly Func<float, float, float, float> LerpF = (a, b, p) => a + (b - a) * p;
        internal static readonly Func<Vector2, Vector2, float, Vector2> LerpV2 = (a, b, p) => a + (b - a) * p;
        internal static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, p) => a + (b - a) * p;
        internal static readonly Func<Color, Color, float, Color> LerpC = (a, b, p) =>
            new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        internal static readonly Func<Color, Color, Color> AddC = (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);

        internal static Tweener Add<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> absolute = null)
        {
            Core<T> t = new Core<T>(get, set, end, lerp, add, absolute);
            t.target = target;
            t.duration = duration;
            tweens.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration, LerpF, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration, LerpV3, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration, LerpC, AddC);
        }

        public static void ManualTick(float deltaTime, float unscaledDeltaTime)
        {
            int n = tweens.Count;
            for (int i = 0; i < n && i < tweens.Count; i++)
            {
                Tween t = tweens[i];
                if (!t.active) continue;
                try { t.Update(t.independent ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { t.active = false; Debug.LogWarning("Tween killed by an error: " + e.Message); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        public static void KillAll()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        /// <summary>
        /// updateType is ignored in this stub, so every tween advances in ManualTick alone; DOTween
        /// uses it to pick the Update, LateUpdate or FixedUpdate loop.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.independent = isIndependentUpdate;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
        {
            return DOTween.Add(target, get, set, end, duration, DOTween.LerpF, (a, b) => a + b);
        }
        static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
        {
            return DOTween.Add(target, get, set, end, duration, DOTween.LerpV3, (a, b) => a + b);
        }
        static Tweener C(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
        {
            return DOTween.Add(target, get, set, end, duration, DOTween.LerpC, DOTween.AddC);
        }
        static Tweener Alpha(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
        {
            return F(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration);
        }
        static Tweener Euler(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
        {
            Func<float, float> wrap = d => ((d + 180) % 360 + 360) % 360 - 180;
            return DOTween.Add(target, get, set, end, duration, DOTween.LerpV3, (a, b) => a + b,
                (s, e) => s + new Vector3(wrap(e.x - s.x), wrap(e.y - s.y), wrap(e.z - s.z)));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return F(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return C(target, () => target.color, c => target.color = c, endValue, duration);
        }
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return C(target, () => target.color, c => target.color = c, endValue, duration);
        }
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration);
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localScale.y,
                y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Euler(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
        }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Euler(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration);
        }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Add(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, DOTween.LerpV2, (a, b) => a + b);
        }
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return DOTween.Add(target, () => target.text ?? "", s => target.text = s, endValue ?? "", duration, (a, b, p) =>
            {
                int k = (int)Math.Round(Math.Clamp(p, 0, 1) * Math.Max(a.Length, b.Length));
                return b.Substring(0, Math.Min(k, b.Length)) + (k < a.Length ? a.Substring(k) : "");
            }, (a, b) => a + b);
        }
        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return F(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return F(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
