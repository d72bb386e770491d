// Stand-in of Unity's CanvasGroup (plain: alpha is kept; blocksRaycasts false hides its graphics from EventSystem raycasts).
namespace UnityEngine;

public sealed class CanvasGroup : Behaviour
{
    [SerializeField]
    float m_Alpha = 1f;
    [SerializeField]
    bool m_Interactable = true;
    [SerializeField]
    bool m_BlocksRaycasts = true;

    public float alpha
    {
        get => m_Alpha;
        set => m_Alpha = System.Math.Clamp(value, 0f, 1f);
    }

    public bool interactable
    {
        get => m_Interactable;
        set => m_Interactable = value;
    }

    public bool blocksRaycasts
    {
        get => m_BlocksRaycasts;
        set => m_BlocksRaycasts = value;
    }
}
