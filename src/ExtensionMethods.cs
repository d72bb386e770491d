/*
 * Small extension helpers for Unity vectors, transforms, buttons and RectTransforms; the setters
 * return their target so calls can be chained.
 */
using UnityEngine;
using UnityEngine.UI;
public static class ExtensionMethods
{
    public static Vector3 toVector3(this Vector2 v, float z = 0) {
        return new Vector3(v.x, v.y, z);
    }
    public static Vector2 toVector2(this Vector3 v) {
        return new Vector2(v.x, v.y);
    }
    /// <summary>
    /// Instantiates the prefab under parent with its local transform reset, and returns the
    /// copy's T, adding one when it has none.
    /// </summary>
    public static T Add<T>(this GameObject prefab, Transform parent) where T : Component {
        GameObject obj = Object.Instantiate(prefab);
        // worldPositionStays false keeps the prefab's local values, which Reset then normalises.
        obj.transform.SetParent(parent, false);
        obj.transform.Reset();
        T component = obj.GetComponent<T>();
        return component != null ? component : obj.AddComponent<T>();
    }
    public static Transform Reset(this Transform t) {
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        return t;
    }

    /// <summary>
    /// Remove all last listeners, and AddOnClickAction
    /// </summary>
    public static Button AddOnClickAction(this Button btn, System.Action action) {
        // Clearing first means repeated calls leave one script-added handler rather than stacking
        // them.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(new UnityEngine.Events.UnityAction(action));
        return btn;
    }

    public static Button RemoveAllAndAddOnClickAction(this Button btn, System.Action action) {
        btn.onClick.RemoveAllListeners();
        return btn.AddOnClickAction(action);
    }

    /// <summary>
    /// Builds a screen rect with a top-down y axis, treating transform.position as pixels. E.g.
    /// screen height 1920, position (540,960), scaled size 200x100 and pivot (0.5,0.5) give x =
    /// 540-100 = 440 and y = 1920-960-50 = 910.
    /// </summary>
    public static Rect RectTransformToScreenSpace(this RectTransform transform) {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
        // Shift from the pivot to the left edge and, in flipped y, to the top edge.
        rect.x -= (transform.pivot.x * size.x);
        rect.y -= ((1.0f - transform.pivot.y) * size.y);
        return rect;
    }

    public static RectTransform SetAnchorPositionY(this RectTransform transform, float y) {
        var pos = transform.anchoredPosition;
        pos.y = y;
        transform.anchoredPosition = pos;
        return transform;
    }
    /// <summary>
    /// offsetMin.y is the bottom edge's distance from its anchor; the top edge stays put, so the
    /// height changes.
    /// </summary>
    public static RectTransform SetBottom(this RectTransform transform, float y) {
        var pos = transform.offsetMin;
        pos.y = y;
        transform.offsetMin = pos;
        return transform;
    }
    /// <summary>
    /// Right and top go into offsetMax, so an inset of 10 from the top is passed as -10.
    /// </summary>
    public static RectTransform SetLBRT(this RectTransform transform, float left, float bottom, float right, float top) {
        transform.offsetMin = new Vector2(left, bottom);
        transform.offsetMax = new Vector2(right, top);
        return transform;
    }
    public static Transform SetPosY(this Transform transform, float y) {
        var pos = transform.position;
        pos.y = y;
        transform.position = pos;
        return transform;
    }
}
