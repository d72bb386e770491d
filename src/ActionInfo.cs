/*
 * Bundles a callback, a delay and a sound, so that a click can play the sound at once and run the
 * callback later through the coroutine manager. GetOne builds one entry, and GetDefault gives an
 * entry that only plays a sound.
 */
using System;

public partial class ActionInfo
{
    public Action action;
    public float delayTime;
    public string sound;
    public AudioManager.SoundType soundType;

    void PlaySound ()
    {
        Log.d ("Play sound: " + sound);
        if (!string.IsNullOrEmpty (sound)) {
            Singleton<AudioManager>.Instance.PlaySound (sound, soundType);
        }
    }

    /// <summary>
    /// The sound plays right away in both branches, and only the callbacks wait delayTime.
    /// additiveAction runs, before action, only when action is set.
    /// </summary>
    public void Invoke (Action additiveAction = null)
    {
        if (action != null) {
            PlaySound ();
            Singleton<CoroutineManager>.Instance.DoActionWithDelay (() => {
                if (additiveAction != null) {
                    additiveAction ();
                }
                action ();
            }, delayTime);
        } else {
            PlaySound ();
        }
    }
}

public partial class ActionInfo
{
    public static ActionInfo GetOne (Action action, float delayTime = 0, string sound = "",
        AudioManager.SoundType st = AudioManager.SoundType.SFX)
    {
        return new ActionInfo {
            action = action,
            delayTime = delayTime,
            sound = sound,
            soundType = st
        };
    }

    public static ActionInfo GetDefault ()
    {
        return GetOne (null, 0, "Audios/SFX/button_shop_pop");
    }
}
