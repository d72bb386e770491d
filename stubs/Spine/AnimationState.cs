// Stand-in of Spine's AnimationState (plain: no skeleton data; Complete fires the frame after each SetAnimation).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal readonly int frame = Time.frameCount;

        internal TrackEntry()
        {
        }
    }

    public class AnimationState
    {
        public static readonly List<string> Played = new List<string>();
        static readonly List<AnimationState> waiting = new List<AnimationState>();
        readonly Object owner;
        readonly List<TrackEntry> pending = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;

        static AnimationState()
        {
            StandIn.Ticked += Tick;
            StandIn.Resetting += () =>
            {
                waiting.Clear();
                Played.Clear();
            };
        }

        internal AnimationState(Object owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The trackIndex and loop arguments are ignored and any name is accepted. Spine throws for
        /// an animation its skeleton data lacks, and a looping entry there completes at the end of
        /// every loop.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry();
            Played.Add(animationName);
            pending.Add(entry);
            if (!waiting.Contains(this))
            {
                waiting.Add(this);
            }
            return entry;
        }

        static void Tick()
        {
            foreach (var s in waiting.ToArray())
            {
                foreach (var e in s.pending.ToArray())
                {
                    if (s.owner == null)
                    {
                        s.pending.Clear();
                    }
                    else if (e.frame < Time.frameCount)
                    {
                        s.pending.Remove(e);
                        s.Complete?.Invoke(e);
                    }
                }
                if (s.pending.Count == 0)
                {
                    waiting.Remove(s);
                }
            }
        }
    }
}
