// Small working replacement of the DOTween calls that the scripts make (own code, not DOTween's):
// tweens, sequences, their settings and the shortcuts on the engine stand-in's components.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool isPlaying = true;
        internal float duration;
        private bool started;
        private float elapsed;
        private int loopsDone;

        // A tween plays as soon as it is made.
        protected Tween()
        {
            DOTween.Updater().tweens.Add(this);
        }

        // Advances the tween; true once it has completed.
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            if (duration > 0 && elapsed >= duration && (loops < 0 || loopsDone + 1 < loops))
            {
                // The next loop restarts from the beginning.
                elapsed -= duration;
                loopsDone++;
            }
            Goto(elapsed);
            if (elapsed < duration)
            {
                return false;
            }
            onComplete?.Invoke();
            return true;
        }

        // Sets what the tween moves to its state at this time since it started.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
                Begin();
            }
            Apply(time);
        }

        protected virtual void Begin()
        {
        }

        protected abstract void Apply(float time);
    }

    public class Tweener : Tween
    {
        // Reads the start value and returns what sets the value for a progress from 0 to 1.
        private readonly Func<Action<float>> begin;
        private Action<float> apply;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        internal static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float startValue = getter();
                return progress => setter(Lerp(startValue, endValue, progress));
            });
        }

        internal static float Lerp(float startValue, float endValue, float progress)
        {
            return startValue + (endValue - startValue) * progress;
        }

        protected override void Begin()
        {
            apply = begin();
        }

        protected override void Apply(float time)
        {
            float progress = duration > 0 ? Math.Min(time / duration, 1) : 1;
            apply(ease == Ease.Linear ? progress : 1 - (1 - progress) * (1 - progress));
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> children = new List<(float start, Tween tween)>();
        private float lastStart;

        // Runs after all that the sequence holds so far.
        public Sequence Append(Tween tween)
        {
            lastStart = duration;
            return Join(tween);
        }

        // Runs alongside the last appended tween.
        public Sequence Join(Tween tween)
        {
            DOTween.Updater().tweens.Remove(tween);
            children.Add((lastStart, tween));
            duration = Math.Max(duration, lastStart + tween.duration);
            return this;
        }

        // A child starts when its turn comes; later children win over earlier ones.
        protected override void Apply(float time)
        {
            foreach ((float start, Tween tween) in children)
            {
                if (time >= start)
                {
                    tween.Goto(time - start);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        // A negative count loops forever.
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is; with complete, it first goes to its end and completes. A
        // tween never made (null) or already done is left alone.
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (DOTween.Updater().tweens.Remove(tween) && complete)
            {
                tween.Goto(tween.duration);
                tween.onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.To(() => target.volume, value => target.volume = value, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.To(() => target.color.a, value => target.color.a = value, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.To(() => target.color.a, value => target.color.a = value, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.To(() => target.localPosition.y, value => target.localPosition.y = value, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                Vector3 startValue = target.localScale;
                return progress => target.localScale = new Vector3(
                    Tweener.Lerp(startValue.x, endValue.x, progress),
                    Tweener.Lerp(startValue.y, endValue.y, progress),
                    Tweener.Lerp(startValue.z, endValue.z, progress));
            });
        }
    }
}
