/*
 * Extends an Image that sits on a Button so that each click runs an optional before-step and a
 * main step, with an optional scale shake. During the shake the button is made non-interactable,
 * and the delayed main step makes it interactable again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public enum BAT
{
    None = 0,
    ShakeScale
}

[RequireComponent (typeof(Button))]
public class AdvancedButton : Image
{
    public const string DEFAULT_CLICK_SOUND = "";
    public const string DEFAULT_CANCEL_SOUND = "";

    Button m_TargetButton;

    Button TargetButton { get { if (m_TargetButton == null) { m_TargetButton = GetComponent<Button> (); }; return m_TargetButton; } }

    public void AddOnClickActionNoDefaultSound (Action action)
    {
        AddOnClickAction (null, ActionInfo.GetOne (action, 0, string.Empty, AudioManager.SoundType.SFX),
            BAT.ShakeScale);
    }

    /// <summary>
    /// Uses GetDefault as the before-step, so the pop sound plays on each click;
    /// AddOnClickActionNoDefaultSound passes no before-step and so plays no sound.
    /// </summary>
    public void AddOnClickAction (Action action)
    {
        AddOnClickAction (ActionInfo.GetDefault (),
            ActionInfo.GetOne (action, 0f, string.Empty, AudioManager.SoundType.SFX), BAT.ShakeScale);
    }

    public void AddOnClickAction (ActionInfo beforeAction, ActionInfo actionInfo,
        BAT bat = BAT.ShakeScale)
    {
        switch (bat) {
        case BAT.None:
            TargetButton.AddOnClickAction (() => {
                if (beforeAction != null) {
                    beforeAction.Invoke ();
                }
                if (actionInfo != null) {
                    actionInfo.Invoke ();
                }
            });
            break;
        case BAT.ShakeScale:
            TargetButton.AddOnClickAction (() => {
                if (beforeAction != null) {
                    beforeAction.Invoke ();
                }
                var shakeTime = 0.5f;
                rectTransform.DOShakeScale (shakeTime, 0.2f);
                if (actionInfo != null) {
                    FreezeBtn ();
                    // The delay is raised to at least the shake length. With delayTime 0, the
                    // action and the unfreeze run 0.5 s after the click, when the shake ends; a
                    // delay of 1 s stays 1 s. The new value is written into actionInfo, so it
                    // carries over to later clicks.
                    actionInfo.delayTime = Mathf.Max (shakeTime, actionInfo.delayTime);
                    Action action = () => {
                        UnfreezeBtn ();
                    };
                    actionInfo.Invoke (action);
                }
            });
            break;
        }
    }

    void FreezeBtn ()
    {
        TargetButton.transition = Selectable.Transition.None;
        TargetButton.interactable = false;
    }

    void UnfreezeBtn ()
    {
        TargetButton.interactable = true;
    }
}
