using UnityEngine;

/// <summary>
/// Base of the UI scripts: a MonoBehaviour that hands out its RectTransform.
/// </summary>
public class UGUIBehaviour : MonoBehaviour
{
    private RectTransform m_RectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }
            return m_RectTransform;
        }
    }
}
