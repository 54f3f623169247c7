// Stand-in for the DOTween package (DG.Tweening): a small tween engine of its own design with the
// calls the game makes. Not DOTween. Tweens play at once, read their start value when they really
// start, advance each frame by Time.deltaTime (so timeScale 0 freezes them) and are dropped silently
// when their target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public delegate void TweenCallback();

public enum Ease { Linear, InQuad, OutQuad }

public enum RotateMode { Fast, FastBeyond360 }

public abstract class Tween
{
    internal object target;
    internal float delay, waited;
    internal Ease ease = Ease.OutQuad;
    internal TweenCallback onComplete;
    internal bool killed;
    // Frame times add up with float error; this much short of the end counts as the end.
    internal const float Slack = 1e-4f;

    // Advances by dt; returns the time left over once finished, or a negative value while running.
    internal float Advance(float dt)
    {
        if (waited < delay)
        {
            float step = Math.Min(delay - waited, dt);
            waited += step;
            dt -= step;
            if (waited < delay - Slack)
                return -1f;
        }
        float left = Run(dt);
        if (left >= 0f && !killed)
            onComplete?.Invoke();
        return left;
    }

    internal abstract float Run(float dt);
    internal virtual bool Holds(object t) => target != null && ReferenceEquals(target, t);
    internal virtual bool TargetLost => target is UnityEngine.Object o && o == null;
}

public sealed class Tweener : Tween
{
    readonly float duration;
    // Reads the start value and returns the setter for the eased progress.
    readonly Func<Action<float>> begin;
    Action<float> apply;
    float elapsed;
    internal TweenCallback finish;

    internal Tweener(object target, float duration, Func<Action<float>> begin)
    {
        this.target = target;
        this.duration = duration;
        this.begin = begin;
    }

    internal override float Run(float dt)
    {
        apply ??= begin();
        elapsed += dt;
        if (elapsed < duration - Slack)
        {
            apply(Eased(elapsed / duration));
            return -1f;
        }
        apply(1f);
        finish?.Invoke();
        return Math.Max(0f, elapsed - duration);
    }

    float Eased(float t) => ease switch
    {
        Ease.Linear => t,
        Ease.InQuad => t * t,
        _ => t * (2f - t),
    };
}

// Plays its tweens one after another.
public sealed class Sequence : Tween
{
    readonly List<Tween> items = new();
    int index;

    // The appended tween is driven by the sequence from now on, not on its own.
    public Sequence Append(Tween t)
    {
        TweenEngine.Detach(t);
        items.Add(t);
        return this;
    }

    internal override float Run(float dt)
    {
        while (index < items.Count)
        {
            float left = items[index].Advance(dt);
            if (left < 0f || killed)
                return -1f;
            dt = left;
            index++;
        }
        return dt;
    }

    internal override bool Holds(object t) => base.Holds(t) || items.Exists(i => i.Holds(t));
    internal override bool TargetLost => items.Exists(i => i.TargetLost);
}

static class TweenEngine
{
    static readonly List<Tween> active = new();

    internal static T Add<T>(T t) where T : Tween
    {
        active.Add(t);
        return t;
    }

    internal static void Detach(Tween t) => active.Remove(t);

    internal static int Kill(object target)
    {
        int count = 0;
        foreach (Tween t in active)
            if (!t.killed && t.Holds(target))
            {
                t.killed = true;
                count++;
            }
        active.RemoveAll(t => t.killed);
        return count;
    }

    internal static void Update(float dt)
    {
        foreach (Tween t in active.ToArray())
        {
            if (t.killed)
                continue;
            try
            {
                if (t.TargetLost || t.Advance(dt) >= 0f)
                    t.killed = true;
            }
            catch (Exception e)
            {
                t.killed = true;
                PlayerLoop.Report(e, "tween");
            }
        }
        active.RemoveAll(t => t.killed);
    }

    internal static void Reset() => active.Clear();
}

public static class DOTween
{
    public static Sequence Sequence() => TweenEngine.Add(new Sequence());

    // Kills the tweens on the target, and the sequences holding one; no OnComplete.
    public static int Kill(object target) => TweenEngine.Kill(target);
}

public static class DOVirtual
{
    public static Tween DelayedCall(float delay, TweenCallback callback) =>
        TweenEngine.Add(new Tweener(null, delay, () => _ => { }) { finish = callback, ease = Ease.Linear });
}

public static class TweenSettings
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
}

public static class TweenShortcuts
{
    static Tweener Make(object target, float duration, Func<Action<float>> begin) => TweenEngine.Add(new Tweener(target, duration, begin));

    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
        Make(t, duration, () => { Vector3 from = t.localScale; return p => t.localScale = from + (endValue - from) * p; });

    // Fast takes the short way round on each axis; FastBeyond360 goes from the start angles to
    // the end angles as numbers, so it may turn more than a full circle.
    public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
        Make(t, duration, () =>
        {
            Vector3 from = t.rotation.eulerAngles;
            Vector3 delta = endValue - from;
            if (mode == RotateMode.Fast)
                delta = new Vector3(Wrap(delta.x), Wrap(delta.y), Wrap(delta.z));
            return p => t.rotation = Quaternion.Euler(from.x + delta.x * p, from.y + delta.y * p, from.z + delta.z * p);
        });

    static float Wrap(float angle) => angle - 360f * MathF.Round(angle / 360f);

    // Random offsets up to strength that die down over the duration and end on the start rotation.
    public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10)
    {
        Tweener tween = Make(t, duration, () =>
        {
            Quaternion from = t.localRotation;
            int n = Math.Max(1, vibrato);
            Vector3[] points = new Vector3[n + 1];
            float Shake(float s, float decay) => UnityEngine.Random.Range(-s, s) * decay;
            for (int i = 1; i < n; i++)
                points[i] = new Vector3(Shake(strength.x, 1f - (float)i / n), Shake(strength.y, 1f - (float)i / n), Shake(strength.z, 1f - (float)i / n));
            return p =>
            {
                float f = Mathf.Clamp01(p) * n;
                int i = Math.Min((int)f, n - 1);
                Vector3 o = points[i] + (points[i + 1] - points[i]) * (f - i);
                t.localRotation = from * Quaternion.Euler(o.x, o.y, o.z);
            };
        });
        tween.ease = Ease.Linear;
        return tween;
    }

    public static int DOKill(this Component target) => TweenEngine.Kill(target);

    public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
        Make(t, duration, () => { Vector2 from = t.anchoredPosition; return p => t.anchoredPosition = from + (endValue - from) * p; });

    public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
        Make(g, duration, () => { Color from = g.color; return p => g.color = new Color(g.color.r, g.color.g, g.color.b, from.a + (endValue - from.a) * p); });

    public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
        Make(g, duration, () =>
        {
            Color a = g.color, b = endValue;
            return p => g.color = new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        });
}
