// Stand-in of Unity's CanvasGroup (plain: alpha is kept).
namespace UnityEngine;

public sealed class CanvasGroup : Behaviour
{
    [SerializeField]
    float m_Alpha = 1f;

    public float alpha
    {
        get => m_Alpha;
        set => m_Alpha = System.Math.Clamp(value, 0f, 1f);
    }
}
