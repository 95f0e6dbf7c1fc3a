// Stand-in for DOTween (DG.Tweening): DOMove, DOScale, DOJump, DOLocalRotate and DOFade tweens that
// run on the engine clock from the target's value to the end value over their duration, loop,
// call OnComplete after the last loop and die with their target.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, Linear, OutBack, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
    }

    public class Tweener : Tween
    {
        readonly Component target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        readonly float duration;
        internal bool relative;
        internal float jumpPower;
        Vector3 start, end;
        float elapsed;
        bool running;
        internal bool killed;

        internal Tweener(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            TweenManager.tweens.Add(this);
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        // -1 loops for ever.
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        internal void Update(float dt)
        {
            if (target == null) { killed = true; return; }
            if (!running)
            {
                running = true;
                start = getter();
                end = relative ? start + endValue : endValue;
            }
            elapsed += dt;
            int loop = duration <= 0f ? int.MaxValue : (int)(elapsed / duration);
            if (loops >= 0 && loop >= loops)
            {
                killed = true;
                setter(loopType == LoopType.Yoyo && loops % 2 == 0 ? start : end);
                onComplete?.Invoke();
                return;
            }
            float t = (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            float e = Eased(t);
            Vector3 v = start + (end - start) * e;
            if (jumpPower != 0f) v.y += jumpPower * MathF.Sin(MathF.PI * t);
            setter(v);
        }

        float Eased(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBack:
                    return 1f + (s + 1f) * MathF.Pow(t - 1f, 3) + s * MathF.Pow(t - 1f, 2);
                case Ease.InOutBack:
                    const float s2 = s * 1.525f;
                    return t < 0.5f
                        ? MathF.Pow(2f * t, 2) * ((s2 + 1f) * 2f * t - s2) / 2f
                        : (MathF.Pow(2f * t - 2f, 2) * ((s2 + 1f) * (t * 2f - 2f) + s2) + 2f) / 2f;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Update(float dt)
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (t.killed) continue;
                try { t.Update(dt); }
                catch (Exception e) { t.killed = true; Engine.Report(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// In this stub snapping is ignored, while DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// In this stub numJumps and snapping are ignored: each loop adds one sine arc of height
        /// jumpPower to y. DOTween instead makes numJumps jumps over the duration.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration) { jumpPower = jumpPower };

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration) { relative = mode == RotateMode.LocalAxisAdd };

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new Tweener(target, () => new Vector3(target.color.a, 0f, 0f), v => target.color = new Color(target.color.r, target.color.g, target.color.b, v.x), new Vector3(endValue, 0f, 0f), duration);
    }
}
