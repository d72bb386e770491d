// Tests of recording in the Video scene, and the Save & Share scene for photos and videos.
using System;
using System.Collections.Generic;
using System.IO;
using Plugin_Ext;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class VideoShareTests
{
    /// <summary>
    /// Collects the name of every scene loaded during a test, in order. Tests can then prove a
    /// scene was never loaded, even if the active scene has changed since.
    /// </summary>
    readonly List<string> loaded = new List<string>();

    public VideoShareTests()
    {
        // xUnit makes a new instance for each test, so the kit is reset before every test.
        TestKit.Reset();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
    }

    /// <summary>
    /// Both save tests expect exactly one file in this folder. The refused-permission test expects
    /// the folder not to exist at all.
    /// </summary>
    static string Album => Path.Combine(Application.persistentDataPath, "Rainbow Lens Selfie");

    /// <summary>
    /// Gives null when no AlertWindow exists, so asserting null means no alert was opened.
    /// </summary>
    static string AlertText => UnityEngine.Object.FindObjectOfType<AlertWindow>()?.msgText.text;

    static void Click(Component button, float wait = 0.5f)
    {
        // Presses the button, then lets wait seconds run so the handlers and any timed steps can
        // take place.
        TestKit.Click(button.GetComponent<Button>());
        StandIn.Run(wait);
    }

    // The Video scene as it holds its objects: the main camera, the camera quad (with its WebCamTextureScene) and the
    // blend view with their materials, a page of five filter icons in a ScrollSnapRect under the filter part, the
    // bottom panel's manager; the stop button and the progress hidden.
    static VideoSceneScript OpenVideo()
    {
        // Assigned inside the builder that LoadScene runs. It is returned only after 0.6 seconds
        // have run in the loaded scene.
        VideoSceneScript v = null;
        TestKit.LoadScene(C.VIDEO_SCENE_NAME, () =>
        {
            new GameObject("Main Camera", typeof(Camera));
            v = TestKit.Make<VideoSceneScript>(TestKit.Canvas());
            v.PhotoQuadMesh.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            v.BlendView.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
            var cam = v.PhotoQuadMesh.gameObject.AddComponent<WebCamTextureScene>();
            // The camera's tracked overlay is the Video scene's own decorate parts.
            cam.trackedMeshOverlay = v.DecoratePartPrefabs;
            TestKit.Fill(cam);
            v.BottomPanel.gameObject.AddComponent<BottomPanelManager>();
            var scroll = TestKit.Make<ScrollRect>(v.FilterPart, "Filters", false);
            scroll.gameObject.AddComponent<ScrollSnapRect>();
            scroll.viewport = scroll.GetComponent<RectTransform>();
            scroll.content = TestKit.Make<RectTransform>(scroll.transform, "Content");
            scroll.content.gameObject.SetActive(true);
            var page = TestKit.Make<FilterSetScript>(scroll.content, "Page0", false);
            page.gameObject.AddComponent<GridLayoutGroup>();
            // One page with FilterCount icons. Each icon has children named selectIcon and
            // lockIcon.
            page.Items = new FilterIconScript[FilterSetScript.FilterCount];
            for (int i = 0; i < page.Items.Length; i++)
            {
                var icon = new GameObject("Icon" + i, typeof(RectTransform), typeof(Image), typeof(Button));
                icon.transform.SetParent(page.transform, false);
                new GameObject("selectIcon", typeof(RectTransform), typeof(Image)).transform.SetParent(icon.transform, false);
                new GameObject("lockIcon", typeof(RectTransform), typeof(Image)).transform.SetParent(icon.transform, false);
                page.Items[i] = icon.AddComponent<FilterIconScript>();
            }
            // The page and the scroll view are switched on only after Items holds every icon.
            page.gameObject.SetActive(true);
            scroll.gameObject.SetActive(true);
            // These start hidden, so the tests' activeSelf checks show only what recording
            // switches on.
            v.stopVideoBtn.gameObject.SetActive(false);
            v.RecordProgress.gameObject.SetActive(false);
            v.gameObject.SetActive(true);
        });
        StandIn.Run(0.6f);
        return v;
    }

    /// <summary>
    /// The name of the clip last set on the effects source. The tests compare it with "record_stop"
    /// and "cancel".
    /// </summary>
    static string Sfx => AudioManager.Instance.SFXAudioSource.clip.name;

    [Fact]
    public void RecordingStopsBy15SecondsAndOpensSaveAndShareTwoSecondsLater()
    {
        VideoSceneScript v = OpenVideo();
        // One click shows the stop button and hides the photo button and filters. After 0.6
        // seconds the capture has still not started, because the start sound is still playing.
        Click(v.recordVideoBtn, 0.6f);
        Assert.True(v.stopVideoBtn.gameObject.activeSelf);
        Assert.False(v.takePhotoBtn.gameObject.activeSelf);
        Assert.False(v.FilterPart.gameObject.activeSelf);
        Assert.Null(v.capture.CapturePath);
        // At 1.7 seconds after the click the capture has begun and has a path. Later checks
        // compare against this same path.
        StandIn.Run(1.1f);
        string file = v.capture.CapturePath;
        Assert.NotNull(file);
        // At 15.2 seconds the recording is still running. Half a second later, at 15.7 seconds, it
        // has stopped on its own, the file exists and the stop sound has played.
        StandIn.Run(13.5f);
        Assert.True(v.RecordProgress.gameObject.activeSelf);
        StandIn.Run(0.5f);
        Assert.False(v.RecordProgress.gameObject.activeSelf);
        Assert.True(File.Exists(file));
        Assert.Equal("record_stop", Sfx);
        // At 17.4 seconds the Save & Share scene has not been loaded yet. By 17.7 seconds it is
        // the active scene, so the switch comes about two seconds after the stop.
        StandIn.Run(1.7f);
        Assert.DoesNotContain(C.SAVE_AND_SHARE_SCENE, loaded);
        StandIn.Run(0.3f);
        Assert.Equal(C.SAVE_AND_SHARE_SCENE, SceneManager.GetActiveScene().name);
        SceneData data = GameMgr.Instance.GetSceneData(C.SAVE_AND_SHARE_SCENE);
        // The data handed to Save & Share names a video, the title "Save", the Video scene as its
        // way back and the captured file.
        Assert.Equal((ContentType.Video, "Save", C.VIDEO_SCENE_NAME, file), (data.ContentType, data.SceneTitle, data.BackSceneName, data.SceneContent));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void TheStopButtonCancelsTheRecording()
    {
        VideoSceneScript v = OpenVideo();
        // Cancelled before the start sound ends: the capture never starts.
        Click(v.recordVideoBtn, 0.6f);
        TestKit.Click(v.stopVideoBtn);
        // Stopping during the start sound leaves CapturePath null even a second later, so no
        // capture was begun.
        StandIn.Run(1);
        Assert.Null(v.capture.CapturePath);
        // A two-second wait is past the 1.7 seconds the first test needs, so this recording really
        // runs before the stop.
        Click(v.recordVideoBtn, 2);
        TestKit.Click(v.stopVideoBtn);
        Assert.Equal("cancel", Sfx);
        Assert.False(v.stopVideoBtn.gameObject.activeSelf);
        Assert.True(v.takePhotoBtn.gameObject.activeSelf);
        // Sixteen seconds is past the 15-second limit. A cancelled recording must never lead on to
        // Save & Share.
        StandIn.Run(16);
        Assert.Equal(C.VIDEO_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(C.SAVE_AND_SHARE_SCENE, loaded);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void TheRecordButtonPressedAgainStopsAndSaves()
    {
        VideoSceneScript v = OpenVideo();
        Click(v.recordVideoBtn, 3);
        string file = v.capture.CapturePath;
        // A second click on the record button ends the recording the same way as reaching the
        // limit: stop sound, progress hidden, file written.
        Click(v.recordVideoBtn, 0.6f);
        Assert.Equal("record_stop", Sfx);
        Assert.False(v.RecordProgress.gameObject.activeSelf);
        Assert.True(File.Exists(file));
        StandIn.Run(2);
        Assert.Equal(C.SAVE_AND_SHARE_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(file, GameMgr.Instance.GetSceneData(C.SAVE_AND_SHARE_SCENE).SceneContent);
        Assert.Empty(StandIn.Exceptions);
    }

    // A 40x60 photo written as the editor writes it (PNG).
    static string WritePhoto()
    {
        // The data folder is created first so the write cannot fail on a missing directory.
        Directory.CreateDirectory(Application.persistentDataPath);
        string path = Path.Combine(Application.persistentDataPath, "photo.png");
        File.WriteAllBytes(path, new Texture2D(40, 60).EncodeToPNG());
        return path;
    }

    // The Save & Share scene as it holds its objects (the mail and message buttons on the share panel,
    // the panel scaler 900 high), opened with the data the previous scene set.
    static SaveShareSceneScript OpenSaveShare(ContentType type, string content, string back)
    {
        // The data is stored before the scene loads so the scene script finds it.
        GameMgr.Instance.SetSceneData(C.SAVE_AND_SHARE_SCENE, new SceneData
        {
            SceneTitle = "Save", BackSceneName = back, SceneContent = content, ContentType = type
        });
        SaveShareSceneScript script = null;
        TestKit.LoadScene(C.SAVE_AND_SHARE_SCENE, () =>
        {
            script = TestKit.Make<SaveShareSceneScript>(TestKit.Canvas());
            script.MailButton.transform.SetParent(script.SharePanel, false);
            script.MsgButton.transform.SetParent(script.SharePanel, false);
            // The panel is 900 high. A 40x60 photo scaled to that height keeps its 2:3 aspect: 40
            // × 900 / 60 gives 600 wide, which is what the photo test expects.
            script.PanelScalarScript.rectTransform.sizeDelta = new Vector2(1080, 900);
            script.PhotoView.gameObject.SetActive(false);
            script.VideoView.gameObject.SetActive(false);
            script.gameObject.SetActive(true);
        });
        // A single frame lets the scene script start and lay out its view.
        StandIn.Frame();
        return script;
    }

    /// <summary>
    /// "PhotoEdit" is the default way back. The Back test expects it to lead to the photo-edit
    /// scene.
    /// </summary>
    static SaveShareSceneScript OpenPhoto(string back = "PhotoEdit") => OpenSaveShare(ContentType.Texture, WritePhoto(), back);

    [Fact]
    public void PhotoShowsAtThePanelsHeightKeepingItsAspect()
    {
        SaveShareSceneScript s = OpenPhoto();
        Assert.Equal("Save", s.Title.text);
        Assert.True(s.PhotoView.gameObject.activeSelf);
        Assert.False(s.SharePanel.gameObject.activeSelf);
        Assert.Equal(40, s.PhotoView.texture.width);
        Assert.Equal(new Vector2(600, 900), s.PhotoView.rectTransform.sizeDelta);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void SaveWritesThePhotoAsJpgIntoTheAlbumAndSaysSo()
    {
        SaveShareSceneScript s = OpenPhoto();
        Click(s.SaveBtn);
        byte[] bytes = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Album)));
        // JPEG data begins with the bytes FF D8, so this shows the PNG was re-encoded as JPG.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes[..2]);
        var saved = new Texture2D(2, 2);
        // LoadImage resizes the texture to the image, so the 2x2 starting size is replaced by
        // 40x60.
        saved.LoadImage(bytes);
        Assert.Equal((40, 60), (saved.width, saved.height));
        Assert.Equal("Photo saved into album!", AlertText);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void RefusedPermissionSavesNothingAndOpensNoSharePanel()
    {
        // Set before opening so the scene sees permission refused for both Save and Share.
        Environment.SetEnvironmentVariable("PERMISSION", "deny");
        SaveShareSceneScript s = OpenPhoto();
        Click(s.SaveBtn);
        Click(s.ShareBtn);
        // Nothing was written, not even the album folder, and no alert came up.
        Assert.False(Directory.Exists(Album));
        Assert.Null(AlertText);
        Assert.False(s.SharePanel.gameObject.activeSelf);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ShareOpensThePanelAndMailSendsTheJpgWithTheMessage()
    {
        SaveShareSceneScript s = OpenPhoto();
        Click(s.ShareBtn);
        Assert.True(s.SharePanel.gameObject.activeSelf);
        Assert.False(s.OkBtn.gameObject.activeSelf);
        Assert.False(s.BackBtn.gameObject.activeSelf);
        Click(s.MailButton);
        Assert.False(s.SharePanel.gameObject.activeSelf);
        Assert.True(s.OkBtn.gameObject.activeSelf);
        // Exactly one item was sent. It was a mail whose bytes are again a JPG.
        Shared mail = Assert.Single(SharePlugin.Sent);
        Assert.Equal("Email", mail.Kind);
        Assert.StartsWith("Hey, my friend.", mail.Message);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, mail.Bytes[..2]);
        // Start's handler shows "Share Success!"; the one the Share button added runs next and rewrites it.
        Assert.Equal("Shared succeed!", AlertText);
        // A second share replaces the Share button's handlers instead of adding more.
        Click(s.ShareBtn);
        // Two handlers remain: Start's and one from the Share button. A third would show the
        // second share had added one more.
        Assert.Equal(2, PluginManager.Instance.OnShareDidSuccessed.GetInvocationList().Length);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ATapOutsideTheUiClosesTheSharePanelAndATapOnItDoesNot()
    {
        SaveShareSceneScript s = OpenPhoto();
        Click(s.ShareBtn);
        // The mouse button is held for this frame and the next. Only the position changes, from
        // (540, 960) to (100, 1800).
        StandIn.MousePosition = new Vector3(540, 960);
        StandIn.MouseButtons[0] = true;
        StandIn.Frame();
        Assert.True(s.SharePanel.gameObject.activeSelf);
        StandIn.MousePosition = new Vector3(100, 1800);
        StandIn.Frame();
        Assert.False(s.SharePanel.gameObject.activeSelf);
        Assert.True(s.BackBtn.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("PhotoEdit", "Selfie")]
    [InlineData("Comic", "Comic")]
    public void RePhotoOpensSelfieAndRePlayOpensComicForAComicPicture(string back, string next)
    {
        SaveShareSceneScript s = OpenPhoto(back);
        Click(s.RephotoBtn, 1);
        Assert.Contains(next, loaded);
        // Unity's == reports a destroyed object as null, so the Save & Share scene was unloaded.
        Assert.True(s == null);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void OkGoesHomeThroughLoading()
    {
        SaveShareSceneScript s = OpenPhoto();
        Click(s.OkBtn, 0.6f);
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        // The loading scene is told to go on to Home.
        Assert.Equal(C.HOME_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        // A save answer that comes after the scene is left opens nothing.
        PluginManager.Instance.OnImageSaveSuccessed?.Invoke();
        Assert.Null(AlertText);
    }

    [Fact]
    public void BackGoesToTheScenesBackScene()
    {
        SaveShareSceneScript s = OpenPhoto();
        // A tenth of a second is enough for Back to load the scene named as the way back.
        Click(s.BackBtn, 0.1f);
        Assert.Equal(C.PHOTO_EDIT_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void VideoPlaysAndSaveCopiesItIntoTheAlbum()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        string video = Path.Combine(Application.persistentDataPath, "pm_1.mp4");
        // The album copy must match these three bytes exactly.
        File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
        SaveShareSceneScript s = OpenSaveShare(ContentType.Video, video, C.VIDEO_SCENE_NAME);
        Assert.True(s.VideoView.gameObject.activeSelf);
        Assert.Equal(video, s.VideoPlayer.VideoPath);
        Assert.True(s.VideoPlayer.IsPlaying);
        Click(s.SaveBtn);
        // Saving a video copies the file byte for byte and says so in its own wording, unlike the
        // photo alert.
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Assert.Single(Directory.GetFiles(Album))));
        Assert.Equal("Video saved to album!", AlertText);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AMissingVideoSaysItCouldNotBeEncoded()
    {
        // This file is never written, so the player cannot start and the scene reports an encoding
        // failure.
        SaveShareSceneScript s = OpenSaveShare(ContentType.Video, Path.Combine(Application.persistentDataPath, "gone.mp4"), C.VIDEO_SCENE_NAME);
        Assert.False(s.VideoPlayer.IsPlaying);
        Assert.Equal("Could not encode video on this phone hardware!", AlertText);
    }
}
