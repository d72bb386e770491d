// Stand-in of Unity's Canvas (plain: nothing is drawn; a root canvas spans the screen, sortingOrder orders raycasts).
namespace UnityEngine;

public sealed class Canvas : Behaviour
{
    [SerializeField]
    float m_ReferencePixelsPerUnit = 100f;
    [SerializeField]
    int m_SortingOrder;

    public float referencePixelsPerUnit
    {
        get => m_ReferencePixelsPerUnit;
        set => m_ReferencePixelsPerUnit = value;
    }

    public int sortingOrder
    {
        get => m_SortingOrder;
        set => m_SortingOrder = value;
    }

    public bool isRootCanvas
    {
        get
        {
            for (var t = transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<Canvas>() != null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
