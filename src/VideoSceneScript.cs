using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoSceneScript : FilterCameraSceneScript
{
    public Button takePhotoBtn;
    public AdvancedButton recordVideoBtn;
    public Button stopVideoBtn;
    public Image RecordProgress;

    public iVidCapPro vr;
    public AndroidVideoCapture capture;

    public Image BottomPanelBG;
    public RectTransform FilterPart;

    private bool m_IsSaveVideo;

    private string video_full_path = string.Empty;

    private bool m_IsStopped = true;
    private string m_VideoPath = string.Empty;

    void Awake()
    {
    }

    public override void Start()
    {
        OnInitDone = () =>
        {
            recordVideoBtn.AddOnClickAction(() =>
            {
                OnClickRecordBtn();
            });

            takePhotoBtn.onClick.AddListener(() =>
            {
                Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK);
                LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                LoadingSceneScript.SCENE_NAME = C.SELFIE_SCENE_NAME;
                Singleton<GameMgr>.Instance.LoadScene(C.LOADING_SCENE_NAME);
            });
            stopVideoBtn.onClick.AddListener(() =>
            {

                m_IsStopped = true;
                Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK);
                OnStopRecord(false);
                recordVideoBtn.AddOnClickAction(() =>
                {
                    OnClickRecordBtn();
                });
            });
            if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                recordVideoBtn.rectTransform.anchoredPosition = new Vector2(0, -877);
            }
            else
            {
                recordVideoBtn.rectTransform.anchoredPosition = new Vector2(0, -677);
            }
            recordVideoBtn.GetComponent<RectTransform>().sizeDelta = m_CellSize * 1.35f;
        };
        base.Start();
    }


    void OnClickRecordBtn()
    {
        AudioClip audioClip = Resources.Load<AudioClip>(C.SFX_RECORD_START);
        Singleton<AudioManager>.Instance.PlaySound(C.SFX_RECORD_START);
        takePhotoBtn.gameObject.SetActive(false);
        stopVideoBtn.gameObject.SetActive(true);
        recordVideoBtn.sprite = SpriteManager.GetSprite("Video_State");
        RecordProgress.gameObject.SetActive(true);
        BottomPanelBG.color = Color.clear;
        FilterPart.gameObject.SetActive(false);
        RecordProgress.fillAmount = 0;
        Debug.Log("start record");
        m_IsStopped = false;
        StartCoroutine(DoRecordVideo());
        recordVideoBtn.AddOnClickAction(() =>
        {
            m_IsStopped = true;
            OnStopRecord();
            recordVideoBtn.AddOnClickAction(() =>
            {
                OnClickRecordBtn();
            });
        });
        Singleton<CoroutineManager>.Instance.DoActionWithDelay(()=> {
            if (m_IsStopped)
            {
                return;
            }
            video_full_path = C.GetVideoFilePath();
            capture.StartCapturing(C.VIDEO_WIDTH / 2, C.VIDEO_HEIGHT / 2, C.VIDEO_FRAME_RATE, C.VIDEO_BITRATE, video_full_path);
        }, audioClip.length);
    }

    IEnumerator DoRecordVideo()
    {
        while (RecordProgress.fillAmount < 1 && !m_IsStopped)
        {
            RecordProgress.fillAmount += Time.unscaledDeltaTime / C.RECORD_DURATION;
            yield return null;
        }
        if (RecordProgress.fillAmount >= 1)
        {
            m_IsStopped = true;
            OnStopRecord();
            recordVideoBtn.AddOnClickAction(() =>
            {
                OnClickRecordBtn();
            });
        }
    }

    void OnStopRecord(bool isSave = true)
    {
        if (isSave)
        {
            Singleton<AudioManager>.Instance.PlaySound(C.SFX_RECORD_STOP);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySound(C.BTN_CANCEL);
        }
        BottomPanelBG.color = new Color32(255, 255, 255, 177);
        FilterPart.gameObject.SetActive(true);
        RecordProgress.gameObject.SetActive(false);
        stopVideoBtn.gameObject.SetActive(false);
        takePhotoBtn.gameObject.SetActive(true);
        recordVideoBtn.sprite = SpriteManager.GetSprite("ShotBtn_record");
        string videoPath = string.Empty;
#if UNITY_IPHONE && !UNITY_EDITOR
        VideoRecorderiOS.Instance.IsSaveVideo = isSave;
        videoPath = VideoRecorderiOS.Instance.StopRecording();
#elif UNITY_ANDROID && !UNITY_EDITOR
        videoPath = video_full_path;
        capture.StopCapturing();
#endif
        m_IsSaveVideo = isSave;
        m_VideoPath = videoPath;

        Singleton<CoroutineManager>.Instance.DoActionWithDelay(OnVideoSaveFinished,2);
    }

    void OnVideoSaveFinished()
    {

        Debug.Log("Save Video");

        if (m_IsSaveVideo)
        {
            Singleton<GameMgr>.Instance.SetSceneData(C.SAVE_AND_SHARE_SCENE,
            new SceneData() { SceneTitle = "Save", BackSceneName = C.VIDEO_SCENE_NAME, NextSceneName = C.HOME_SCENE_NAME, SceneContent = m_VideoPath, ContentType = ContentType.Video });
            Singleton<GameMgr>.Instance.LoadScene(C.SAVE_AND_SHARE_SCENE);
        }
    }

    void OnVideoSaveError(iVidCapPro.SessionStatusCode status)
    {
        Debug.Log(status);
    }

    protected override string GetSceneName()
    {
        return C.VIDEO_SCENE_NAME;
    }
}
