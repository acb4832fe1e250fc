// Stand-in for DOTween: DG.Tweening (tweens, callbacks, shortcuts).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Tweens here cannot be killed, paused, delayed, given an ease or looped. Of DOTween's
    /// settings only OnComplete exists.
    /// </summary>
    public abstract class Tween
    {
        internal readonly UnityEngine.Object target;
        internal readonly float duration;
        internal float elapsed;
        internal bool started;
        internal TweenCallback onComplete;

        internal Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTweenComponent.Add(this);
        }

        internal abstract void Startup();
        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration) : base(target, duration) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation.eulerAngles,
                x => target.localRotation = Quaternion.Euler(x), endValue, duration, LerpAngles);
        }

        // Each axis turns the short way round, as DOTween's RotateMode.Fast.
        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
        }

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }

    public static class ShortcutExtensions46
    {
        /// <summary>
        /// DOTween's optional snapping parameter is absent from these shortcuts, so values are
        /// never rounded.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition,
                x => target.anchoredPosition = x, endValue, duration, Lerp);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition,
                x => target.anchoredPosition = new Vector2(x.x, target.anchoredPosition.y), new Vector2(endValue, 0), duration, Lerp);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                x => { target.preferredWidth = x.x; target.preferredHeight = x.y; }, endValue, duration, Lerp);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.verticalNormalizedPosition,
                x => target.verticalNormalizedPosition = x, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T2> getter;
        private readonly Action<T2> setter;
        private readonly T2 endValue;
        private readonly Func<T2, T2, float, T2> lerp;
        private T2 startValue;

        internal TweenerCore(UnityEngine.Object target, Func<T2> getter, Action<T2> setter, T2 endValue, float duration, Func<T2, T2, float, T2> lerp)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        // The start value is read when the tween starts, on its first frame.
        internal override void Startup() { startValue = getter(); }
        internal override void Apply(float t) { setter(lerp(startValue, endValue, t)); }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// The option structs carry no fields here, while DOTween's hold settings such as snapping and
    /// axis constraints.
    /// </summary>
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct FloatOptions { }
}
