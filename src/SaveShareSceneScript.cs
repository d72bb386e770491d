/*
 * Shows the result handed over in the scene data, either a texture loaded from a path or a video
 * file played through the media player. It offers save, share, redo, back and home buttons. Save
 * and share first set a callback on PluginManager.OnPermissionAction and then request permission.
 * The callback acts only when permission is granted, then clears itself. Sharing fills in the
 * subject and message and opens the share panel, whose mail and message handlers send the content
 * through the share plugin. Plugin result events open alert windows.
 */
using System.Linq;
using DG.Tweening;
using MiniJSON;
using Plugin_Ext;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using Debug = UnityEngine.Debug;

public class SaveShareSceneScript : SceneBaseScript
{
    public TMP_Text Title;
    public AdvancedButton OkBtn;
    public RawImage PhotoView;
    public DisplayUGUI VideoView;
    public AdvancedButton SaveBtn;
    public AdvancedButton ShareBtn;
    public AdvancedButton RephotoBtn;
    public RectTransform BottomSavePanel;
    public RectTransform SharePanel;
    /// <summary>
    /// lSubject and lMsg stay empty until share permission is granted. The mail and message
    /// handlers send them as they are.
    /// </summary>
    private string lMsg = string.Empty;
    private string lSubject = string.Empty;
    private string contentPath = string.Empty;
    /// <summary>
    /// Handlers from the latest granted share, kept so that the next share and OnDestroy can remove
    /// them.
    /// </summary>
    private System.Action m_OnShareFailed;
    private System.Action m_OnShareSuccessed;
    public AdvancedButton MsgButton;
    public AdvancedButton MailButton;
    public PanelScalar PanelScalarScript;
    public MediaPlayer VideoPlayer;
    private int frameWidth;
    private int frameHeight;
    private Texture2D videoFrameTexture;
    public override void Start()
    {
        SetSharePanelVisible(false);
        base.Start();
        // Lifts the bottom panel by C.AdAreaHeight.
        BottomSavePanel.anchoredPosition = new Vector2(0,C.AdAreaHeight);
        BackBtn.AddOnClickAction(() =>
        {
            if (m_SceneData.BackSceneName == C.PHOTO_EDIT_SCENE)
            {
            }
            Singleton<GameMgr>.Instance.LoadScene(m_SceneData.BackSceneName);
        });
        
        Title.text = m_SceneData.SceneTitle;
        OkBtn.AddOnClickAction(() =>
        {
            LoadingSceneScript.DELAY_TIME = 3.5F;//返回Loading的时间
            LoadingSceneScript.SCENE_NAME = C.HOME_SCENE_NAME;
            Singleton<GameMgr>.Instance.LoadScene(C.LOADING_SCENE_NAME);
        });
        var height = PanelScalarScript.rectTransform.rect.height;
        float width = 0;
        switch (m_SceneData.ContentType)
        {
            case ContentType.Texture:
                // Redo returns to the comic scene when the content came from there, passing this
                // scene's name to LoadSceneAsync. Any other texture source redoes in the selfie
                // scene.
                if(m_SceneData.BackSceneName == C.COMIC_SCENE_NAME)
                {
                    RephotoBtn.sprite = SpriteManager.GetSprite("RePlay");
                    RephotoBtn.AddOnClickAction(() =>
                    {
                        Singleton<GameMgr>.Instance.LoadSceneAsync(C.COMIC_SCENE_NAME, C.SAVE_AND_SHARE_SCENE);
                    });
                }
                else
                {
                    RephotoBtn.sprite = SpriteManager.GetSprite("RePhoto");
                    RephotoBtn.AddOnClickAction(() =>
                    {
                        Singleton<GameMgr>.Instance.LoadScene(C.SELFIE_SCENE_NAME);
                    });
                }
                PhotoView.gameObject.SetActive(true);
                PhotoView.texture = TextureUtils.LoadFromPath(m_SceneData.SceneContent);

                // Fits the texture to the PanelScalar rect's height. A 1080x1920 texture at height
                // 1600 gets a width of 900.
                width = PhotoView.texture.width * height / PhotoView.texture.height;
                PhotoView.rectTransform.sizeDelta = new Vector2(width, height);
                break;
            case ContentType.Video:
                RephotoBtn.sprite = SpriteManager.GetSprite("rerecording");
                RephotoBtn.AddOnClickAction(() =>
                {
                    Singleton<GameMgr>.Instance.LoadScene(C.VIDEO_SCENE_NAME);
                });
                VideoView.gameObject.SetActive(true);
                PlayVideo(m_SceneData.SceneContent);
                break;
        }

        SaveBtn.AddOnClickAction(() =>
        {
            PluginManager.Instance.OnPermissionAction = (bool value , string type) => {
                if(value){
                    // Photos are re-encoded as JPG from the displayed texture. Videos are saved
                    // from the file path in SceneContent, and an empty path saves nothing.
                    switch (m_SceneData.ContentType) {
                    case ContentType.Texture:
                        if(PhotoView.texture != null)
                        {
                            Texture2D photoViewTexture = PhotoView.texture as Texture2D;
                            byte[] bytes = photoViewTexture.EncodeToJPG();
                            PluginManager.Instance.sharePlugin.SaveImage("Rainbow Lens Selfie", bytes, bytes.Length);
                        }
                        break;
                    case ContentType.Video:
                        if(!string.IsNullOrEmpty(m_SceneData.SceneContent))
                        {
                            Plugin_Ext.PluginManager.Instance.sharePlugin.SaveVideo(m_SceneData.SceneContent, "Rainbow Lens Selfie");
                        }
                        break;
                    }
                }else if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    OnImageSaveFailed();
                }
                // Clearing the callback makes it run once per permission request.
                PluginManager.Instance.OnPermissionAction = null;
            };
            PluginManager.Instance.RequestPermission();
        });
        ShareBtn.AddOnClickAction(() =>
        {
            PluginManager.Instance.OnPermissionAction = (bool value , string type) => {
                if(value)
                {
                    lSubject = "Check out my summer party look !";
                    contentPath = m_SceneData.SceneContent;
                    lMsg = "Hey, my friend. I just took a selfie with the new & hot app, Pet Animal - Selfie Lense Camera from @Sample Studio. I love it! What do you think?";
                    // These handlers replace the ones an earlier share added and are removed in
                    // OnDestroy. They are in addition to the handlers subscribed in Start.
                    PluginManager.Instance.OnShareDidFailed -= m_OnShareFailed;
                    PluginManager.Instance.OnShareDidSuccessed -= m_OnShareSuccessed;
                    PluginManager.Instance.OnShareDidFailed += m_OnShareFailed = () => {
                        Log.d("share failed");
                    };
                    PluginManager.Instance.OnShareDidSuccessed += m_OnShareSuccessed = () => {
                        Log.d("share succeed");
                        AlertWindow alert = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
                        alert.SetText("Shared succeed!");
                    };
                    // This is the only place the panel is shown, so the mail and message handlers
                    // always see the subject and message set above.
                    SetSharePanelVisible(true);
                }
                PluginManager.Instance.OnPermissionAction = null;
            };
            PluginManager.Instance.RequestPermission();
        });
        // Nothing in this class shows the message button again, so the mail button is the only
        // share button that can be reached.
        MsgButton.gameObject.SetActive(false);

        MsgButton.AddOnClickAction(OnMsgBtn);
        MailButton.AddOnClickAction(OnEmailBtn);

        // These handlers are removed in OnDestroy.
        PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
        PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSucceed;
        PluginManager.Instance.OnShareDidSuccessed += OnShareSuccessed;
        PluginManager.Instance.OnShareDidFailed += OnShareFailed;
        // Gives the share plugin this GameObject's name. OnSaveVideoSuccessed and
        // OnSaveVideoFailed are public, but nothing in this class subscribes them.
        Plugin_Ext.PluginManager.Instance.sharePlugin.SetGameObjectNameForVideo(gameObject.name);
    }

    /// <summary>
    /// Closes the share panel, then sends a photo as JPG bytes or a video by its file path to the
    /// plugin's email share. Only Android and iPhone send anything, and both make the same call.
    /// </summary>
    private void OnEmailBtn()
    {
        SetSharePanelVisible(false);
        if (m_SceneData.ContentType == ContentType.Texture)
        {            
            if (Application.platform == RuntimePlatform.Android)
            {
                Texture2D photoViewTexture = PhotoView.texture as Texture2D;
                byte[] bytes = photoViewTexture.EncodeToJPG();
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareToEmail(lSubject,lMsg,bytes);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Texture2D photoViewTexture = PhotoView.texture as Texture2D;
                byte[] bytes = photoViewTexture.EncodeToJPG();
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareToEmail(lSubject,lMsg,bytes);
            }            
        }
        else if(m_SceneData.ContentType == ContentType.Video)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareVideoToEmail(lSubject,lMsg,m_SceneData.SceneContent);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareVideoToEmail(lSubject,lMsg,m_SceneData.SceneContent);
            }
        }
    }

    /// <summary>
    /// Same flow as OnEmailBtn without a subject, sending to the plugin's message share; the panel
    /// closes after the call.
    /// </summary>
    private void OnMsgBtn()
    {
        if (m_SceneData.ContentType == ContentType.Texture)
        {            
            if (Application.platform == RuntimePlatform.Android)
            {
                Texture2D photoViewTexture = PhotoView.texture as Texture2D;
                byte[] bytes = photoViewTexture.EncodeToJPG();
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareToMessage(lMsg,bytes);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Texture2D photoViewTexture = PhotoView.texture as Texture2D;
                byte[] bytes = photoViewTexture.EncodeToJPG();
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareToMessage(lMsg,bytes);
            }            
        }
        else if(m_SceneData.ContentType == ContentType.Video)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareVideoToMessage(lMsg,m_SceneData.SceneContent);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Plugin_Ext.PluginManager.Instance.sharePlugin.ShareVideoToMessage(lMsg,m_SceneData.SceneContent);
            }
        }
        SetSharePanelVisible(false);
    }

    /// <summary>
    /// The share panel is never visible at the same time as the OK and Back buttons.
    /// </summary>
    private void SetSharePanelVisible(bool isVisible)
    {
        SharePanel.gameObject.SetActive(isVisible);
        OkBtn.gameObject.SetActive(!isVisible);
        BackBtn.gameObject.SetActive(!isVisible);
    }

    private void Update()
    {
        // Closes the open share panel on any touch or left mouse press that
        // UGUIUtils.CheckMouseOnUGUI does not report as over UI.
        if (SharePanel.gameObject.activeSelf && !UGUIUtils.CheckMouseOnUGUI())
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                SetSharePanelVisible(false);
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the plugin events. Clears the content path and the permission callback
    /// only when a texture was shown.
    /// </summary>
    void OnDestroy()
    {
        PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
        PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSucceed;
        PluginManager.Instance.OnShareDidSuccessed -= OnShareSuccessed;
        PluginManager.Instance.OnShareDidFailed -= OnShareFailed;
        // Removing a null delegate leaves an event unchanged, so these lines work even when no
        // share was ever granted.
        PluginManager.Instance.OnShareDidFailed -= m_OnShareFailed;
        PluginManager.Instance.OnShareDidSuccessed -= m_OnShareSuccessed;
        if (PhotoView && PhotoView.mainTexture)
        {
            Destroy(PhotoView.mainTexture);
            m_SceneData.SceneContent = string.Empty;
            PluginManager.Instance.OnPermissionAction = null;
        }
    }
    /// <summary>
    /// Failure alerts set WindowDuration to 2.4; success alerts keep the window's default.
    /// </summary>
    private void OnImageSaveFailed()
    {
        AlertWindow alert = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        alert.WindowDuration = 2.4f;
        alert.SetText("Photo save to album failed, please check permission to access your photo library!");
    }

    public void OnImageSaveSucceed()
    {
        AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        confirmWindow.SetText("Photo saved into album!");
    }

    public void OnShareSuccessed()
    {        
        AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        confirmWindow.SetText("Share Success!");
    }

    public void OnShareFailed()
    {
        AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        confirmWindow.WindowDuration = 2.4f;
        confirmWindow.SetText("Share Failed!");
    }

    public void OnSaveVideoSuccessed()
    {
        AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        confirmWindow.SetText("Video saved to album!");
    }

    public void OnSaveVideoFailed()
    {
        AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
            WindowAnimationType.ScaleFromCenter);
        confirmWindow.WindowDuration = 2.4f;
        confirmWindow.SetText("Video save to album failed, please check permission to access your photo library!");
    }

    /// <summary>
    /// Opens videoPath as an absolute path or URL. If opening fails, an alert is shown and Play is
    /// not called.
    /// </summary>
    private void PlayVideo(string videoPath)
    {
        bool open = VideoPlayer.OpenVideoFromFile( MediaPlayer.FileLocation.AbsolutePathOrURL,
                        videoPath,
                        true );
        if( !open )
        {
            AlertWindow confirmWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME,
                WindowAnimationType.ScaleFromCenter);
            confirmWindow.SetText("Could not encode video on this phone hardware!");        
            return;
        }
        VideoPlayer.Play();
    }
    /// <summary>
    /// Must match the key PhotoEditSceneScript stores the scene data under before loading this
    /// scene.
    /// </summary>
    protected override string GetSceneName()
    {
        return C.SAVE_AND_SHARE_SCENE;
    }
}
