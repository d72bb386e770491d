/*
 * Loads every filter entry from a JSON resource and splits them by position into closed-mouth and
 * open-mouth lists, renumbering the entries so each pair shares one id. SwitchFilterSet records
 * the current filter, moves the icon highlight and hands CoroutineManager four actions. Those
 * actions play the voice-over and load the material, blend textures, particle and decoration. Each
 * loaded result goes to an On... callback that scene code must have assigned before the actions
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class FilterManager : Singleton<FilterManager>
{
    private FilterManager()
    {
        string jsonFileStr = Resources.Load<TextAsset>(C.FILTER_DATA_FILE).text;
        FilterInfos = JsonMapper.ToObject<List<FilterInfo>>(jsonFileStr);
        // The dictionary is keyed by the ids as written in the JSON, before renumbering, and
        // ToDictionary throws on duplicate ids; its keys do not follow the new FilterId values.
        FilterInfoDic = FilterInfos.ToDictionary(t => t.FilterId);

        // Entries pair up by position: indices 0 and 1 become id 0 (closed, open), 2 and 3 become
        // id 1, so list index equals FilterId.
        for (int i = 0; i < FilterInfos.Count; i++)
        {
            if (i % 2 == 0)
            {
                FilterInfosCloseMouth.Add(FilterInfos[i]);
                FilterInfos[i].FilterId = i / 2;
                UnityEngine.Debug.Log("FilterInfos[i]: " + FilterInfos[i].FilterIcon);
            }
            else
            {
                FilterInfosOpenMouth.Add(FilterInfos[i]);
                FilterInfos[i].FilterId = i / 2;
            }
        }
    }

    public List<FilterInfo> FilterInfos = new List<FilterInfo>();
    public Dictionary<int, FilterInfo> FilterInfoDic = new Dictionary<int, FilterInfo>();
    GameObject m_Particles;
    public List<FilterInfo> FilterInfosCloseMouth = new List<FilterInfo>();
    public List<FilterInfo> FilterInfosOpenMouth = new List<FilterInfo>();

    public Action<AudioClip> OnChangeAudio;
    public Action<Material> OnChangeShader;
    public Action<Texture2D, Texture2D> OnChangeBlend;
    public Action<DecoratePart[]> OnChangeDecorate;
    public Action<GameObject> OnChangeParticle;


    private FilterIconScript m_CurrentSelected;

    public void SwitchFilterSet(FilterInfo filterInfo, FilterIconScript target = null, int mouthState = 1, bool playPartical = true)
    {
        Singleton<AudioManager>.Instance.StopSound(AudioManager.SoundType.VoiceOver);
        if (filterInfo != null)
        {
            filterInfo.openMouthVOPlayed = false;
            filterInfo.closeMouthVOPlayed = false;
        }
        // Choosing the already-selected icon returns here, but only after voice-over has been
        // stopped and the flags cleared.
        if (m_CurrentSelected == target && target != null)
        {
            return;
        }
        // A null target, as in the mouth swaps, leaves the highlight where it is.
        if (target != null)
        {
            if (m_CurrentSelected != null)
            {
                m_CurrentSelected.OnSelected(false);
            }
            m_CurrentSelected = target;
            if (m_CurrentSelected != null)
            {
                m_CurrentSelected.OnSelected(true);
            }
        }
        // This is stored before the null replacement, so after takePhotoBtn CurrentSelectedInfo is
        // null while the actions work on an empty FilterInfo.
        m_FilterInfo = filterInfo;
        if (filterInfo == null)
        {
            filterInfo = new FilterInfo();
        }
        else
        {
            // This needs FilterCameraSceneScript._instance to be set.
            FilterCameraSceneScript._instance.ShowOrHideOpenYourMouse();
            if (playPartical)
            {
                PlayParticle(Object.FindObjectOfType<Canvas>().transform);
            }
        }
        var coro = Singleton<CoroutineManager>.Instance;
        coro.DoAction(new List<Action>
        {
            () =>
            {
                // The voice-over action reads the current selection when it runs, not when it was
                // queued.
                if (CurrentSelectedInfo == null)
                {
                    return;
                }
                // Mouth state 1 selects the closed-mouth voice and any other value the open-mouth
                // voice, but only states 1 and 2 play anything.
                string trackAudioFilter = mouthState == 1 ? //是否闭合嘴巴
                    C.GetCloseMouthFilterVoice(CurrentSelectedInfo.FilterId) : C.GetOpenMouthFilterVoice(CurrentSelectedInfo.FilterId);

                //防止滤镜文字与语音重合
                if (mouthState == 2)
                {
                    // The flag on this variant stops its voice from replaying until a switch or
                    // click clears it.
                    if (!filterInfo.openMouthVOPlayed)
                    {
                        Singleton<AudioManager>.Instance.PlaySound(trackAudioFilter, AudioManager.SoundType.VoiceOver, false);
                        filterInfo.openMouthVOPlayed = true;
                    }

                }
                else if (mouthState == 1)
                {
                    if (!filterInfo.closeMouthVOPlayed)
                    {
                        Singleton<AudioManager>.Instance.PlaySound(trackAudioFilter, AudioManager.SoundType.VoiceOver, false);
                        filterInfo.closeMouthVOPlayed = true;
                    }
                }

            },
            () =>
            {
                var material = Resources.Load<Material>(C.GetMaterialPath(filterInfo.FilterShaderName));
                OnChangeShader(material);
            },
            () =>
            {
                string blendPath = C.GetBlendTex(filterInfo.BlendImageName);
                Texture2D blendTex = Resources.Load<Texture2D>(blendPath);
                Log.d("load blend load1: " + blendPath);

                string vignetteBlendPath = C.GetBlendTex(filterInfo.VignetteName);
                Texture2D vignetteTex = Resources.Load<Texture2D>(vignetteBlendPath);
                Log.d("load blend load2: " + vignetteBlendPath);
                OnChangeBlend(blendTex, vignetteTex);
            },
            () =>
            {
                var particle = Resources.Load<GameObject>(C.GetParticleName(filterInfo.ParticleName));
                OnChangeParticle(particle);
                OnChangeDecorate(filterInfo.DecoratePart);
            }
        });
    }

    private FilterInfo m_FilterInfo;

    public FilterInfo CurrentSelectedInfo
    {
        get { return m_FilterInfo; }
    }

    public void PlayParticle(Transform parent)
    {
        // Only one switch effect exists at a time; after Destroy runs, Unity's null check makes
        // the field read as null, so a later call creates a new effect.
        if (m_Particles == null)
        {
            var prefab = Resources.Load<GameObject>("Prefabs/Particles/SwitchFilter");
            m_Particles = Object.Instantiate(prefab);
            m_Particles.transform.SetParent(parent, false);
            // The effect is half size and centred in the parent.
            m_Particles.transform.localScale = Vector3.one / 2f;
            m_Particles.transform.localPosition = Vector3.zero;
            Object.Destroy(m_Particles, 2f);
        }
    }

    public void takePhotoBtn(){
        // Clears the filter: no icon target, closed-mouth state, and an empty FilterInfo for the
        // loads.
        SwitchFilterSet(null, null, 1, true);
    }
}
