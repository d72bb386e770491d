/*
 * Single-button popup; Start wires nothing to the button, and SetOkAction attaches its click
 * handler.
 */
using System;
using UnityEngine;

public class OkConfirmWindow : PopWindow
{
    public AdvancedButton OkBtn;
    public TMPro.TMP_Text msgText;
    public TMPro.TMP_Text okText;

    public OkConfirmWindow() { }

    public void SetOkAction(Action action)
    {
        // The given action is captured here, runs if non-null, and the window then closes with its
        // opening animation.
        OkBtn.AddOnClickAction(ActionInfo.GetDefault(), ActionInfo.GetOne(() =>
        {
            if (action != null) { action(); }
            Close();
        }), BAT.ShakeScale);
    }

    public override void Start()
    {
        base.Start();
    }

    public void SetText(string msg, string okStr, string cancelStr)
    {
        msgText.text = msg;
        okText.text = okStr;
    }
}
