/*
 * Selfie camera scene that wires its buttons inside the OnInitDone callback, which it assigns
 * before calling base.Start(). The shutter captures the screen, writes it as a PNG to the photo
 * texture path, and hands that path to the photo-edit or make-up scene depending on the current
 * edit type. The record button goes to the video scene through the loading scene, and the album
 * button opens the image picker.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SelfieSceneScript : FilterCameraSceneScript
{
    public AdvancedButton takePhotoBtn;
    public Button AlbumBtn;
    public Button recordBtn;

    public RectTransform Kacha;

    public override void Start()
    {
        Debug.Log("on start");
        OnInitDone = () =>
        {
            takePhotoBtn.AddOnClickAction(() =>
            {
                Rect rec = new Rect(0, 0, Screen.width, Screen.height);
                Singleton<AudioManager>.Instance.PlaySound(C.AUDIO_BUTTON_CAMERA);
                // Kacha stays visible while the capture is pending and is hidden once the PNG has
                // been written.
                Kacha.gameObject.SetActive(true);
                GrabFaceScript grabFace = Camera.main.GetComponent<GrabFaceScript>();

                // The ready handler is attached before TakeScreenshot is called, so it is already
                // subscribed when the screenshot becomes ready.
                grabFace.ScreenReadyEvent += () =>
                {
                    byte[] bytes = grabFace.screenshot.EncodeToPNG();
                    string textureName = C.GetTextureName(C.TEX_KEY_PHOTO);
                    Log.d("Save to:" + textureName);
                    File.WriteAllBytes(textureName, bytes);
                    Kacha.gameObject.SetActive(false);

                    // PhotoEdit opens the photo editor titled Edit, and any other edit type opens
                    // the make-up editor. Both branches set the selfie scene as the back target,
                    // pass the saved file path as content and stop the background music.
                    if (Singleton<EditManager>.Instance.current_EditType == EditType.PhotoEdit)
                    {
                        Singleton<GameMgr>.Instance.SetSceneData(C.PHOTO_EDIT_SCENE,
                            new SceneData() { ContentType = ContentType.Texture, SceneTitle = "Edit", BackSceneName = C.SELFIE_SCENE_NAME, SceneContent = textureName });
                        Singleton<GameMgr>.Instance.LoadScene(C.PHOTO_EDIT_SCENE);
                        Singleton<AudioManager>.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                    }
                    else
                    {
                        Singleton<GameMgr>.Instance.SetSceneData(C.MAKEUP_EDIT_SCENE_NAME,
                            new SceneData() { ContentType = ContentType.Texture, SceneTitle = "Make Up", BackSceneName = C.SELFIE_SCENE_NAME, SceneContent = textureName });
                        Singleton<GameMgr>.Instance.LoadScene(C.MAKEUP_EDIT_SCENE_NAME);
                        Singleton<AudioManager>.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                    }
                };
                grabFace.TakeScreenshot(rec);
                Log.d(rec + "  Screen " + Screen.width + "   " + Screen.height);
            });


            // In make-up mode the album button is hidden, so the image picker cannot be opened
            // from this scene.
            if (Singleton<EditManager>.Instance.current_EditType == EditType.MakeUp)
            {
                AlbumBtn.gameObject.SetActive(false);
            }

            // Existing listeners are removed before the new one is added. The handler stores the
            // video scene name and delay in static fields on LoadingSceneScript, then loads the
            // loading scene.
            recordBtn.RemoveAllAndAddOnClickAction(() =>
            {
                Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK);
                LoadingSceneScript.SCENE_NAME = C.VIDEO_SCENE_NAME;
                LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                Singleton<GameMgr>.Instance.LoadScene(C.LOADING_SCENE_NAME);
            });

            AlbumBtn.AddOnClickAction(() =>
            {
                Singleton<AudioManager>.Instance.PlaySound(C.BTN_FUNCTION_CLICK);
                Singleton<ImagePickerUtils>.Instance.PickOneImage();
            });
            // When ads were removed by purchase, the shutter sits 200 units lower (-857 instead of
            // -657).
            if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                takePhotoBtn.rectTransform.anchoredPosition = new Vector2(0, -857);
            }
            else
            {
                takePhotoBtn.rectTransform.anchoredPosition = new Vector2(0, -657);
            }
            // Example: a cell size of 100 by 100 gives a shutter of 135 by 135.
            takePhotoBtn.GetComponent<RectTransform>().sizeDelta = m_CellSize * 1.35f;
        };
        base.Start();
    }


    private void Update()
    {
        // While ads are removed, every frame pins the shutter at y -877, which replaces the -857
        // set during init.
        if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            takePhotoBtn.rectTransform.anchoredPosition = new Vector2(0, -877);
        }
    }

    protected override string GetSceneName()
    {
        return C.SELFIE_SCENE_NAME;
    }
}
