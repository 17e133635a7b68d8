// Stand-in for DOTween (DG.Tweening): real tweens driven by the engine stand-in's frame loop.
// A tween waits out its delay, then takes its start value from the target, moves it to the end value along
// its ease over its duration (scaled game time, or unscaled time after SetUpdate(true)), repeats its loops
// and calls OnUpdate each step and OnComplete after the last loop. Tweens that are not given an ease use
// OutQuad, as DOTween does. A tween whose target object was destroyed stops without calling back.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        OutBounce,
        Flash
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        // To the given angles the short way round (never more than 180 degrees on an axis).
        Fast,
        // To the given angles as written, even beyond 360 degrees.
        FastBeyond360,
        // The given angles are added to the start rotation around the object's own axes.
        LocalAxisAdd
    }

    public delegate void TweenCallback();

    // Two colours, the start and end colour of a LineRenderer.
    public struct Color2
    {
        public Color ca;
        public Color cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }

    public class Tween
    {
        // What the tween animates (a component or transform for the shortcuts; null for DOTween.To).
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        // Takes the start value from the target (once the delay is over).
        internal Action capture;
        // Sets the target at the given fraction of the way from the start value to the end value
        // (outside 0..1 for eases that overshoot, and beyond 1 on incremental loops).
        internal Action<float> apply;

        internal bool active = true;
        internal bool started;
        internal double delayElapsed;
        internal double elapsed;
        internal int completedLoops;

        // Stops the tween; with complete it first goes to its end and calls OnComplete.
        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                DOTween.CompleteAndRemove(this);
            }
            else
            {
                DOTween.Remove(this);
            }
        }

        // True while the tween runs (its delay included), false once it completed or was killed.
        public bool IsPlaying()
        {
            return active;
        }
    }

    public class Tweener : Tween
    {
    }

    // The chained settings; each returns the tween it was given.
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // isIndependentUpdate: true runs the tween on unscaled time, so it goes on while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // loops: how many times the tween plays; -1 forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.SetLoops(loops);
            t.loopType = loopType;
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

    public static class DOTween
    {
        // Running tweens in creation order.
        static List<Tween> tweens = new List<Tween>();
        static bool hooked;

        // A tween of a float from getter's value (taken when it starts) to endValue.
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Add(null, duration,
                () => start = getter(),
                p => setter(LerpUnclamped(start, endValue, p)));
        }

        // Kills the tweens of targetOrId; a GameObject also stands for its components and transform,
        // which are what the shortcuts tween. Returns how many were killed.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && Matches(t, targetOrId))
                {
                    t.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        // True if targetOrId (or, for a GameObject, one of its components) has a running tween.
        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween t in tweens)
            {
                if (t.active && Matches(t, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all)
            {
                t.Kill(complete);
            }
            return all.Length;
        }

        internal static Tweener Add(object target, float duration, Action capture, Action<float> apply)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Tick;
            }
            Tweener t = new Tweener();
            t.target = target;
            t.duration = duration;
            t.capture = capture;
            t.apply = apply;
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        // Goes to the end of the last loop (the end of the current one for endless tweens), then OnComplete.
        internal static void CompleteAndRemove(Tween t)
        {
            if (TargetDestroyed(t))
            {
                Remove(t);
                return;
            }
            if (!t.started)
            {
                t.started = true;
                t.capture();
            }
            int lastLoop = t.loops == -1 ? t.completedLoops : t.loops - 1;
            Remove(t);
            t.apply(Progress(t, lastLoop, 1f));
            Call(t.onUpdate);
            Call(t.onComplete);
        }

        static bool Matches(Tween t, object targetOrId)
        {
            if (targetOrId == null || t.target == null)
            {
                return false;
            }
            if (ReferenceEquals(t.target, targetOrId))
            {
                return true;
            }
            GameObject go = targetOrId as GameObject;
            Component c = t.target as Component;
            return go != null && c != null && ReferenceEquals(c.gameObject, go);
        }

        static bool TargetDestroyed(Tween t)
        {
            UnityEngine.Object o = t.target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        // One frame: every tween that was running when the frame began takes this frame's time step.
        // Tweens made during the step (in callbacks) begin with the next frame.
        static void Tick()
        {
            if (tweens.Count == 0)
            {
                return;
            }
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (TargetDestroyed(t))
                {
                    Remove(t);
                    continue;
                }
                Step(t, t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        // Time is kept in doubles and ends are met within this margin, so that a second of 60 frames
        // of 1/60 s each finishes a one-second tween on its sixtieth frame.
        const double Epsilon = 1e-5;

        static void Step(Tween t, float dt)
        {
            double left = dt;
            if (!t.started)
            {
                t.delayElapsed += left;
                if (t.delayElapsed < t.delay - Epsilon)
                {
                    return;
                }
                left = Math.Max(0.0, t.delayElapsed - t.delay);
                t.started = true;
                t.capture();
            }

            t.elapsed += left;
            if (t.duration <= 0f)
            {
                // Nothing to wait for: every loop ends at once (an endless one just sits at its end).
                if (t.loops == -1)
                {
                    t.apply(Progress(t, t.completedLoops, 1f));
                    Call(t.onUpdate);
                    return;
                }
                Finish(t);
                return;
            }

            while (t.elapsed >= t.duration - Epsilon)
            {
                if (t.loops != -1 && t.completedLoops + 1 >= t.loops)
                {
                    Finish(t);
                    return;
                }
                // A loop ended and another begins.
                t.apply(Progress(t, t.completedLoops, 1f));
                t.completedLoops++;
                t.elapsed = Math.Max(0.0, t.elapsed - t.duration);
                if (!t.active)
                {
                    return;
                }
            }

            t.apply(Progress(t, t.completedLoops, (float)(t.elapsed / t.duration)));
            if (t.active)
            {
                Call(t.onUpdate);
            }
        }

        static void Finish(Tween t)
        {
            int lastLoop = t.loops - 1;
            t.completedLoops = t.loops;
            Remove(t);
            t.apply(Progress(t, lastLoop, 1f));
            Call(t.onUpdate);
            Call(t.onComplete);
        }

        // The fraction of the way from start to end at `position` (0..1) of loop number `loop`.
        static float Progress(Tween t, int loop, float position)
        {
            switch (t.loopType)
            {
                case LoopType.Yoyo:
                    // Odd loops play the tween backwards.
                    return loop % 2 == 0 ? Evaluate(t.ease, position) : Evaluate(t.ease, 1f - position);
                case LoopType.Incremental:
                    return loop + Evaluate(t.ease, position);
                default:
                    return Evaluate(t.ease, position);
            }
        }

        static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // Like DOTween's safe mode: an error in a callback is reported and the other tweens go on.
                Engine.Print("Exception in a tween callback: " + e);
            }
        }

        const float BackOvershoot = 1.70158f;
        const float FlashCount = 1.70158f;

        // The ease curves: time fraction 0..1 to value fraction (0 at the start, 1 at the end).
        internal static float Evaluate(Ease ease, float x)
        {
            if (x <= 0f)
            {
                x = 0f;
            }
            else if (x >= 1f)
            {
                x = 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return x;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
                case Ease.OutQuad:
                    return 1f - (1f - x) * (1f - x);
                case Ease.InCubic:
                    return x * x * x;
                case Ease.OutCubic:
                {
                    float u = 1f - x;
                    return 1f - u * u * u;
                }
                case Ease.InOutCubic:
                {
                    if (x < 0.5f)
                    {
                        return 4f * x * x * x;
                    }
                    float u = -2f * x + 2f;
                    return 1f - u * u * u / 2f;
                }
                case Ease.InBack:
                    return x * x * ((BackOvershoot + 1f) * x - BackOvershoot);
                case Ease.OutBack:
                {
                    float u = x - 1f;
                    return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    if (x < 0.5f)
                    {
                        float u = 2f * x;
                        return 0.5f * u * u * ((s + 1f) * u - s);
                    }
                    float v = 2f * x - 2f;
                    return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                }
                case Ease.OutBounce:
                    return OutBounce(x);
                case Ease.InOutElastic:
                {
                    if (x == 0f || x == 1f)
                    {
                        return x;
                    }
                    // Amplitude 1, period 0.45 of the whole; half the swing on each side of the middle.
                    const double period = 0.45;
                    double s = period / 4;
                    double u = 2.0 * x - 1.0;
                    double wave = Math.Sin((u - s) * 2.0 * Math.PI / period);
                    if (u < 0)
                    {
                        return (float)(-0.5 * Math.Pow(2, 10 * u) * wave);
                    }
                    return (float)(0.5 * Math.Pow(2, -10 * u) * wave + 1.0);
                }
                case Ease.Flash:
                {
                    // FlashCount flashes: the value runs up to the end and back down to the start, in turns.
                    if (x == 0f)
                    {
                        return 0f;
                    }
                    double phase = x * FlashCount;
                    int step = (int)Math.Ceiling(phase);
                    double within = phase - (step - 1);
                    return (float)(step % 2 == 1 ? within : 1.0 - within);
                }
                default:
                    return x;
            }
        }

        static float OutBounce(float x)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (x < 1f / d)
            {
                return n * x * x;
            }
            if (x < 2f / d)
            {
                x -= 1.5f / d;
                return n * x * x + 0.75f;
            }
            if (x < 2.5f / d)
            {
                x -= 2.25f / d;
                return n * x * x + 0.9375f;
            }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }

        internal static float LerpUnclamped(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        internal static Color LerpUnclamped(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }
    }

    // Shortcuts on engine components: the component (or transform) is the tween's target.
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.alpha,
                p => target.alpha = DOTween.LerpUnclamped(start, endValue, p));
        }

        // The line's start and end colours from startValue to endValue (the start is given, not read).
        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return DOTween.Add(target, duration,
                () => { },
                p =>
                {
                    target.startColor = DOTween.LerpUnclamped(startValue.ca, endValue.ca, p);
                    target.endColor = DOTween.LerpUnclamped(startValue.cb, endValue.cb, p);
                });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(target, duration,
                () => start = target.position,
                p => target.position = DOTween.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.localPosition.x,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(DOTween.LerpUnclamped(start, endValue, p), v.y, v.z);
                });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.localPosition.y,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(v.x, DOTween.LerpUnclamped(start, endValue, p), v.z);
                });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(target, duration,
                () => start = target.localScale,
                p => target.localScale = DOTween.LerpUnclamped(start, endValue, p));
        }

        // To a uniform scale of endValue on all three axes.
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.localScale.y,
                p =>
                {
                    Vector3 v = target.localScale;
                    target.localScale = new Vector3(v.x, DOTween.LerpUnclamped(start, endValue, p), v.z);
                });
        }

        // endValue: Euler angles to reach (Fast, FastBeyond360) or to add to the start (LocalAxisAdd).
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 startEuler = Vector3.zero;
            Vector3 endEuler = endValue;
            Quaternion startRotation = Quaternion.identity;
            return DOTween.Add(target, duration,
                () =>
                {
                    startEuler = target.localEulerAngles;
                    startRotation = target.localRotation;
                    if (mode == RotateMode.Fast)
                    {
                        endEuler = new Vector3(
                            startEuler.x + ShortestDelta(startEuler.x, endValue.x),
                            startEuler.y + ShortestDelta(startEuler.y, endValue.y),
                            startEuler.z + ShortestDelta(startEuler.z, endValue.z));
                    }
                },
                p =>
                {
                    switch (mode)
                    {
                        case RotateMode.LocalAxisAdd:
                            target.localRotation = startRotation * Quaternion.Euler(endValue * p);
                            break;
                        default:
                            target.localEulerAngles = DOTween.LerpUnclamped(startEuler, endEuler, p);
                            break;
                    }
                });
        }

        // The signed turn from angle a to angle b the short way round, in (-180, 180].
        static float ShortestDelta(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d <= -180f)
            {
                d += 360f;
            }
            return d;
        }
    }

    // Shortcuts on Unity UI components.
    public static class DOTweenModuleUI
    {
        // Images and TextMeshPro texts alike: both are Graphics whose color carries the alpha.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.color.a,
                p =>
                {
                    Color c = target.color;
                    c.a = DOTween.LerpUnclamped(start, endValue, p);
                    target.color = c;
                });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color start = Color.white;
            return DOTween.Add(target, duration,
                () => start = target.color,
                p => target.color = DOTween.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.anchoredPosition.x,
                p => target.anchoredPosition = new Vector2(DOTween.LerpUnclamped(start, endValue, p), target.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.anchoredPosition.y,
                p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, DOTween.LerpUnclamped(start, endValue, p)));
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(target, duration,
                () => start = target.verticalNormalizedPosition,
                p => target.verticalNormalizedPosition = DOTween.LerpUnclamped(start, endValue, p));
        }
    }
}

namespace DG.Tweening.Core
{
    // What DOTween.To reads and writes.
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // The game names this namespace but uses nothing from it; an assembly only carries a namespace
    // that holds a type, so this one holds an unused internal marker.
    internal static class NamespaceMarker
    {
    }
}
