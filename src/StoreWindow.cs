/*
 * Base store popup: Start makes closeBtn close the window, and subclasses call base.Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoreWindow:PopWindow
{
    public AdvancedButton closeBtn;


    public virtual void Start()
    {
        base.Start();

        closeBtn.AddOnClickAction(delegate
        {
            Close();
        });
    }
}
