/*
 * Slides a label between anchored Y 0 and C.AdAreaHeight through one click listener, swapping two
 * child objects and passing state to the caller's action. While sliding the label freezes and
 * locks the screen. When not frozen, Update hides it after C.SHOW_TIME seconds without touches.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LabelScript : UGUIBehaviour {

    static public float duration = 0.5f;
    Button m_Button;
    public Button Button
    {
        get
        {
            if (m_Button == null)
            {
                m_Button = GetComponent<Button>();
            }
            return m_Button;
        }
    }

    public bool ToUp;
    public GameObject groot_sleep;
    public GameObject groot_wave;

    public void SetOnClick(System.Action<bool> action)
    {
        float labelDuration = 0.1f;
        // The move to AdAreaHeight waits 0.75 of duration, 0.375 s by default, while the move to 0
        // starts at once.
        float delay = duration * 0.75f;
        Button.onClick.AddListener(() =>
            {
                Freeze();
                AudioManager.Instance.PlaySound(C.GROOT_CLICK_SOUND_NAME, AudioManager.SoundType.SFX, false);

                if (ToUp)
                {

                    rectTransform.DOAnchorPosY(0, labelDuration).OnComplete(() =>
                        {
                            // ToUp flips only when the slide finishes, and Unfreeze then lets the
                            // idle timer run again.
                            ToUp = !ToUp;

                            Unfreeze();
                        });
                    groot_sleep.SetActive(true);
                    groot_wave.SetActive(false);
                }
                else
                {
                    rectTransform.DOAnchorPosY(C.AdAreaHeight, labelDuration).OnComplete(() =>
                        {
                            ToUp = !ToUp;
                            Unfreeze();
                        }).SetDelay(delay);
                    groot_sleep.SetActive(false);
                    groot_wave.SetActive(true);
                }

                // Called before the slide ends, so the action receives ToUp as it was before this
                // click.
                action.Invoke(ToUp);
          });
    }

    public void SetActive(bool isShow)
    {
        // Clicks only when needed: SetActive(true) acts when ToUp is set, SetActive(false) when it
        // is clear.
        if (isShow)
        {
            if (ToUp)
            {
                Button.onClick.Invoke();
            }
        } else
        {
            if (!ToUp)
            {
                Button.onClick.Invoke();
            }
        }
    }

    public void SwitchShow()
    {
        AudioManager.Instance.PlaySound(C.GROOT_CLICK_SOUND_NAME, AudioManager.SoundType.SFX, false);
        Button.onClick.Invoke();
    }

    public bool IsFreezing
    {
        get
        {
            return Freezed;
        }
    }

    private bool Freezed;
    private float StandTime;
    private void Update()
    {
        if (Freezed)
        {
            return;
        }

        // Any touch restarts the idle count; unscaled time keeps it running when the time scale is
        // 0.
        if (Input.touchCount > 0)
        {
            StandTime = 0;
        }
        StandTime += Time.unscaledDeltaTime;
        if (StandTime >= C.SHOW_TIME)
        {
            SetActive(false);
            StandTime = 0;
        }
    }

    public void Freeze()
    {
        StandTime = 0;
        Freezed = true;
        UGUIUtils.LockScreen();
    }

    public void Unfreeze()
    {
        StandTime = 0;
        Freezed = false;
        UGUIUtils.UnlockScreen();
    }
}
