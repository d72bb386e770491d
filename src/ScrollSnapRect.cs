using UnityEngine;
using UnityEngine.UI;

public class ScrollSnapRect : MonoBehaviour
{
    public ScrollRect TargetScroll;

    public void Init()
    {
    }

    public void SetCurrentPage(int page)
    {
    }
}
