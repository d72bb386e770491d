/*
 * Plays sounds on three AudioSources, one each for background music, effects and voice-over,
 * created lazily on a single GameObject that is kept across scene loads. Clips are loaded from
 * Resources by path or built from the raw bytes of a streaming-assets file. When a source is given
 * a different clip, its old clip is released first. A coroutine started together with the sources
 * watches them and raises OnStartPlay and OnStopPlay when one of them starts or stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public partial class AudioManager : Singleton<AudioManager>
{
    private AudioManager ()
    {
    }

    private AudioSource[] m_AudioSources;
    private AudioSource m_BgAudioSource;
    private AudioSource m_SFXAudioSource;
    private AudioSource m_VoiceOverAudioSource;
    // Clips made at runtime from streaming-assets files, destroyed when their source plays another.
    private HashSet<AudioClip> m_StreamingClips = new HashSet<AudioClip> ();
    /// <summary>
    /// The first read of any of these properties runs InitAudioSources, which creates all three
    /// sources and starts the watcher coroutine.
    /// </summary>
    public AudioSource BgAudioSource { get { if (m_BgAudioSource == null) { InitAudioSources (); } return m_BgAudioSource; } }
    public AudioSource SFXAudioSource { get { if (m_SFXAudioSource == null) { InitAudioSources (); } return m_SFXAudioSource; } }
    public AudioSource VoiceOverAudioSource { get { if (m_VoiceOverAudioSource == null) { InitAudioSources (); } return m_VoiceOverAudioSource; } }
    /// <summary>
    /// Called with no arguments, it sets the music volume to 1.
    /// </summary>
    public void SetAudioSourceVolume (float volume = 1, SoundType st = SoundType.BackgroundMusic)
    {
        switch (st) {
        case SoundType.BackgroundMusic:
            BgAudioSource.volume = volume;
            break;
        case SoundType.SFX:
            SFXAudioSource.volume = volume;
            break;
        case SoundType.VoiceOver:
            VoiceOverAudioSource.volume = volume;
            break;
        }
    }

    /// <summary>
    /// Returns null for a null or empty name and for a name that Resources cannot load; otherwise
    /// it returns the clip that is now playing.
    /// </summary>
    public AudioClip PlaySound (string clipName, SoundType st = SoundType.SFX, bool isLoop = false)
    {
        if (string.IsNullOrEmpty (clipName)) {
            return null;
        }
        var clip = Resources.Load<AudioClip> (clipName);
        if (!clip) {
            Log.e ("can't find audio clip named:" + clipName);
            return null;
        }
        PlaySound (clip, st, isLoop);
        return clip;
    }

    /// <summary>
    /// The clip is recorded in m_StreamingClips before it plays, so the AudioSource overload of
    /// PlaySound destroys it once its source switches to another clip.
    /// </summary>
    public void PlayStreamingAssetsSound (string clipName, SoundType st = SoundType.SFX, bool isLoop = false)
    {
        var clip = LoadAudioClipFromStreamAssets (clipName);
        if (!clip) {
            Log.e ("can't find audio clip named:" + clipName);
            return;
        }
        m_StreamingClips.Add (clip);
        PlaySound (clip, st, isLoop);
    }

    public void PlaySound (AudioClip clip, SoundType st = SoundType.SFX, bool isLoop = false)
    {
        switch (st) {
        case SoundType.BackgroundMusic:
            PlaySound (BgAudioSource, clip, isLoop);
            break;
        case SoundType.SFX:
            PlaySound (SFXAudioSource, clip, isLoop);
            break;
        case SoundType.VoiceOver:
            PlaySound (VoiceOverAudioSource, clip, isLoop);
            break;
        }
    }

    public void StopSound (SoundType st)
    {
        switch (st) {
        case SoundType.BackgroundMusic:
            BgAudioSource.Stop ();
            break;
        case SoundType.SFX:
            SFXAudioSource.Stop ();
            break;
        case SoundType.VoiceOver:
            VoiceOverAudioSource.Stop ();
            break;
        }
    }

    /// <summary>
    /// Restarts the source from the beginning with the given clip, even when that clip is already
    /// set. Does nothing and returns null if either argument is null.
    /// </summary>
    public AudioSource PlaySound (AudioSource source, AudioClip clip, bool isLoop = false)
    {
        if (source == null || clip == null) {
            return null;
        }
        // A previous clip with a different name is unloaded as a Resources asset before the
        // switch; a clip with the same name is kept.
        if (source.clip != null && source.clip.name != clip.name) {
            if (source.clip)
                Resources.UnloadAsset (source.clip);
        }
        // A runtime clip is no asset, so unloading leaves it: it is destroyed instead.
        if (source.clip != clip && m_StreamingClips.Remove (source.clip))
            GameObject.Destroy (source.clip);
        source.loop = isLoop;
        source.clip = clip;
        source.Stop ();
        source.Play ();
        return source;
    }

    /// <summary>
    /// The three AudioSource components share one GameObject, so they differ only in which field
    /// holds them. The CoroutineRunner added there runs SoundEvent for as long as that object
    /// lives.
    /// </summary>
    private void InitAudioSources ()
    {
        GameObject obj = new GameObject ("AudioSources");
        m_BgAudioSource = obj.AddComponent<AudioSource> ();
        m_SFXAudioSource = obj.AddComponent<AudioSource> ();
        m_VoiceOverAudioSource = obj.AddComponent<AudioSource> ();
        GameObject.DontDestroyOnLoad (obj);
        obj.AddComponent<CoroutineRunner> ().StartCoroutine (SoundEvent ());
    }

    public void Play ()
    {
        BgAudioSource.Play ();
        SFXAudioSource.Play ();
        VoiceOverAudioSource.Play ();
    }

    /// <summary>
    /// Restarts the current clip of that source from its start.
    /// </summary>
    public void Replay (SoundType st)
    {
        switch (st) {
        case SoundType.BackgroundMusic:
            BgAudioSource.Stop ();
            BgAudioSource.Play ();
            break;
        case SoundType.SFX:
            SFXAudioSource.Stop ();
            SFXAudioSource.Play ();
            break;
        case SoundType.VoiceOver:
            VoiceOverAudioSource.Stop ();
            VoiceOverAudioSource.Play ();
            break;
        }
    }

    public void Pause ()
    {
        BgAudioSource.Pause ();
        SFXAudioSource.Pause ();
        VoiceOverAudioSource.Pause ();
    }

    /// <summary>
    /// Reads the whole file into memory and builds a clip from its bytes. Any exception, such as
    /// one for a missing file, is logged and gives null.
    /// </summary>
    public AudioClip LoadAudioClipFromStreamAssets (string path)
    {
        try {
            string mp3Path = GeneralUtils.getFilePath (path);
            byte[] bytes = File.ReadAllBytes (mp3Path);
            return CreateAudioClipFromBytes (bytes, Path.GetFileName (mp3Path));
        } catch (Exception ex) {
            Log.d (ex.Message + "\n" + ex.StackTrace);
        }
        return null;
    }

    public enum SoundType
    {
        BackgroundMusic,
        SFX,
        VoiceOver
    }

    /// <summary>
    /// Polls once every four frames: each pass checks all three sources, then yields four times,
    /// and each yield waits one frame.
    /// </summary>
    IEnumerator SoundEvent ()
    {
        while (true) {
            isBgPlaying = CheckAudioSource (BgAudioSource, isBgPlaying);
            isSFXPlaying = CheckAudioSource (SFXAudioSource, isSFXPlaying);
            isVoiceOverPlaying = CheckAudioSource (VoiceOverAudioSource, isVoiceOverPlaying);
            yield return 0;
            yield return 0;
            yield return 0;
            yield return 0;
        }
    }

    bool isBgPlaying;
    bool isSFXPlaying;
    bool isVoiceOverPlaying;

    /// <summary>
    /// Returns the source's current playing state, which the caller stores for the next comparison.
    /// A missing or destroyed source counts as not playing and raises no event.
    /// </summary>
    bool CheckAudioSource (AudioSource audioSource, bool isPlayingBefore)
    {
        if (audioSource) {
            if (audioSource.isPlaying && !isPlayingBefore) {
                if (OnStartPlay != null) {
                    OnStartPlay (audioSource, audioSource.clip);
                }
            }
            if (!audioSource.isPlaying && isPlayingBefore) {
                if (OnStopPlay != null) {
                    OnStopPlay (audioSource, audioSource.clip);
                }
            }
            return audioSource.isPlaying;
        }
        return false;
    }
}

public partial class AudioManager
{
    public event UnityAction<AudioSource, AudioClip> OnStartPlay;
    public event UnityAction<AudioSource, AudioClip> OnStopPlay;

    /// <summary>
    /// Treats the bytes as raw mono samples at 44100 Hz, one sample for every four bytes.
    /// </summary>
    public static AudioClip CreateAudioClipFromBytes (byte[] bytes, string name = "clip")
    {
        if (bytes == null)
            return null;

        float[] floats = ConvertByteToFloat (bytes);
        var clip = AudioClip.Create (name, floats.Length, 1, 44100, false, false);
        clip.SetData (floats, 0);
        return clip;
    }

    static float[] ConvertByteToFloat (byte[] array)
    {
        // Bytes left over beyond a multiple of four are dropped, so 10 bytes give 2 samples.
        float[] floatArr = new float[array.Length / 4];
        for (int i = 0; i < floatArr.Length; i++) {
            // On little-endian machines each group of four bytes is reversed in place in the
            // caller's array, so the input is read as big-endian. For example, the bytes 0x40, 0,
            // 0, 0 give 2^30, which divides to 0.5.
            if (BitConverter.IsLittleEndian)
                Array.Reverse (array, i * 4, 4);
            // Each signed 32-bit value is divided by 2^31, giving samples from -1 to 1.
            floatArr [i] = BitConverter.ToInt32 (array, i * 4) / (float)0x80000000;
        }
        return floatArr;
    }
}
