/*
 * Popup offering a take-photo choice and an album choice. Callers supply both callbacks through
 * SetAction and the message through SetText. Either button runs its callback, if one is set, and
 * then closes the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MakeUpPopWindow : PopWindow
{
    public AdvancedButton takePhotoBtn;
    public AdvancedButton albumBtn;
    public TMP_Text msgText;
    private System.Action m_takePhotoAction;
    private System.Action m_albumAction;
    public override void Start()
    {
        base.Start();

        // Each button is optional, and a missing reference skips its wiring. A null callback still
        // closes the window.
        if (takePhotoBtn)
        {
            takePhotoBtn.AddOnClickAction(ActionInfo.GetDefault(), ActionInfo.GetOne(() =>
            {
                if (m_takePhotoAction != null)
                {
                    m_takePhotoAction();
                }
                Close();
            }),BAT.ShakeScale);
        }

        if (albumBtn)
        {
            albumBtn.AddOnClickAction(ActionInfo.GetDefault(), ActionInfo.GetOne(() =>
            {
                if (m_albumAction!=null)
                {
                    m_albumAction();
                }
                Close();
            }),BAT.ShakeScale);
        }

    }

    /// <summary>
    /// Argument order is album first and take-photo second, the reverse of the field order above.
    /// </summary>
    public void SetAction(System.Action albumAction, System.Action takePhotoAction)
    {
        m_albumAction = albumAction;
        m_takePhotoAction = takePhotoAction;
    }

    public void SetText(string msg)
    {
        msgText.text = msg;
    }
}
