// Stand-in for the DOTween engine add-on (DG.Tweening): text typing and image fading tweens with
// delay, loops and a completion callback, advanced by a hidden persistent runner object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public class Tweener
    {
        readonly float duration;
        readonly Action<float> apply;
        float delay;
        float elapsed;
        int loops = 1;
        Action complete;

        internal Tweener(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Tweener SetEase(Ease ease) => this;

        public Tweener OnComplete(Action action)
        {
            complete = action;
            return this;
        }

        // Each loop plays the tween again from its start value.
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float played = elapsed - delay;
            if (played < 0f)
            {
                return false;
            }
            if (played >= duration * loops - 1e-4f)
            {
                apply(1f);
                complete?.Invoke();
                return true;
            }
            apply(played % duration / duration);
            return false;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOText(this Text target, string endValue, float duration) =>
            new Tweener(duration, p => target.text = endValue.Substring(0, (int)Math.Round(endValue.Length * p)));

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float? from = null;
            return new Tweener(duration, p =>
            {
                from ??= target.color.a;
                target.color.a = from.Value + (endValue - from.Value) * p;
            });
        }
    }

    class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (runner == null)
            {
                tweens.Clear();
                var holder = new GameObject("[DOTween]");
                DontDestroyOnLoad(holder);
                runner = holder.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
