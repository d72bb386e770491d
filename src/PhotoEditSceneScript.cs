/*
 * Runs the photo or make-up editing screen. It loads the photo whose path the previous scene
 * stored in the scene data and sizes the photo view, frame mask and sticker panel to the screen.
 * It then fills each sticker page with DecalManager entries and makes itself the owner of every
 * icon. Sticker icons call back into SetFrame to show or clear a frame, and GlobalTouch.SetArea
 * keeps the touch area above the bottom panel. Pressing OK hides the UI, captures the masked photo
 * as a named texture and hands that name to the save-and-share scene as its content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// 编辑界面脚本
/// </summary>
public class PhotoEditSceneScript : SceneBaseScript
{
    public RawImage PhotoFrame;
    public Mask PhotoMask;
    public RectTransform PhotoArea;
    /// <summary>
    /// Sorted by GameObject name in Start. A page's index in this array picks its slice of
    /// DecalInfos, so page names must sort in page order; with default string ordering "Page10"
    /// sorts before "Page2".
    /// </summary>
    private StickerPageScript[] stickerPageScripts;
    private ScrollSnapRect ScrollSnapRect;
    private Texture2D EditResult;
    private Texture2D PhotoResult;
    /// <summary>
    /// Holds the cell size returned by the last page's ReLayout. Every page is given the same width
    /// before ReLayout runs.
    /// </summary>
    private Vector2 m_CellSize;
    public RectTransform HeaderPart;
    public RectTransform BottomStickerPart;
    public RawImage PhotoView;
    public RectTransform EditAreaPanel;
    public Button OkBtn;
    public GlobalTouch GlobalTouchScript;
    public TMP_Text title;

    public override void Start()
    {
        base.Start();
        title.raycastTarget = false;
        // Any edit type other than MakeUp shows "Edit".
        if (Singleton<EditManager>.Instance.current_EditType == EditType.MakeUp)
        {
            title.SetText("Make Up");
        }
        else
        {
            title.SetText("Edit");
        }

        GlobalTouch.SetEnable(true);
        ControlPanel.SetEnable(true);
        BackBtn.AddOnClickAction(() =>
        {
            Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            // Returning home goes through the loading scene, which gets its delay and target scene
            // through static fields. Any other back target is loaded directly.
            if (m_SceneData.BackSceneName == C.HOME_SCENE_NAME)
            {
                LoadingSceneScript.DELAY_TIME = 3.5F;//返回Loading的时间
                LoadingSceneScript.SCENE_NAME = m_SceneData.BackSceneName;
                Singleton<GameMgr>.Instance.LoadScene(C.LOADING_SCENE_NAME);
                return;
            }
            else
                Singleton<GameMgr>.Instance.LoadScene(m_SceneData.BackSceneName);
        });
        if (OkBtn)
        {
            OkBtn.RemoveAllAndAddOnClickAction(OnClickOkBtn);
        }

        // EditAreaPanel becomes the decal root before any sticker icon is wired up below.
        Singleton<DecalManager>.Instance.DecalRoot = EditAreaPanel;
        ScrollSnapRect = FindObjectOfType<ScrollSnapRect>();
        if (stickerPageScripts == null)
            stickerPageScripts = FindObjectsOfType<StickerPageScript>().OrderBy(t => t.name).ToArray();
        // SceneContent holds a file path here. OnDestroy destroys the loaded texture through
        // PhotoView.mainTexture.
        PhotoResult = TextureUtils.LoadFromPath(m_SceneData.SceneContent);
        PhotoView.texture = PhotoResult;
        float height = PanelScalar.ScreenSize.y;
        // Keeps the photo's aspect ratio at full screen height. For example, a 1080x1440 photo on
        // a screen 1920 high gives a width of 1440.
        float width = (((float)PhotoResult.width) / PhotoResult.height) * height;
        // The view stays hidden until the queued layout step has sized it and the sticker pages.
        PhotoView.gameObject.SetActive(false);
        Singleton<CoroutineManager>.Instance.DoAction(CoroutineRunner.ActionOneByOne(new List<Action>()
        {
            () =>
            {

            },
            () =>
            {
                PhotoView.rectTransform.sizeDelta = new Vector2(width, height);
                // The mask takes the smallest of the photo width, the PhotoArea width and the
                // screen width. With a photo 1440 wide, an area 1000 wide and a screen 1080 wide,
                // the mask is 1000 wide.
                var maskWidth = width > PhotoArea.rect.width ? PhotoArea.rect.width : width;
                maskWidth = Mathf.Min(maskWidth, PanelScalar.ScreenSize.x);
                PhotoMask.rectTransform.sizeDelta = new Vector2(maskWidth, height);
                Debug.Log(("viewport:" + ScrollSnapRect.TargetScroll.viewport.rect.size));
                for (int i = 0; i < stickerPageScripts.Length; i++)
                {
                    var script = stickerPageScripts[i];
                    // Every page gets the screen width less 348, so ReLayout yields the same cells
                    // whenever the pages share grid spacing.
                    script.rectTransform.sizeDelta = new Vector2(PanelScalar.ScreenSize.x - 348, 0);
                    m_CellSize = script.ReLayout();
                    for (int j = 0; j < script.Items.Length; j++)
                    {
                        var icon = script.Items[j];
                        // Each page reads StickerCount (8) consecutive DecalInfos entries, and
                        // photo editing skips the first MakeUpStickerCount (48). For page 1, item
                        // 3, photo edit reads entry 8+48+3 = 59 and make-up reads 8+3 = 11. A page
                        // with more than 8 items reads into the next page's entries.
                        if (Singleton<EditManager>.Instance.current_EditType == EditType.PhotoEdit)
                        {
                            icon.SetDecalInfo(Singleton<DecalManager>.Instance.DecalInfos[i * StickerPageScript.StickerCount + StickerPageScript.MakeUpStickerCount + j]);
                        }
                        else
                        {
                            icon.SetDecalInfo(Singleton<DecalManager>.Instance.DecalInfos[i * StickerPageScript.StickerCount + j]);
                        }

                        icon.SetOwner(this);
                    }
                }
                // The panel is 2.8 cells high and sits C.AdAreaHeight above the bottom; cells 200
                // high give a panel 560 high. panelY is kept in posy and given to GlobalTouch as a
                // fraction of the screen height.
                var panelHeight = 2.8f * m_CellSize.y;
                var panelY = panelHeight + C.AdAreaHeight;
                BottomStickerPart.sizeDelta = new Vector2(BottomStickerPart.sizeDelta.x, panelHeight);
                BottomStickerPart.anchoredPosition = new Vector2(0, panelY);
                BottomPanelManager._instance.SetOriginalYPos(panelY);
                posy = panelY;
                GlobalTouch.SetArea(panelY / PanelScalar.ScreenSize.y);
                ScrollSnapRect.Init();
                // OnDestroy removes these ad handlers. In C#, removing a handler that was never
                // added does nothing, so closing the scene before this step is harmless.
                PluginManager.Instance.OnAdsRemoveHandler += OnCloseVideo;
                PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
                Singleton<AudioManager>.Instance.PlaySound(C.HOME_BGM, AudioManager.SoundType.BackgroundMusic, true);
                PhotoView.gameObject.SetActive(true);
            }
        }));
    }
    float posy = 0;

    /// <summary>
    /// When isUp is true, restores the touch-area fraction saved during layout; otherwise sets it
    /// to 0. Before the layout step posy is 0, so both cases give 0.
    /// </summary>
    public void SetEditPanel(bool isUp)
    {
        if (isUp)
        {
            GlobalTouch.SetArea(posy / PanelScalar.ScreenSize.y);
        }
        else
        {
            GlobalTouch.SetArea(0);
        }
    }

    private void Update()
    {
        // The global touch handler runs only while ControlPanel reports a selected item. It keeps
        // its state when either reference is missing.
        if (GlobalTouchScript && ControlPanel.Instance)
        {
            GlobalTouchScript.enabled = ControlPanel.Instance == null ? false : ControlPanel.Instance.IsSelectOne;
        }
    }

    private void OnClickOkBtn()
    {
        Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
        var texname = C.GetTextureName(C.TEX_KEY_PHOTO_WITH_STICKER);
        // The steps run in this order: deselect and hide the header and sticker panel so they stay
        // out of the capture, take the screenshot, then open the save scene.
        Singleton<CoroutineManager>.Instance.DoAction(CoroutineRunner.ActionOneByOne(new List<Action>()
        {
            () =>
            {
                ControlPanel.Instance.SelectOne(null);
                HeaderPart.gameObject.SetActive(false);
                BottomStickerPart.gameObject.SetActive(false);
            },
            () =>
            {
                var source = PhotoMask.rectTransform.RectTransformToScreenSpace();
                // y becomes Screen.height minus the rect's y and height. On a screen 1920 high, a
                // rect at y 300 with height 1000 gives y 620.
                var rect = new Rect(source.x, Screen.height - source.y - source.height, source.width, source.height);
                Debug.Log(rect);
                // The capture is stored under texname, the same name the save scene loads from
                // SceneContent.
                Screenshot.ShotByRect(rect, texname, t =>
                {
                    EditResult = t;
                }, TextureFormat.RGB24, Screenshot.ScreenShotImageType.PNG);
            },
            () =>
            {
                // Stores the data under the key that SaveShareSceneScript.GetSceneName returns,
                // with this scene as the back target.
                Singleton<GameMgr>.Instance.SetSceneData(C.SAVE_AND_SHARE_SCENE,
                    new SceneData()
                    {
                        ContentType = ContentType.Texture,
                        SceneTitle = "Save",
                        BackSceneName = C.PHOTO_EDIT_SCENE,
                        SceneContent = texname
                    });
                Singleton<GameMgr>.Instance.LoadScene(C.SAVE_AND_SHARE_SCENE);
            }
        }));
    }

    private void OnBackToSelfieScene()
    {
        Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
        Singleton<GameMgr>.Instance.LoadScene(C.SELFIE_SCENE_NAME);
    }

    private void SetActionForButton(Button btn, Action action)
    {
        if (btn)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(action.Invoke);
        }
    }

    /// <summary>
    /// Sticker icons call this with a frame texture, or with null to remove the frame. The old
    /// frame texture is destroyed first, so this view owns any texture passed in. A frame takes the
    /// PhotoArea height at its own aspect ratio, and the mask narrows to the smallest of the frame,
    /// photo view and screen widths. With null, the mask returns to the photo view's size.
    /// </summary>
    public void SetFrame(Texture2D tex)
    {
        Debug.Log(("viewport1:" + ScrollSnapRect.TargetScroll.viewport.rect.size));
        if (PhotoFrame.texture != null)
        {
            DestroyObject(PhotoFrame.texture);
        }

        if (tex == null)
        {
            PhotoFrame.color = Color.clear;
            PhotoMask.rectTransform.sizeDelta = PhotoView.rectTransform.rect.size;
            return;
        }

        PhotoFrame.color = Color.white;
        PhotoFrame.name = tex.name;
        PhotoFrame.texture = tex;
        var height = PhotoArea.rect.height;
        var width = (((float)tex.width) / tex.height) * height;
        PhotoFrame.rectTransform.sizeDelta = new Vector2(width, height);

        if (width > PhotoView.rectTransform.rect.width)
        {
            width = PhotoView.rectTransform.rect.width;
        }

        width = Mathf.Min(width, PanelScalar.ScreenSize.x);
        PhotoMask.rectTransform.sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// base.Start fetches the scene data by this key, so it must match the key the previous scene
    /// used for the current edit type.
    /// </summary>
    protected override string GetSceneName()
    {
        if (Singleton<EditManager>.Instance.current_EditType == EditType.PhotoEdit)
        {
            return C.PHOTO_EDIT_SCENE;
        }
        else
        {
            return C.MAKEUP_EDIT_SCENE_NAME;
        }
    }

    void OnDestroy()
    {
        PluginManager.Instance.OnAdsRemoveHandler -= OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
        if (PhotoView && PhotoView.mainTexture)
            Destroy(PhotoView.mainTexture);
    }

    public void OnCloseVideo(AdType adType)
    {
        if (adType == AdType.ADREWARDEDVIDEO)
        {
        }
    }

    public void OnAdsShow(AdType adType)
    {
        Debug.Log("video ad play!!!" + adType);
        if (adType == AdType.ADREWARDEDVIDEO)
        {
        }
    }
}
