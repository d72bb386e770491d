/*
 * Tracks open popups by name, loading each from Resources and parenting it under the first Canvas
 * found. Open returns an existing window with the same name instead of making a second one.
 * Destroyed windows become null Unity objects and are pruned from the list in Open and CloseAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PopWindowMgr : Singleton<PopWindowMgr>
{
    bool m_IsInited = false;
    RectTransform m_Parent;
    List<PopWindow> m_OpenedWindow = new List<PopWindow>();
    PopWindowMgr()
    {
    }

    public T Open<T>(string winName, WindowAnimationType animType = WindowAnimationType.None, Action onPreOpen = null, Action onPostOpen = null, Action onPostClose = null, bool closeOthers = false) where T : PopWindow
    {
       
        if (m_Parent==null)
        {
            // The first Canvas found becomes the parent for all later windows and is looked up
            // again only after it is destroyed.
            m_Parent = UnityEngine.Object.FindObjectOfType<Canvas>().transform as RectTransform;
        }
        m_OpenedWindow.RemoveAll(t => t == null);
        // Returns the live window with this name even if T differs, in which case the as cast
        // yields null.
        var openedWin = m_OpenedWindow.Find(t => t.name == winName);
        if (openedWin != null)
        {
            return openedWin as T;
        }
        var prefab = Resources.Load<GameObject>(C.GetWindowPrefab(winName));

        if (prefab == null)
        {
            Log.d(string.Format("ERROR: the window named:{0} can not load prefab", winName));
            return null;
        }
        var winObj = UnityEngine.Object.Instantiate(prefab);
        // The lookups in Open and Close match on this name.
        winObj.name = winName;

        var win = winObj.GetComponent<T>();
        if (win == null)
        {
            Log.d(string.Format("ERROR: the window typed:{0} can not get script", typeof(T).Name));
            UnityEngine.Object.Destroy(winObj);
            return null;
        }

        win.rectTransform.SetParent(m_Parent);
        win.rectTransform.localScale = Vector3.one;
        win.rectTransform.localPosition = Vector3.zero;
        win.rectTransform.SetAsLastSibling();
        win.Open(animType, onPreOpen, onPostOpen, onPostClose);

        // CloseAll runs before the new window is added, so only the earlier windows close.
        if (closeOthers) { CloseAll(); }

        m_OpenedWindow.Add(win);
        return win;
    }

    public void Close(string winName, WindowAnimationType animType = WindowAnimationType.None)
    {
        var win = m_OpenedWindow.Find(t => t != null && t.name == winName);
        if (win == null) { return; }
        // None here means use the window's own opening animation rather than skip the animation.
        if (animType == WindowAnimationType.None)
        {
            win.Close();
            return;
        }
        win.Close(animType);
    }

    /// <summary>
    /// Windows stay listed until destroyed and are pruned here and on the next Open.
    /// </summary>
    public void CloseAll()
    {
        m_OpenedWindow.RemoveAll(t => t == null);
        for (int i = 0; i < m_OpenedWindow.Count; i++)
        {
            var win = m_OpenedWindow[i];
            win.Close();
        }
    }
}
