// Stand-in of Unity's event data, raycast result and pointer handler interfaces (plain data).
namespace UnityEngine.EventSystems;

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem)
    {
    }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem) : base(eventSystem)
    {
    }

    public Vector2 position { get; set; }
    /// <summary>
    /// The value set is thrown away, and there is no getter. Unity's pressPosition keeps the value
    /// so it can be read.
    /// </summary>
    public Vector2 pressPosition { set { } }
}

public struct RaycastResult
{
    public GameObject gameObject;
}

public interface IPointerDownHandler
{
    void OnPointerDown(PointerEventData eventData);
}

public interface IPointerUpHandler
{
    void OnPointerUp(PointerEventData eventData);
}

public interface IPointerClickHandler
{
    void OnPointerClick(PointerEventData eventData);
}

public interface IDragHandler
{
    void OnDrag(PointerEventData eventData);
}
