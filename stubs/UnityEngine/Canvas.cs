// Stand-in of Unity's Canvas (plain: nothing is drawn; a root canvas spans the screen).
namespace UnityEngine;

public sealed class Canvas : Behaviour
{
    [SerializeField]
    float m_ReferencePixelsPerUnit = 100f;

    public float referencePixelsPerUnit => m_ReferencePixelsPerUnit;
}
