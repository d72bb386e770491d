// Replacement of DOTween: real tweens and sequences on the stand-in engine clock (own code).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Fast is defined in this stub; DOTween's RotateMode also has FastBeyond360, WorldAxisAdd
    /// and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast
    }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>();

        static DOTween()
        {
            StandIn.Ticked += Tick;
            StandIn.Resetting += live.Clear;
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        internal static T Play<T>(T t) where T : Tween
        {
            live.Add(t);
            return t;
        }

        internal static void Drop(Tween t)
        {
            live.Remove(t);
        }

        // Tweens made during this tick (e.g. in an OnComplete) get their first step next frame.
        static void Tick()
        {
            foreach (var t in live.ToArray())
            {
                if (t.Alive)
                {
                    t.elapsed += Time.deltaTime;
                    t.Goto(t.elapsed);
                }
                if (!t.Alive || t.completed)
                {
                    live.Remove(t);
                }
            }
        }
    }

    public abstract class Tween
    {
        const double Eps = 1e-5;
        internal double elapsed;
        internal float delay;
        internal int loops = 1, lastLoop;
        internal bool started, completed;
        internal TweenCallback onComplete;

        internal abstract float Duration { get; }
        internal abstract bool Alive { get; }
        internal float Span => delay + Duration * loops;

        internal virtual void Begin()
        {
        }

        internal abstract void Apply(float t);

        internal virtual void Restart()
        {
        }

        internal virtual void Rewind()
        {
            completed = false;
            lastLoop = 0;
        }

        // p: time since the tween was started, delay included.
        internal void Goto(double p)
        {
            if (completed || p + Eps < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            double t = System.Math.Max(p - delay, 0);
            float d = Duration;
            int loop = d > 0 ? (int)System.Math.Min((t + Eps) / d, int.MaxValue) : int.MaxValue;
            bool done = d <= 0 || (loops >= 0 && loop >= loops);
            if (loop > lastLoop)
            {
                Apply(d);
                if (!done)
                {
                    Restart();
                }
                lastLoop = loop;
            }
            if (done)
            {
                completed = true;
                onComplete?.Invoke();
            }
            else
            {
                Apply((float)System.Math.Max(t - (double)loop * d, 0));
            }
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Object target;
        readonly float duration;
        readonly System.Func<System.Action<float>> setup;
        readonly bool eased;
        System.Action<float> set;

        // setup runs when the tween starts playing: it reads the start value and returns the setter of progress 0..1.
        internal Tweener(Object target, float duration, System.Func<System.Action<float>> setup, bool eased = true)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            this.eased = eased;
            DOTween.Play(this);
        }

        internal override float Duration => duration;
        internal override bool Alive => target != null;

        internal override void Begin()
        {
            set = setup();
        }

        // Eased with OutQuad, DOTween's default ease (src never calls SetEase).
        internal override void Apply(float t)
        {
            float f = duration > 0 ? System.Math.Clamp(t / duration, 0f, 1f) : 1f;
            set(eased ? f * (2 - f) : f);
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (started)
            {
                Apply(0);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> parts = new List<(float, Tween)>();
        float duration;

        internal override float Duration => duration;
        internal override bool Alive => parts.TrueForAll(p => p.tween.Alive);

        internal void Add(Tween t, float interval)
        {
            if (t != null)
            {
                DOTween.Drop(t);
                parts.Add((duration, t));
                interval = t.Span;
            }
            duration += interval;
        }

        internal override void Apply(float t)
        {
            foreach (var p in parts)
            {
                if (t >= p.at)
                {
                    p.tween.Goto(t - p.at);
                }
            }
        }

        internal override void Restart()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                parts[i].tween.Rewind();
            }
        }
    }
}
