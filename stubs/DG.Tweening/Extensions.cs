// Replacement of DOTween's extension methods (shortcuts, UI module, settings) as src calls them (own code).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random rng = new System.Random();

        internal static float Lerp(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.x;
                return f =>
                {
                    var p = target.localPosition;
                    p.x = Lerp(start, endValue, f);
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.y;
                return f =>
                {
                    var p = target.localPosition;
                    p.y = Lerp(start, endValue, f);
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return f => target.localScale = new Vector3(Lerp(start.x, endValue.x, f), Lerp(start.y, endValue.y, f), Lerp(start.z, endValue.z, f));
            });
        }

        // Fast: each Euler angle turns the shortest way.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is never read here, so every call takes the Fast path; DOTween's DORotate acts
            // on whichever mode it is given.
            return new Tweener(target, duration, () =>
            {
                var start = target.rotation.eulerAngles;
                var d = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
                return f => target.rotation = Quaternion.Euler(start.x + d.x * f, start.y + d.y * f, start.z + d.z * f);
            });
        }

        // vibrato * duration shake points; each flips the previous direction, mixed with randomness/180 of noise.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                int points = System.Math.Max(1, (int)(vibrato * duration)), seg = -1;
                float r = System.Math.Clamp(randomness / 180f, 0f, 1f);
                var o = Vector3.zero;
                return f =>
                {
                    if (f <= 0 || f >= 1)
                    {
                        target.localScale = start;
                        return;
                    }
                    int k = (int)(f * points);
                    if (k != seg)
                    {
                        seg = k;
                        float sign = k % 2 == 0 ? 1 : -1;
                        o = new Vector3(Noise(sign, r), Noise(sign, r), Noise(sign, r));
                    }
                    float s = strength * (fadeOut ? 1 - f : 1);
                    target.localScale = new Vector3(start.x + o.x * s, start.y + o.y * s, start.z + o.z * s);
                };
            }, false);
        }

        static float Noise(float sign, float r)
        {
            return sign * (1 - r) + (float)(rng.NextDouble() * 2 - 1) * r;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.anchoredPosition.y;
                return f =>
                {
                    var p = target.anchoredPosition;
                    p.y = ShortcutExtensions.Lerp(start, endValue, f);
                    target.anchoredPosition = p;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.alpha;
                return f => target.alpha = ShortcutExtensions.Lerp(start, endValue, f);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return f =>
                {
                    var c = target.color;
                    c.a = ShortcutExtensions.Lerp(start, endValue, f);
                    target.color = c;
                };
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, 0);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(null, interval);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // -1 loops forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }
    }
}
