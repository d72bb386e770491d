/*
 * Base for animated popups. Open records the animation type and a post-close callback; with
 * ScaleFromCenter it fires OnOpened and grows the content. Close reuses that type to fade the
 * background, fire OnClosed, shrink the content and destroy the object. Start resizes the content
 * to 75% of the parent's width, keeping its aspect ratio, and subclasses hook OnOpened and
 * OnClosed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopWindow : PopupBaseScript
{
    public Image m_FullScreenBg;
    public RectTransform m_WindowContent;
    WindowAnimationType m_HowYouCome;
    Action m_OnPostClose;
    /// <summary>
    /// Set on the first animated close so further Close calls, e.g. from a button and a timer, do
    /// nothing.
    /// </summary>
    bool m_IsClosing;
    public PopWindow() { }

    public virtual void Start()
    {
        KeepRatio();
    }
    public void Close()
    {
        Close(m_HowYouCome);
    }
    /// <summary>
    /// Only ScaleFromCenter tears the window down. The background fades and the content shrinks
    /// over 0.5 s, and OnClosed fires at the start. onPreClose runs before Destroy and the other
    /// callbacks after it. With None, or once the window is closing, nothing happens.
    /// </summary>
    public void Close(WindowAnimationType animType, Action onPreClose = null, Action onPostClose = null)
    {
        switch (animType)
        {
            case WindowAnimationType.None:
                break;
            case WindowAnimationType.ScaleFromCenter:
                if (m_IsClosing) { break; }
                m_IsClosing = true;
                m_FullScreenBg.DOFade(0, 0.5f);
                OnClosed();
                m_WindowContent.DOScale(Vector2.zero, 0.5f).OnComplete(() =>
                {
                    if (onPreClose != null) { onPreClose(); }
                    Destroy(gameObject);
                    if (onPostClose != null) { onPostClose(); }
                    if (m_OnPostClose != null) { m_OnPostClose(); }
                });
                break;

        }
    }

    public void Open(WindowAnimationType animType, Action onPreOpen = null, Action onPostOpen = null, Action onPostClose = null)
    {
        // Stored so the parameterless Close mirrors how the window opened; with None, Close later
        // does nothing.
        m_HowYouCome = animType;
        m_OnPostClose = onPostClose;
        if (onPreOpen != null) { onPreOpen(); }
        switch (animType)
        {
            case WindowAnimationType.None:
                break;
            case WindowAnimationType.ScaleFromCenter:
                // Content starts at zero scale and grows to full size over 0.5 s; OnOpened fires
                // at the start, onPostOpen at the end.
                m_WindowContent.localScale = Vector3.zero;
                OnOpened();
                m_WindowContent.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                {
                    if (onPostOpen != null) { onPostOpen(); }
                }); 
                break;
        }
    }

    protected virtual void OnOpened()
    {

    }
    protected virtual void OnClosed()
    {

    }
    /// <summary>
    /// Requires a RectTransform parent and a non-zero content width. E.g. content 400x300 under a
    /// 1080-wide parent becomes 810 wide and 300/400*810 = 607.5 high.
    /// </summary>
    void KeepRatio()
    {
        var size = m_WindowContent.sizeDelta;
        var parRT = transform.parent.transform as RectTransform;
        float width = 0.75f * parRT.rect.width;

        float height = size.y / size.x * width;

        m_WindowContent.sizeDelta = new Vector2(width, height);
    }
}

public enum WindowAnimationType { None, ScaleFromCenter }
