// Replacement of OpenCVForUnity's RectangleTracker (own C# code): a rect keeps the id of the last update's rect it overlaps most.
using System;
using System.Collections.Generic;

namespace OpenCVForUnity.RectangleTrack
{
    public class TrackerParameters
    {
    }

    public class TrackedRect : Rect
    {
        public int id;

        public TrackedRect(int id, Rect r) : base(r.x, r.y, r.width, r.height)
        {
            this.id = id;
        }
    }

    public class RectangleTracker
    {
        List<TrackedRect> current = new List<TrackedRect>();
        int nextId;

        public RectangleTracker(TrackerParameters trackerParamerers = null)
        {
        }

        public void UpdateTrackedObjects(List<Rect> detectedObjects)
        {
            List<TrackedRect> last = current;
            current = new List<TrackedRect>();
            foreach (Rect r in detectedObjects)
            {
                TrackedRect best = null;
                long bestArea = 0;
                foreach (TrackedRect t in last)
                {
                    long w = Math.Min(r.x + r.width, t.x + t.width) - Math.Max(r.x, t.x);
                    long h = Math.Min(r.y + r.height, t.y + t.height) - Math.Max(r.y, t.y);
                    if (w > 0 && h > 0 && w * h > bestArea)
                    {
                        best = t;
                        bestArea = w * h;
                    }
                }
                if (best != null)
                {
                    last.Remove(best);
                }
                current.Add(new TrackedRect(best != null ? best.id : nextId++, r));
            }
        }

        /// <summary>
        /// smoothing is ignored and rects come back as last detected; OpenCVForUnity's tracker
        /// smooths them over recent frames when it is true.
        /// </summary>
        public void GetObjects(List<TrackedRect> result, bool smoothing)
        {
            result.Clear();
            result.AddRange(current);
        }
    }
}
