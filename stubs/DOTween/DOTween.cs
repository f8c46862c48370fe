// Replacement for DOTween (DG.Tweening), which no registry serves: the tween calls the game makes,
// as real tweens run by the engine stand-in's loop (duration, eases, loops with Yoyo, unscaled
// time, OnComplete, Pause/Play/Restart/IsPlaying, ChangeStartValue, DOKill). Tweens whose target
// is destroyed are dropped, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InOutQuint, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal bool playing = true, started, complete, killed, unscaled;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal abstract void Begin();
        internal abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal Action<object> changeStart;
        internal override void Begin() => begin?.Invoke();
        internal override void Apply(float t) => apply(t);
        public Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            if (!started) { started = true; begin?.Invoke(); }
            changeStart?.Invoke(newStartValue);
            if (newDuration >= 0) duration = newDuration;
            elapsed = 0; loopsDone = 0; complete = false;
            return this;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTween()
        {
            Host.OnFrame += Update;
            Host.OnReset += () => tweens.Clear();
        }

        internal static Tweener Make<T>(object target, float duration, Func<T> get, Action<T> set, Func<T> end, Func<T, T, float, T> lerp, Func<object, T> convert = null)
        {
            T from = default, to = default;
            var tw = new Tweener { target = target, duration = duration };
            tw.begin = () => { from = get(); to = end(); };
            tw.apply = t => set(lerp(from, to, t));
            tw.changeStart = v => from = convert != null ? convert(v) : (T)v;
            tweens.Add(tw);
            return tw;
        }

        static bool Dead(object target) => target is UnityEngine.Object o && !o;

        static void Update()
        {
            foreach (var tw in tweens.ToList())
            {
                if (tw.killed) continue;
                if (Dead(tw.target)) { tw.killed = true; continue; }
                if (!tw.playing || tw.complete) continue;
                if (!tw.started) { tw.started = true; Host.Guard(tw.Begin); }
                tw.elapsed += tw.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                while (tw.elapsed >= tw.duration && (tw.loops < 0 || tw.loopsDone + 1 < tw.loops) && tw.duration > 0)
                {
                    tw.elapsed -= tw.duration;
                    tw.loopsDone++;
                }
                if (tw.elapsed >= tw.duration && tw.loops >= 0 && tw.loopsDone + 1 >= tw.loops)
                {
                    Host.Guard(() => tw.Apply(Position(tw, 1f)));
                    tw.complete = true;
                    tw.playing = false;
                    var cb = tw.onComplete;
                    if (cb != null) Host.Guard(() => cb());
                    if (tw.complete) tw.killed = true;
                }
                else Host.Guard(() => tw.Apply(Position(tw, tw.duration <= 0 ? 1f : tw.elapsed / tw.duration)));
            }
            tweens.RemoveAll(t => t.killed);
        }

        static float Position(Tween tw, float f)
        {
            // LoopType.Incremental is played like Restart here, while DOTween starts each
            // Incremental loop from where the last one ended and adds the change again.
            if (tw.loopType == LoopType.Yoyo && tw.loopsDone % 2 == 1) f = 1 - f;
            return Eval(tw.ease, f);
        }

        internal static float Eval(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 5) / 2;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.InOutBack:
                    {
                        float s2 = s * 1.525f;
                        return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2)) / 2
                                        : (float)(Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                    }
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (var t in tweens.Where(t => ReferenceEquals(t.target, target) && !t.killed)) { t.killed = true; n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { if (!t.killed) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.killed) { Debug.LogWarning("DOTween: this tween has been killed and is now invalid"); return t; }
            t.playing = !t.complete;
            return t;
        }
        /// <summary>
        /// includeDelay is ignored, since tweens here have no delay; DOTween's Restart replays the
        /// delay when it is true.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t.killed) { Debug.LogWarning("DOTween: this tween has been killed and is now invalid"); return; }
            if (!t.started) { t.started = true; Host.Guard(t.Begin); }
            t.elapsed = 0; t.loopsDone = 0; t.complete = false; t.playing = true;
            Host.Guard(() => t.Apply(DOTween.Eval(t.ease, 0)));
        }
        public static bool IsPlaying(this Tween t) => t.playing && !t.complete && !t.killed;
        /// <summary>
        /// The complete argument is ignored: the tween is only marked killed and dropped on the
        /// next frame, while DOTween's Kill(true) first jumps to the end value and fires
        /// OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { t.killed = true; }
    }

    public static class ShortcutExtensions
    {
        static float F(float a, float b, float t) => a + (b - a) * t;

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Make(g, duration, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, () => endValue, F, v => Convert.ToSingle(v));
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Make(g, duration, () => g.color, c => g.color = c, () => endValue, Color.LerpUnclamped);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            DOTween.Make(i, duration, () => i.fillAmount, f => i.fillAmount = f, () => endValue, F, v => Convert.ToSingle(v));

        /// <summary>Writes the end text a character at a time; the part not yet written is scrambled
        /// (digits for Numerals) or shows the start text. The tween ends on the exact text.</summary>
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled is ignored, so tags in endValue are revealed one character at a
            // time, unlike DOTween, which writes rich-text tags whole.
            var rng = new System.Random();
            return DOTween.Make(text, duration, () => text.text, s => text.text = s, () => endValue, (from, to, t) =>
            {
                if (t >= 1f) return to;
                int n = (int)(to.Length * t);
                string rest;
                if (scrambleMode == ScrambleMode.None) rest = from.Length > n ? from.Substring(n) : "";
                else
                {
                    string pool = scrambleMode == ScrambleMode.Numerals ? "0123456789" : scrambleChars ?? "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                    rest = new string(Enumerable.Range(0, to.Length - n).Select(_ => pool[rng.Next(pool.Length)]).ToArray());
                }
                return to.Substring(0, n) + rest;
            }, v => v?.ToString() ?? "");
        }

        /// <summary>
        /// snapping is ignored here and in DOLocalMoveY, while DOTween rounds the value to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform tr, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(tr, duration, () => tr.localPosition.x, x => { var p = tr.localPosition; p.x = x; tr.localPosition = p; }, () => endValue, F, v => Convert.ToSingle(v));
        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(tr, duration, () => tr.localPosition.y, y => { var p = tr.localPosition; p.y = y; tr.localPosition = p; }, () => endValue, F, v => Convert.ToSingle(v));
        public static Tweener DOScale(this Transform tr, Vector3 endValue, float duration) =>
            DOTween.Make(tr, duration, () => tr.localScale, s => tr.localScale = s, () => endValue, Vector3.LerpUnclamped);
        /// <summary>
        /// mode is ignored: the Euler angles are interpolated one component at a time, so going
        /// from 350 to 10 turns 340 degrees backwards, while DOTween's RotateMode.Fast takes the
        /// shortest path.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform tr, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(tr, duration, () => tr.localEulerAngles, e => tr.localEulerAngles = e, () => endValue, Vector3.LerpUnclamped);

        /// <summary>Random offsets that fade out (when fadeOut) and end back where the shake began.</summary>
        static Tweener Shake(Transform tr, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, bool fadeOut)
        {
            var rng = new System.Random();
            Vector3 origin = default;
            var tw = DOTween.Make(tr, duration, () => { origin = get(); return origin; }, set, () => origin, (from, to, t) =>
            {
                if (t >= 1f) return from;
                float k = fadeOut ? 1 - t : 1;
                return from + new Vector3(strength.x * (float)(rng.NextDouble() * 2 - 1), strength.y * (float)(rng.NextDouble() * 2 - 1), 0) * k;
            });
            return tw.SetEase(Ease.Linear);
        }
        /// <summary>
        /// vibrato, randomness and snapping are ignored: a new random offset is drawn on each
        /// frame, while DOTween uses vibrato and randomness to shape the shake.
        /// </summary>
        public static Tweener DOShakePosition(this Transform tr, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(tr, duration, () => tr.localPosition, p => tr.localPosition = p, Vector3.one * strength, vibrato, fadeOut);
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Shake(tr, duration, () => tr.localScale, s => tr.localScale = s, Vector3.one * strength, vibrato, fadeOut);

        /// <summary>Moves toward start + punch and springs back, ending where it began.</summary>
        static Tweener Punch(Transform tr, Vector3 punch, float duration, int vibrato, float elasticity, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 origin = default;
            int swings = Math.Max(1, vibrato);
            return DOTween.Make(tr, duration, () => { origin = get(); return origin; }, set, () => origin, (from, to, t) =>
            {
                if (t >= 1f) return from;
                float wave = (float)Math.Sin(t * Math.PI * swings) * (1 - t);
                return from + punch * wave;
            }).SetEase(Ease.Linear);
        }
        /// <summary>
        /// elasticity and snapping are ignored: vibrato sets the number of half swings, and the
        /// amplitude falls linearly to zero. DOTween uses elasticity to set how far each swing goes
        /// past the start.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
            Punch(tr, punch, duration, vibrato, elasticity, () => tr.localPosition, p => tr.localPosition = p);
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(tr, punch, duration, vibrato, elasticity, () => tr.localScale, s => tr.localScale = s);

        /// <summary>
        /// complete is ignored, as in Tween.Kill; like DOTween's DOKill, this returns the number of
        /// tweens killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
