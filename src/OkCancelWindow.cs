/*
 * Two-button confirmation popup: each button runs its stored callback, if any, and then closes the
 * window with the animation it opened with.
 */
using System;
using UnityEngine;

public class OkCancelWindow : PopWindow
{
    public AdvancedButton OkBtn;
    public AdvancedButton CancelBtn;
    public TMPro.TMP_Text msgText;
    public TMPro.TMP_Text okText;
    public TMPro.TMP_Text cancelText;

    Action m_OkAction;
    Action m_CancelAction;

    public OkCancelWindow() { }

    /// <summary>
    /// The click lambdas read m_OkAction and m_CancelAction at click time, so SetAction works
    /// before or after Start.
    /// </summary>
    public override void Start()
    {
        base.Start();
        // Unassigned buttons are skipped, so a prefab may omit either one.
        if (OkBtn)
        {
            OkBtn.AddOnClickAction(ActionInfo.GetDefault(), ActionInfo.GetOne(() =>
            {
                if (m_OkAction != null) { m_OkAction(); }
                Close();
            }), BAT.ShakeScale);
        }

        if (CancelBtn)
        {
            CancelBtn.AddOnClickAction(ActionInfo.GetDefault(), ActionInfo.GetOne(() =>
               {
                   if (m_CancelAction != null) { m_CancelAction(); }
                   Close();
               }), BAT.ShakeScale);
        }
    }

    public void SetAction(Action okAction, Action cancelAction)
    {
        m_CancelAction = cancelAction;
        m_OkAction = okAction;
    }

    /// <summary>
    /// Changes only the message; the button labels keep their prefab text.
    /// </summary>
    public void SetText(string msg)
    {
        msgText.text = msg;
    }

    public void SetText(string msg, string okStr, string cancelStr)
    {
        msgText.text = msg;
        okText.text = okStr;
        cancelText.text = cancelStr;
    }
}
