/*
 * Shows a rating prompt whose buttons are wired by SetOkAction. OK runs the caller's action and
 * then closes. Cancel, and No if it is assigned, only close, playing the cancel sound with a shake
 * effect. Why is wired only when both whyAction and the button exist. Start scales the window to
 * 1.25 on x and y.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : PopWindow
{
    public AdvancedButton OkBtn;
    public AdvancedButton CancelBtn;
    public AdvancedButton WhyBtn;
    public AdvancedButton NoBtn;

    public void SetOkAction(Action action, Action whyAction = null)
    {
        OkBtn.AddOnClickAction(delegate
        {
            // The action runs before Close, while the window is still open.
            action();
            Close();
        });
        CancelBtn.AddOnClickAction(ActionInfo.GetOne(null, 0, C.BTN_CANCEL, AudioManager.SoundType.SFX), ActionInfo.GetOne(delegate
         {
             Close();
         }), BAT.ShakeScale);
        if (NoBtn != null)
        {
            NoBtn.AddOnClickAction(ActionInfo.GetOne(null, 0, C.BTN_CANCEL, AudioManager.SoundType.SFX), ActionInfo.GetOne(delegate
            {
                Close();
            }), BAT.ShakeScale);
        }
        if (whyAction != null && WhyBtn != null)
        {
            WhyBtn.AddOnClickAction(delegate
            {
                whyAction();
                Close();
            });
        }

    }
    public override void Start()
    {
        base.Start();

        gameObject.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
    }
}
