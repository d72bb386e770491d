// Tests of the sound channels, the scene utilities (slide label, sprite-sheet player, screenshots,
// panel scaler, control frame) and C's rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalteBex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from a reset; most drive frames through StandIn and end by checking that
/// StandIn.Exceptions is empty.
/// </summary>
public class UtilitiesTests
{
    public UtilitiesTests()
    {
        TestKit.Reset();
    }

    /// <summary>
    /// Runs frames until done holds and returns how many it took, 0 if it already held; it stops at
    /// 100, so a wait that never ends returns 100 and fails the range checks instead of hanging.
    /// </summary>
    static int FramesUntil(Func<bool> done)
    {
        int n = 0;
        for (; !done() && n < 100; n++)
        {
            StandIn.Frame();
        }
        return n;
    }

    /// <summary>
    /// LoadImage replaces the 2×2 size with the file's own, and the assertion fails the test if the
    /// bytes cannot be decoded.
    /// </summary>
    static Texture2D Image(string path)
    {
        var tex = new Texture2D(2, 2);
        Assert.True(tex.LoadImage(File.ReadAllBytes(path)));
        return tex;
    }

    [Fact]
    public void SoundChannelsPlayStopAndReportWithinFourFrames()
    {
        AudioManager audio = AudioManager.Instance;
        var started = new List<string>();
        var stopped = new List<string>();
        // Both events pass the clip; only its name is kept, in order.
        audio.OnStartPlay += (s, c) => started.Add(c.name);
        audio.OnStopPlay += (s, c) => stopped.Add(c.name);

        // Music goes to the looping background source and a plain PlaySound to the SFX source,
        // while the voice source stays idle.
        audio.PlaySound(C.HOME_BGM, AudioManager.SoundType.BackgroundMusic, true);
        audio.PlaySound(C.BTN_BACK);
        Assert.Equal("home bgm", audio.BgAudioSource.clip.name);
        Assert.True(audio.BgAudioSource.loop);
        Assert.Equal("back", audio.SFXAudioSource.clip.name);
        Assert.False(audio.VoiceOverAudioSource.isPlaying);
        // The start events arrive one to four frames after the calls, not at once, in call order.
        Assert.InRange(FramesUntil(() => started.Count == 2), 1, 4);
        Assert.Equal(new[] { "home bgm", "back" }, started);

        // The back clip plays out in 25 to 31 frames and its stop event follows within four more,
        // while the music keeps playing.
        Assert.InRange(FramesUntil(() => !audio.SFXAudioSource.isPlaying), 25, 31);
        Assert.InRange(FramesUntil(() => stopped.Count == 1), 1, 4);
        Assert.Equal("back", stopped[0]);
        Assert.True(audio.BgAudioSource.isPlaying);

        audio.PlaySound(C.BTN_CANCEL, AudioManager.SoundType.SFX);
        Assert.Equal("cancel", audio.SFXAudioSource.clip.name);
        // With no type the volume lands on the background source; with VoiceOver, on the voice
        // source.
        audio.SetAudioSourceVolume(0.5f);
        audio.SetAudioSourceVolume(0.2f, AudioManager.SoundType.VoiceOver);
        Assert.Equal(0.5f, audio.BgAudioSource.volume);
        Assert.Equal(0.2f, audio.VoiceOverAudioSource.volume);
        // Stopping one type leaves the others playing.
        audio.StopSound(AudioManager.SoundType.BackgroundMusic);
        Assert.False(audio.BgAudioSource.isPlaying);
        Assert.True(audio.SFXAudioSource.isPlaying);
        // Pause keeps the SFX source silent through 2 s; Replay of SFX starts it again.
        audio.Pause();
        StandIn.Run(2f);
        Assert.False(audio.SFXAudioSource.isPlaying);
        audio.Replay(AudioManager.SoundType.SFX);
        Assert.True(audio.SFXAudioSource.isPlaying);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void StreamingAssetsSoundIsRawSamplesAndAMissingFileIsLogged()
    {
        // The file is made in StreamingAssets and deleted in finally, even if playing throws.
        Directory.CreateDirectory(Application.streamingAssetsPath);
        string file = Path.Combine(Application.streamingAssetsPath, "utilities-test.raw");
        // 176400 bytes are what the test pairs with a 1 s clip; the first two values, 2^30 and
        // -2^31, are written with their bytes reversed from BitConverter's order and must read
        // back as 0.5 and -1.
        byte[] bytes = new byte[176400];
        BitConverter.GetBytes(1073741824).Reverse().ToArray().CopyTo(bytes, 0);
        BitConverter.GetBytes(int.MinValue).Reverse().ToArray().CopyTo(bytes, 4);
        File.WriteAllBytes(file, bytes);
        AudioClip replaced;
        try
        {
            // The same file plays twice: after a frame the first clip is destroyed and the second
            // stays on the voice source.
            AudioManager.Instance.PlayStreamingAssetsSound("utilities-test.raw", AudioManager.SoundType.VoiceOver);
            replaced = AudioManager.Instance.VoiceOverAudioSource.clip;
            AudioManager.Instance.PlayStreamingAssetsSound("utilities-test.raw", AudioManager.SoundType.VoiceOver);
        }
        finally
        {
            File.Delete(file);
        }
        AudioSource voice = AudioManager.Instance.VoiceOverAudioSource;
        Assert.True(voice.isPlaying);
        Assert.Equal("utilities-test.raw", voice.clip.name);
        Assert.Equal(1f, voice.clip.length);
        float[] first = new float[2];
        voice.clip.GetData(first, 0);
        Assert.Equal(new[] { 0.5f, -1f }, first);
        StandIn.Frame();
        Assert.True(replaced == null && voice.clip != null);

        // Console.Error goes to a StringWriter to catch the log line and is restored in finally so
        // later tests write to it again.
        TextWriter console = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            AudioManager.Instance.PlayStreamingAssetsSound("missing.raw");
        }
        finally
        {
            Console.SetError(console);
        }
        Assert.Contains("can't find audio clip named:missing.raw", log.ToString());
        // Nothing plays on the SFX source for a missing file.
        Assert.False(AudioManager.Instance.SFXAudioSource.isPlaying);
    }

    /// <summary>
    /// Builds an active LabelScript with a Button; each state it reports is appended to states.
    /// </summary>
    static LabelScript Label(List<bool> states)
    {
        LabelScript label = TestKit.Make<LabelScript>(TestKit.Canvas());
        label.gameObject.AddComponent<Button>();
        label.SetOnClick(states.Add);
        label.gameObject.SetActive(true);
        return label;
    }

    [Fact]
    public void LabelSlidesUpLateAndDownAtOnceWhileTheScreenIsLocked()
    {
        var states = new List<bool>();
        LabelScript label = Label(states);
        // A tap reports false, plays the click sound, shows the waving figure and locks input:
        // IsFreezing is set and no EventSystem is current.
        TestKit.Click(label.Button);
        Assert.Equal(new[] { false }, states);
        Assert.Equal("anniu-katong7", AudioManager.Instance.SFXAudioSource.clip.name);
        Assert.True(label.groot_wave.activeSelf);
        Assert.False(label.groot_sleep.activeSelf);
        Assert.True(label.IsFreezing);
        Assert.Null(EventSystem.current);
        // The slide starts late: at 0.3 s the label is still at 0, by 0.5 s it is at 188, and
        // input is back.
        StandIn.Run(0.3f);
        Assert.Equal(0f, label.rectTransform.anchoredPosition.y);
        StandIn.Run(0.2f);
        Assert.Equal(188f, label.rectTransform.anchoredPosition.y);
        Assert.True(label.ToUp);
        Assert.False(label.IsFreezing);
        Assert.NotNull(EventSystem.current);

        // SetActive(false) on the already hidden label reports nothing; SetActive(true) reports
        // true and shows the sleeping figure.
        label.SetActive(false);
        Assert.Single(states);
        label.SetActive(true);
        Assert.Equal(new[] { false, true }, states);
        Assert.True(label.groot_sleep.activeSelf);
        // Going down needs no wait: 0.15 s later the label is at 0.
        StandIn.Run(0.15f);
        Assert.Equal(0f, label.rectTransform.anchoredPosition.y);
        Assert.False(label.ToUp);
        // SwitchShow toggles and reports again, the third report.
        label.SwitchShow();
        Assert.Equal(3, states.Count);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void LabelHidesItselfAfterShowTimeWithoutATouch()
    {
        var states = new List<bool>();
        LabelScript label = Label(states);
        // The touch at SHOW_TIME − 1 s restarts the count, so nothing is reported SHOW_TIME − 1 s
        // after it; at SHOW_TIME + 0.5 s the hide is reported, and 0.5 s later the label is up at
        // 188.
        StandIn.Run(C.SHOW_TIME - 1f);
        StandIn.Touches.Add(new Touch());
        StandIn.Frame();
        StandIn.Touches.Clear();
        StandIn.Run(C.SHOW_TIME - 1f);
        Assert.Empty(states);
        StandIn.Run(1.5f);
        Assert.Equal(new[] { false }, states);
        StandIn.Run(0.5f);
        Assert.Equal(188f, label.rectTransform.anchoredPosition.y);
    }

    /// <summary>
    /// Builds a decal object with a fresh mesh, whose uv tells the current cell, and an unlit
    /// transparent material.
    /// </summary>
    static SimpleSequenceFrame Sheet(out Mesh mesh)
    {
        var obj = new GameObject("Decal", typeof(MeshFilter), typeof(MeshRenderer), typeof(SimpleSequenceFrame));
        mesh = obj.GetComponent<MeshFilter>().mesh = new Mesh();
        obj.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        return obj.GetComponent<SimpleSequenceFrame>();
    }

    [Fact]
    public void SequenceFrameStepsItsCellsLoopsPausesAndStops()
    {
        SimpleSequenceFrame sheet = Sheet(out Mesh mesh);
        var texture = new Texture2D(8, 4);
        // 4 × 2 cells, eight frames over 0.8 s, looping: each frame lasts 0.1 s.
        var info = new SequenceFrameInfo { numX = 4, numY = 2, totalframe = 8, isvertical = 1, duration = 0.8, isloop = 1 };
        sheet.Initialize(new DecalInfo { sequence = info }, texture);
        Assert.Same(texture, sheet.GetComponent<Renderer>().material.mainTexture);
        // Turns the first uv corner into a frame number, x counting 0.25 per column and y 0.5 per
        // row: (0.25, 0.5) gives 0.25 × 4 + 0.5 × 8 = 1 + 4 = 5.
        Func<int> cell = () => (int)(mesh.uv[0].x * 4 + mesh.uv[0].y * 8);
        sheet.Play();
        var cells = new List<int> { cell() };
        var times = new List<float> { Time.time };
        // Frames are stepped until ten cells are seen; when the sixth, cell 5, appears, the whole
        // uv set is checked.
        while (cells.Count < 10)
        {
            StandIn.Frame();
            if (cell() != cells.Last())
            {
                cells.Add(cell());
                times.Add(Time.time);
            }
            if (cells.Count == 6)
            {
                Assert.Equal(new[] { new Vector2(0.25f, 0.5f), new Vector2(0.5f, 1f), new Vector2(0.5f, 0.5f), new Vector2(0.25f, 1f) }, mesh.uv);
            }
        }
        // The cells wrap from 7 to 0, and each change comes 0.1 s after the last, within one
        // StandIn.Step.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 0, 1 }, cells);
        for (int i = 1; i < times.Count; i++)
        {
            Assert.InRange(times[i] - times[i - 1], 0.1f - StandIn.Step, 0.1f + StandIn.Step);
        }
        // Pause holds cell 1 through 0.5 s; Play resumes and 0.25 s, two and a half frames, moves
        // it two cells to 3.
        sheet.Pause();
        StandIn.Run(0.5f);
        Assert.Equal(1, cell());
        sheet.Play();
        StandIn.Run(0.25f);
        Assert.Equal(3, cell());
        // Stop holds the current cell.
        sheet.Stop();
        StandIn.Run(0.5f);
        Assert.Equal(3, cell());

        SimpleSequenceFrame once = Sheet(out Mesh onceMesh);
        // The sequence comes from this JSON string, since the DecalInfo carries none.
        once.sequenceInfo = "{\"numX\":2,\"numY\":1,\"totalframe\":2,\"isvertical\":0,\"duration\":0.2,\"isloop\":0}";
        once.Initialize(new DecalInfo(), texture);
        once.Play();
        // A non-looping two-frame sheet stops on its last cell, at u 0.5, and Play restarts it at
        // cell 0.
        StandIn.Run(1f);
        Assert.Equal(new Vector2(0.5f, 0f), onceMesh.uv[0]);
        once.Play();
        Assert.Equal(Vector2.zero, onceMesh.uv[0]);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ScreenshotsWriteBlankImagesOfTheRectAndSaveTextureKeepsPixels()
    {
        string dir = Application.persistentDataPath;
        Texture2D handed = null;
        // ShotByRect writes a PNG of the rect's size, black here, and hands the texture to the
        // callback.
        Screenshot.ShotByRect(new Rect(10, 20, 300, 200), Path.Combine(dir, "rect.png"), t => handed = t);
        Texture2D png = Image(Path.Combine(dir, "rect.png"));
        Assert.Equal((300, 200), (png.width, png.height));
        Assert.Equal(new Color32(0, 0, 0, 255), png.GetPixels32()[0]);
        Assert.Equal(300, handed.width);
        // The JPG output starts with the JPEG start-of-image marker FF D8.
        Screenshot.ShotByRect(new Rect(0, 0, 30, 20), Path.Combine(dir, "rect.jpg"), null, TextureFormat.RGB24, Screenshot.ScreenShotImageType.JPG);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(dir, "rect.jpg")).Take(2));
        Assert.Equal(30, Image(Path.Combine(dir, "rect.jpg")).width);

        // ShotByUnity writes under persistentDataPath after a frame, at the full 1080 × 1920
        // screen.
        Screenshot.ShotByUnity("unity.png");
        StandIn.Frame();
        Texture2D screen = Image(Path.Combine(dir, "unity.png"));
        Assert.Equal((1080, 1920), (screen.width, screen.height));

        // A camera shot returns and saves an image of the rect's size and leaves the camera's
        // target texture and the active render texture unset.
        Camera camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        Texture2D shot = Screenshot.ShotVByCamera(camera, new Rect(0, 0, 64, 48), Path.Combine(dir, "camera.jpg"));
        Texture2D jpg = Image(Path.Combine(dir, "camera.jpg"));
        Assert.Equal((64, 48, 64, 48), (shot.width, shot.height, jpg.width, jpg.height));
        Assert.Null(camera.targetTexture);
        Assert.Null(RenderTexture.active);

        // PNG keeps pixels exactly; JPG, being lossy, only within 8 per channel.
        var tex = new Texture2D(4, 4);
        tex.SetPixel(1, 2, Color.red);
        Screenshot.SaveTexture(tex, Path.Combine(dir, "tex.png"));
        Assert.Equal(tex.GetPixels32(), Image(Path.Combine(dir, "tex.png")).GetPixels32());
        tex.SetPixels32(Enumerable.Repeat(new Color32(200, 100, 50, 255), 16).ToArray());
        Screenshot.SaveTexture(tex, Path.Combine(dir, "tex.jpg"), Screenshot.ScreenShotImageType.JPG);
        Color32 c = Image(Path.Combine(dir, "tex.jpg")).GetPixels32()[5];
        Assert.True(Math.Abs(c.r - 200) < 8 && Math.Abs(c.g - 100) < 8 && Math.Abs(c.b - 50) < 8);
    }

    [Fact]
    public void PanelScalarCentresAndScalesThePanelEachFrame()
    {
        RectTransform canvas = TestKit.Canvas();
        PanelScalar panel = TestKit.Make<PanelScalar>(canvas);
        PanelScalar still = TestKit.Make<PanelScalar>(canvas, "Still");
        // ScalarValue 0 leaves this panel's size and scale untouched.
        still.ScalarValue = 0;
        still.rectTransform.sizeDelta = new Vector2(100, 50);
        panel.gameObject.SetActive(true);
        still.gameObject.SetActive(true);
        StandIn.Frame();
        // The other panel is 2160 × 3840 at scale 0.5, twice the 1080 × 1920 screen at half scale,
        // and centred on anchors and pivot; ScalarValue 4 gives 4320 × 7680 at 0.25, so the drawn
        // size stays the screen's.
        Assert.Equal(new Vector2(2160, 3840), panel.rectTransform.sizeDelta);
        Assert.Equal(new Vector2(2160, 3840), PanelScalar.ScreenSize);
        Assert.Equal(new Vector2(0.5f, 0.5f), panel.rectTransform.anchorMin);
        Assert.Equal(new Vector2(0.5f, 0.5f), panel.rectTransform.anchorMax);
        Assert.Equal(new Vector2(0.5f, 0.5f), panel.rectTransform.pivot);
        Assert.Equal(0.5f, panel.rectTransform.localScale.x);
        panel.ScalarValue = 4;
        StandIn.Frame();
        Assert.Equal(new Vector2(4320, 7680), PanelScalar.ScreenSize);
        Assert.Equal(0.25f, panel.rectTransform.localScale.y);
        Assert.Equal(new Vector2(100, 50), still.rectTransform.sizeDelta);
        Assert.Equal(Vector3.one, still.rectTransform.localScale);
    }

    [Fact]
    public void CreateMakesANewControlFrameTheCurrentSelection()
    {
        RectTransform canvas = TestKit.Canvas();
        // Each Create makes a new object named CurrentSelection and makes it the current Instance,
        // even when one already exists.
        GameObject first = CurrentSelection.Create(canvas.gameObject, "icon");
        GameObject second = CurrentSelection.Create(canvas.gameObject, "icon");
        Assert.Equal("CurrentSelection", second.name);
        Assert.NotSame(first, second);
        Assert.Same(second.GetComponent<CurrentSelection>(), CurrentSelection.Instance);
        Assert.NotNull(CurrentSelection.Instance);
    }

    [Fact]
    public void IapIdsFollowTheKeyAndTheStoreCode()
    {
        string[] keys = { C.IAP_ITEM_ALL_KEY, C.IAP_ITEM_MAKEUP_KEY, C.IAP_ITEM_FILTER_KEY, C.IAP_ITEM_DECORATION_KEY, C.IAP_ITEM_NOADS_KEY };
        string[] ids = { "unlockall", "makeup", "filters", "decorations", "noads" };
        // By default the keys give Am-style ids; platformCode 32 switches to Gp-style ones, and
        // the unknown key gets no id either way.
        Assert.Equal(ids.Select(id => "com.example.pet_animalselfie." + id), keys.Select(C.GetIAPID));
        Assert.Equal("", C.GetIAPID("IAPID_UNKNOWN"));
        AndroidJavaObject.Statics[(AndroidHelper.IapManagerClass, "platformCode")] = 32;
        Assert.Equal(ids.Select(id => "com.example.pet_animal_selfie." + id), keys.Select(C.GetIAPID));
        Assert.Equal("", C.GetIAPID("IAPID_UNKNOWN"));
    }

    [Fact]
    public void VoiceOversComeOneCallInFourAndFilterVoicesFillTheirSlots()
    {
        // Of eight selfie calls exactly two give a path, four calls apart, the first among the
        // first four.
        string[] selfie = Enumerable.Range(0, 8).Select(_ => C.GetRandomVOselfie()).ToArray();
        int first = Array.FindIndex(selfie, s => s != "");
        Assert.InRange(first, 0, 3);
        Assert.Equal(new[] { first, first + 4 }, Enumerable.Range(0, 8).Where(i => selfie[i] != ""));
        Assert.StartsWith("Audios/VoiceOver/Common/", selfie[first]);
        // Forty edit calls give ten voices, each one of the three common lines.
        string[] edit = Enumerable.Range(0, 40).Select(_ => C.GetRandomVOedit()).Where(s => s != "").ToArray();
        Assert.Equal(10, edit.Length);
        string[] editLines = { "1 - I love it", "3 - big surprise", "6 - very nice" };
        Assert.All(edit, s => Assert.Contains(s, editLines.Select(l => "Audios/VoiceOver/Common/" + l)));
        // Index i names filter i + 1: open-mouth voices exist for filters 1, 2, 4, 5, 8 and 9,
        // close-mouth for 3, 4, 6 and 10.
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal(new[] { 0, 1, 3, 4, 7, 8 }.Contains(i) ? $"Audios/VoiceOver/Filter/filter{i + 1} open" : "", C.GetOpenMouthFilterVoice(i));
            Assert.Equal(new[] { 2, 3, 5, 9 }.Contains(i) ? $"Audios/VoiceOver/Filter/filter{i + 1} close" : "", C.GetCloseMouthFilterVoice(i));
        }
    }

    [Fact]
    public void PathHelpersJoinTheirRootsAndTextureNamesAreFresh()
    {
        // The resource-path helpers join their folders and drop a given .mp3, while the streaming
        // path adds .mp3; a null sticker name gives the folder alone.
        Assert.Equal("Prefabs/UIElement/AlertPanel", C.GetWindowPrefab(C.ALERT_WINDOW_NAME));
        Assert.Equal("Audios/FilterBGM/Happy Day", C.GetFilterAudioPath("Happy Day.mp3"));
        Assert.Equal("Audios/VoiceOver/VO_logo", C.GetVoiceOverAudioPath("VO_logo.mp3"));
        Assert.Equal("Audios/FilterBGM/1 Summer Party", C.GetBGM(0));
        Assert.Equal("Textures/decorates/filter2/NosePart", C.GetDecorateTexPath("filter2", C.NOSE_PART));
        Assert.Equal("Stories/story/page1", C.GetStoryTexPath("story", "page1"));
        Assert.Equal("Stickers/", C.GetStickerPath(null));
        Assert.Equal(Application.streamingAssetsPath + "/Audio/FilterBGM/wave.mp3", C.GetAudioStreamingPath("wave"));

        // The cache folder is deleted first; WriteAllBytes would throw on a missing folder, so the
        // later write shows GetTextureName made it again.
        if (Directory.Exists(C.TEXTURE_CACHED_ROOT))
        {
            Directory.Delete(C.TEXTURE_CACHED_ROOT, true);
        }
        string a = C.GetTextureName("pick");
        string b = C.GetTextureName("pick");
        // Each call gives a new name: the prefix, two underscores, 36 characters of hex digits and
        // dashes, and .png.
        Assert.NotEqual(a, b);
        Assert.Matches(@"^pick__[0-9a-f-]{36}\.png$", Path.GetFileName(a));
        File.WriteAllBytes(a, new byte[1]);
        Assert.StartsWith(C.TEXTURE_CACHED_ROOT, a);
    }
}
