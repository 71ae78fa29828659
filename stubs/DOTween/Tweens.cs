// Stand-in for DOTween (DG.Tweening): transform tweens that really run, moved linearly each frame by a hidden
// behaviour on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public sealed class Tweener
    {
        internal readonly Transform target;
        internal readonly float duration;
        internal readonly Action<float> apply;
        internal float elapsed;
        internal TweenCallback onComplete;

        internal Tweener(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        // The start value is the one the transform has when the tween is made.
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tweener(target, duration, t => target.position = t >= 1f ? endValue : start + (endValue - start) * t);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion start = target.rotation;
            return new Tweener(target, duration, t => target.rotation = t >= 1f ? endValue : Quaternion.Lerp(start, endValue, t));
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static TweenRunner instance;

        internal static void Add(Tweener tween)
        {
            if (instance == null)
            {
                var host = new GameObject("[DOTween]");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                // t is the plain elapsed fraction; DOTween applies its default ease, OutQuad, so
                // its tweens slow toward the end.
                float t = tween.duration > 0f ? Mathf.Clamp01(tween.elapsed / tween.duration) : 1f;
                tween.apply(t);
                if (t < 1f)
                {
                    continue;
                }
                tweens.Remove(tween);
                try
                {
                    tween.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
