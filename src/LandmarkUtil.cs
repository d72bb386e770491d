/*
 * Smooths a face's landmarks over time: for each face id it keeps the last four point lists and
 * returns their weighted average, with the newest list weighted most.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LandmarkUtil
{
    /// <summary>
    /// Weights start with the newest frame, and the array length sets the history size.
    /// </summary>
    static float[] WEIGHT_NUMS = new float[] { 1f, 0.5f, 0.3f, 0.2f };
    static Dictionary<int, List<List<Vector2>>> m_CachedPoints = new Dictionary<int, List<List<Vector2>>>();

    /// <summary>
    /// 平滑landmark
    /// </summary>
    /// <param name="id">每个人脸的唯一标识, 唯有正确的标识人脸, 才能准确平移landmark</param>
    /// <param name="points"></param>
    /// <returns></returns>
    public static List<Vector2> SmoothLandmark(int id, List<Vector2> points)
    {
        if (!m_CachedPoints.ContainsKey(id))
        {
            m_CachedPoints.Add(id, new List<List<Vector2>>());
        }

        List<List<Vector2>> history = m_CachedPoints[id];

        // remove first if number is larger
        if (history.Count > WEIGHT_NUMS.Length - 1)
        {
            // The stored lists are the caller's own objects, and the oldest is cleared as it drops
            // out, so a list passed in is emptied four calls later.
            history[0].Clear();
            history.RemoveAt(0);
        }

        history.Add(points);
        int usedCount = Mathf.Min(history.Count, WEIGHT_NUMS.Length);

        List<Vector2> ret = Enumerable.Repeat(Vector2.zero, points.Count).ToList();
        float weight = 0;
        // Normalises by the sum of the weights used. For example, x values 10 (newest), 12 and 14
        // give (10 + 6 + 4.2) / 1.8 ≈ 11.22.
        for (int i = 0; i < usedCount; i++)
        {
            int index = history.Count - 1 - i;
            List<Vector2> v = history[index];
            float w = WEIGHT_NUMS[i];
            weight += w;
            for (int j = 0; j < v.Count; j++)
            {
                ret[j] += v[j] * w;
            }
        }

        for (int i = 0; i < ret.Count; i++)
        {
            ret[i] = ret[i] / weight;
        }

        return ret;
    }
}
