/*
 * Sets up the selfie filter camera scene. It lays out the pages of filter icons, gives each icon
 * its closed-mouth FilterInfo and assigns FilterManager callbacks that apply material, blend and
 * vignette textures, particles and background music to the scene objects. Mouth open and close
 * events from the camera scene swap between the two variants of the current filter. The camera is
 * paused and resumed around video ads. Half a second after setup it clicks the icon of the current
 * filter, so the saved selection is applied through the same path as a tap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelbezo.Utility;
using PrincessMirror;
using UnityEngine;
using UnityEngine.UI;

public class FilterCameraSceneScript : SceneBaseScript
{
    public Button SwitchCameraBtn;
    public MeshRenderer BlendView;
    public TrackedMeshOverlay DecoratePartPrefabs;
    public MeshRenderer PhotoQuadMesh;    
    public RectTransform BottomPanel;
    public GameObject hint;   //闭上嘴巴的提示信息

    public static FilterCameraSceneScript _instance;

    private List<Transform> m_Particles = new List<Transform>();
    protected WebCamTextureScene webCamTextureScene;
    protected WebCamTextureToMatHelper webCamTextureToMatHelper;
    private FilterSetScript[] m_FilterSetScripts;

    protected ScrollSnapRect ScrollSnapRect;
    protected Material m_OriginalMat;

    protected Vector2 m_CellSize;
    protected System.Action OnInitDone;

    /// <summary>
    /// Pages are sorted by object name, so that name order decides which filter ids each page
    /// holds.
    /// </summary>
    protected FilterSetScript[] filterSetScripts
    {
        get
        {
            if (m_FilterSetScripts == null)
            {
                m_FilterSetScripts =
                    FindObjectsOfType<FilterSetScript>().OrderBy(t => t.name).ToArray();
            }
            return m_FilterSetScripts;
        }
    }

    public override void Start()
    {
        base.Start();
        _instance = this;
        m_OriginalMat = PhotoQuadMesh.material;
        // Start always rebuilds the cache, so a lookup made by the getter earlier is replaced.
        m_FilterSetScripts =
                   FindObjectsOfType<FilterSetScript>().OrderBy(t => t.name).ToArray();
        ScrollSnapRect = FindObjectOfType<ScrollSnapRect>();
        webCamTextureScene = FindObjectOfType<WebCamTextureScene>();
        webCamTextureToMatHelper = webCamTextureScene.webCamTextureToMatHelper;
        //switch camera direction 
        SwitchCameraBtn.onClick.AddListener(() =>
        {
            Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            webCamTextureScene.OnChangeCameraButton();
        });

        ScrollSnapRect.Init();
        // An item's filter index is page * FilterCount + item; with FilterCount 5, page 1 item 2
        // uses index 7, so FilterInfosCloseMouth needs an entry for every icon slot.
        for (int i = 0; i < filterSetScripts.Length; i++)
        {
            var filterSet = filterSetScripts[i];
            filterSet.SetTarget(ScrollSnapRect.TargetScroll.viewport);
            // m_CellSize keeps only the last page's result, and BottomPanelHight is derived from
            // it.
            m_CellSize = filterSet.ReLayout();
            for (int j = 0; j < filterSet.Items.Length; j++)
            {
                var item = filterSet.Items[j];
                item.SetFilterInfo(Singleton<FilterManager>.Instance.FilterInfosCloseMouth[i * FilterSetScript.FilterCount + j]);
            }
        }

        // The same computed Y is handed to BottomPanelManager as the height the panel returns to
        // when shown.
        BottomPanel.sizeDelta = new Vector2(BottomPanel.sizeDelta.x, BottomPanelHight);
        BottomPanel.anchoredPosition = new Vector2(0, BottomPanelPosY);
        BottomPanelManager._instance.SetOriginalYPos(BottomPanelPosY);
        // The clip argument is ignored; the music is chosen from the current filter's id.
        Singleton<FilterManager>.Instance.OnChangeAudio = (AudioClip clip) =>
        {
            string bgm = C.GetBGM(Singleton<FilterManager>.Instance.CurrentSelectedInfo.FilterId);
            Singleton<AudioManager>.Instance.PlaySound(bgm, AudioManager.SoundType.BackgroundMusic, true);
        };

        // A null material falls back to the scene's original one, and the current camera texture
        // is carried over so the picture stays after the shader changes.
        Singleton<FilterManager>.Instance.OnChangeShader = (Material mat) =>
        {
            var texture = PhotoQuadMesh.sharedMaterial.mainTexture;
            if (mat == null)
            {
                mat = m_OriginalMat;
            }
            mat.mainTexture = texture;
            mat.SetFloat("_Width", PhotoQuadMesh.transform.localScale.x);
            mat.SetFloat("_Height", PhotoQuadMesh.transform.localScale.y);
            PhotoQuadMesh.material = mat;
        };
        Singleton<FilterManager>.Instance.OnChangeBlend = OnChangeBlendImp;
        // Every change destroys the previous particles first, so a null prefab simply clears them.
        Singleton<FilterManager>.Instance.OnChangeParticle = (GameObject prefab) =>
        {
            for (int i = 0; i < m_Particles.Count; i++)
            {
                if (m_Particles[i])
                {
                    Destroy(m_Particles[i].gameObject);
                }
            }
            m_Particles.Clear();
            if (prefab == null)
            {
                return;
            }
            var newParticle = Instantiate(prefab);
            m_Particles.Add(newParticle.transform);
        };

        // orthographicSize is half the view height, so cameraY is the full height; with size 5 on
        // 1080x1920, cameraY is 10, cameraX 5.625, and the blend view is scaled to 11.25 by 20.
        float cameraY = Camera.main.orthographicSize * 2f;
        float cameraX = cameraY * Screen.width / Screen.height;
        BlendView.transform.localScale = new Vector3(cameraX * 2f, cameraY * 2f, 1f);
        if (OnInitDone != null)
        {
            OnInitDone();
        }
        // Filter id 7 with FilterCount 5 gives row 1 and column 2; with no selection, the first
        // icon of the first page is clicked.
        Singleton<CoroutineManager>.Instance.DoAction(CoroutineRunner.ActionAfterDelay(() =>
        {
            int row = 0;
            int col = 0;
            if (Singleton<FilterManager>.Instance.CurrentSelectedInfo != null)
            {
                row = Singleton<FilterManager>.Instance.CurrentSelectedInfo.FilterId / FilterSetScript.FilterCount;
                col = Singleton<FilterManager>.Instance.CurrentSelectedInfo.FilterId % FilterSetScript.FilterCount;
            }
            filterSetScripts[row].Items[col].GetComponent<Button>().onClick.Invoke();
            // Page 0 is the default page, so the scroll is only moved for later rows.
            if (row > 0)
            {
                ScrollSnapRect.SetCurrentPage(row);
            }
        }, 0.5f));

        PluginManager.Instance.OnAdsRemoveHandler += OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
        webCamTextureScene.OnOpenMouth += OnOpenMouth;
        webCamTextureScene.OnCloseMouth = OnCloseMouth;
    }

    //显示、隐藏hint信息
    public void ShowOrHideOpenYourMouse()
    {
        if (hint != null)
            hint.SetActive(false);
        StartCoroutine(ShowOpenYourMouseLater());
    }

    //2秒后显示hint信息
    IEnumerator ShowOpenYourMouseLater()
    {
        yield return new WaitForSeconds(2);
        if (hint != null)
            hint.SetActive(true);
    }

    //张开嘴巴后回调
    void OnOpenMouth()
    {
        // Swaps to the open-mouth variant that has the same id, with mouth state 2 and no switch
        // particles; a null target keeps the icon highlight unchanged. CurrentSelectedInfo must
        // not be null here.
        Singleton<FilterManager>.Instance.
  SwitchFilterSet(Singleton<FilterManager>.Instance.FilterInfosOpenMouth[Singleton<FilterManager>.Instance.CurrentSelectedInfo.FilterId],
        null, 2, false);
        // The hint is found by scene path on every call, not by the hint field.
        GameObject.Find("Canvas/Panel/Hint").gameObject.SetActive(false);
    }

    void OnCloseMouth(){
        Singleton<FilterManager>.Instance.SwitchFilterSet(Singleton<FilterManager>.Instance.FilterInfosCloseMouth[Singleton<FilterManager>.Instance.CurrentSelectedInfo.FilterId],
    null, 1, false);
        GameObject.Find("Canvas/Panel/Hint").gameObject.SetActive(true);
    }

    private void OnChangeBlendImp(Texture2D blendTex, Texture2D vignetteTex)
    {
        if (blendTex == null)
        {
            Log.d("blend image load failed");
        }
        else
        {
            // The old texture is unloaded only when its name differs, so reapplying the same
            // texture does not unload the one being set. On a failed load the old texture stays.
            if (BlendView.material.mainTexture != null &&
                BlendView.material.mainTexture.name != blendTex.name)
            {
                Resources.UnloadAsset(BlendView.material.mainTexture);
            }
            BlendView.material.SetTexture("_MainTex", blendTex);
        }
        if (vignetteTex == null)
        {
            Log.d("vignette image load failed");
        }
        else
        {
            // The vignette uses the same unload rule as the blend texture, but on the _VignetteTex
            // slot.
            var texture = BlendView.material.GetTexture("_VignetteTex");
            if (texture != null && texture.name != vignetteTex.name)
            {
                Resources.UnloadAsset(texture);
            }
            BlendView.material.SetTexture("_VignetteTex", vignetteTex);
        }
    }

    private float BottomPanelHight
    {
        // The panel is 2.9 cells tall; a cell height of 100 gives 290.
        get { return m_CellSize.y * 2.9f; }
    }

    private float BottomPanelPosY
    {
        // The ad area height is added on top of the panel height.
        get { return BottomPanelHight + C.AdAreaHeight; }
    }

    public virtual void OnDestroy()
    {
        PluginManager.Instance.OnAdsRemoveHandler -= OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
    }

    public void OnCloseVideo(AdType adType)
    {
        if (adType == AdType.Video)
        {
            webCamTextureToMatHelper.Play();
        }
    }

    public void OnAdsShow(AdType adType)
    {
        if (adType == AdType.Video)
        {
            // Pauses the playing camera for the video ad; OnCloseVideo resumes it.
            if (webCamTextureToMatHelper.IsPlaying())
                webCamTextureToMatHelper.Pause();

            // The helper is initialised here if it has not been initialised yet.
            if (!webCamTextureToMatHelper.IsInited())
                webCamTextureToMatHelper.Init();
        }
    }

    protected override string GetSceneName()
    {
        return C.SELFIE_SCENE_NAME;
    }

    /// <summary>
    /// These are empty hooks for subclasses to override.
    /// </summary>
    protected virtual void KeepPos()
    {
    }

    protected virtual void OnBottomHide()
    {
    }

    protected virtual void OnBottomShow()
    {
    }
}
