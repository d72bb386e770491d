// Tests of the live face filters in the Selfie and Video scenes, the mouth, switching camera, taking a photo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Pelbezo.Utility;
using Plugin_Ext;
using PrincessMirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene through Open, lets simulated time pass with StandIn.Run or
/// StandIn.Frame, and then checks what the scene scripts left behind.
/// </summary>
public class CameraTests
{
    /// <summary>
    /// These fields are set only inside Open's scene-building callback and are read by the helpers
    /// and tests. After a second Open they refer to the newer objects.
    /// </summary>
    WebCamTextureScene webcam;
    TrackedMeshOverlay overlay;
    FilterSetScript[] pages;

    public CameraTests()
    {
        // xUnit builds a new CameraTests for every test, so this setup runs ahead of each test and
        // the fields start out null.
        TestKit.Reset();
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", TestKit.FacePhoto);
    }

    // The camera scene as it is held: camera, camera quad, decoration overlay, blend view, and a canvas with the
    // hint, the scene script, its bottom panel and two pages of five filter icons in a ScrollSnapRect.
    T Open<T>(string sceneName) where T : FilterCameraSceneScript
    {
        // scene is assigned only inside the callback, so Open returns null if LoadScene never runs
        // it.
        T scene = null;
        TestKit.LoadScene(sceneName, () =>
        {
            new GameObject("Main Camera", typeof(Camera), typeof(GrabFaceScript));
            var quad = new GameObject("Quad", typeof(MeshFilter), typeof(MeshRenderer), typeof(WebCamTextureToMatHelper));
            // The quad stays switched off until the end of the callback. When it turns on, its
            // helper, its material and the overlay link on webcam are already in place.
            quad.SetActive(false);
            quad.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            webcam = quad.AddComponent<WebCamTextureScene>();
            webcam.webCamTextureToMatHelper = quad.GetComponent<WebCamTextureToMatHelper>();
            webcam.trackedMeshOverlay = overlay = new GameObject("TrackedMeshOverlay").AddComponent<TrackedMeshOverlay>();
            var blend = new GameObject("BlendView", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            blend.sharedMaterial = new Material(Shader.Find("Blend"));
            RectTransform canvas = TestKit.Canvas();
            var panel = new GameObject("Panel", typeof(RectTransform));
            panel.transform.SetParent(canvas, false);
            new GameObject("Hint", typeof(RectTransform)).transform.SetParent(panel.transform, false);
            // The scene object is switched on only at the end, after PhotoQuadMesh, BlendView,
            // DecoratePartPrefabs and TestKit.Fill have set its fields.
            scene = TestKit.Make<T>(canvas, "Scene", false);
            scene.PhotoQuadMesh = quad.GetComponent<MeshRenderer>();
            scene.BlendView = blend;
            scene.DecoratePartPrefabs = overlay;
            TestKit.Fill(scene);
            // BottomPanel is read after TestKit.Fill, so Fill must have set it; otherwise this
            // line throws.
            scene.BottomPanel.gameObject.AddComponent<BottomPanelManager>();
            var snap = TestKit.Make<ScrollSnapRect>(canvas, "ScrollSnapRect");
            var scroll = snap.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = new GameObject("Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.viewport.SetParent(snap.transform, false);
            // Each page takes the viewport's 1080 by 400 size and sits 1080 * i across, so page 1
            // starts at x 1080. The reselection test expects the content moved to -1080 to bring
            // that page into view.
            scroll.viewport.sizeDelta = new Vector2(1080, 400);
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.content.SetParent(scroll.viewport, false);
            pages = new FilterSetScript[2];
            for (int i = 0; i < 2; i++)
            {
                pages[i] = TestKit.Make<FilterSetScript>(scroll.content, "FilterSet" + i);
                pages[i].gameObject.AddComponent<GridLayoutGroup>();
                pages[i].rectTransform.sizeDelta = scroll.viewport.sizeDelta;
                pages[i].rectTransform.anchoredPosition = new Vector2(1080 * i, 0);
                pages[i].Items = new FilterIconScript[FilterSetScript.FilterCount];
                for (int j = 0; j < FilterSetScript.FilterCount; j++)
                {
                    var icon = new GameObject("Icon" + j, typeof(RectTransform), typeof(Image), typeof(Button), typeof(FilterIconScript));
                    icon.transform.SetParent(pages[i].transform, false);
                    // Every icon gets selectIcon and lockIcon children, and Selected reads the
                    // first of these to tell which filter is chosen.
                    foreach (string child in new[] { "selectIcon", "lockIcon" })
                    {
                        new GameObject(child, typeof(RectTransform), typeof(Image)).transform.SetParent(icon.transform, false);
                    }
                    pages[i].Items[j] = icon.GetComponent<FilterIconScript>();
                }
                pages[i].gameObject.SetActive(true);
            }
            quad.SetActive(true);
            snap.gameObject.SetActive(true);
            scene.gameObject.SetActive(true);
        });
        // One StandIn frame runs before returning, so every test starts from a scene that has been
        // through a frame.
        StandIn.Frame();
        return scene;
    }

    /// <summary>
    /// True when the icon at that page and slot shows its selection marker. It reads activeSelf, so
    /// a hidden page does not change the answer.
    /// </summary>
    bool Selected(int page, int slot) => pages[page].Items[slot].selectIcon.gameObject.activeSelf;

    /// <summary>
    /// Lists the overlay's active tracked meshes in order, each as its render type plus the name of
    /// the first material's main texture, for example "SINGLE NosePart". Inactive meshes are left
    /// out.
    /// </summary>
    string[] Decorations() => overlay.TrackedMeshes.Where(t => t.gameObject.activeSelf)
        .Select(t => t.TextureMapHelper.RenderType + " " + t.TextureMapHelper.mats[0].mainTexture.name).ToArray();

    [Fact]
    public void FirstFilterIsWornOnTheFace()
    {
        Open<SelfieSceneScript>("Selfie");
        StandIn.Run(0.8f);
        Assert.Empty(StandIn.Exceptions);
        Assert.True(Selected(0, 0));
        Transform quad = webcam.transform;
        // The quad is 512 by 512 and the orthographic size is half its height, 256, so the quad
        // exactly fills the camera's view from top to bottom.
        Assert.Equal(new Vector3(512, 512, 1), quad.localScale);
        Assert.Equal(256, Camera.main.orthographicSize);
        Assert.Same(webcam.webCamTextureToMatHelper.GetWebCamTexture(), quad.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
        Assert.Equal(new[] { "SINGLE NosePart", "SPINE Ballon" }, Decorations());
        // The nose part is fixed on landmark 30; the balloon is anchored to the image's top.
        Vector2 nose = FaceTool.DetectFaceLandmark(webcam.webCamTextureToMatHelper.GetMat())[0][30];
        // Maps the landmark from image pixels, with y growing downward on the 512 image, to world
        // space on the quad. A nose at (256, 300) gives x = (0.5 - 0.5) * 512 = 0 and y = (0.5 -
        // 300/512) * 512 = -44 from the quad's centre.
        Vector3 shown = quad.position + new Vector3((nose.x / 512 - 0.5f) * quad.localScale.x, (0.5f - nose.y / 512) * quad.localScale.y);
        Vector3 part = overlay.TrackedMeshes[0].transform.position;
        Assert.True(Vector2.Distance(shown, part) < 0.5f, $"{part} should be on {shown}");
        // 256 is half the quad's height, so the balloon must sit on the quad's top edge, to two
        // decimal places.
        Assert.Equal(quad.position.y + 256, overlay.TrackedMeshes[1].transform.position.y, 2);
    }

    [Fact]
    public void ClickedFilterIsAppliedAndReselectedOnItsPage()
    {
        SelfieSceneScript scene = Open<SelfieSceneScript>("Selfie");
        StandIn.Run(0.6f);
        // One click must move the selection from page 0 slot 0 to page 1 slot 2. It must also swap
        // the quad material, the blend and vignette textures, the effect object, the music and the
        // decorations together.
        TestKit.Click(pages[1].Items[2].GetComponent<Button>());
        StandIn.Run(0.2f);
        Assert.Empty(StandIn.Exceptions);
        Assert.True(Selected(1, 2));
        Assert.False(Selected(0, 0));
        Material quad = scene.PhotoQuadMesh.sharedMaterial;
        Assert.Equal("Filter8", quad.name);
        // The filter material must still show the live camera texture, so switching filters
        // replaces only the shader side of the quad.
        Assert.Same(webcam.webCamTextureToMatHelper.GetWebCamTexture(), quad.mainTexture);
        Assert.Equal("blend8", scene.BlendView.sharedMaterial.mainTexture.name);
        Assert.Equal("vignette8", scene.BlendView.sharedMaterial.GetTexture("_VignetteTex").name);
        Assert.NotNull(GameObject.Find("Stars(Clone)"));
        Assert.Null(GameObject.Find("Bubbles(Clone)"));
        AudioSource bgm = Singleton<AudioManager>.Instance.BgAudioSource;
        Assert.Equal("8 not-just-a-business", bgm.clip.name);
        Assert.True(bgm.isPlaying);
        Assert.Equal(new[] { "SINGLE WreathPart", "SPINE Leaf" }, Decorations());

        // Opening the scene again checks that the chosen filter survives a reload. Its icon is
        // selected again, and the content is scrolled by -1080, one viewport width, so page 1 is
        // in view.
        Open<SelfieSceneScript>("Selfie");
        StandIn.Run(0.6f);
        Assert.Empty(StandIn.Exceptions);
        Assert.True(Selected(1, 2));
        Assert.Equal(-1080, pages[0].transform.parent.GetComponent<RectTransform>().anchoredPosition.x);
    }

    // Filter 2's premade mask from the data, then a vertical 2x4 sequence without a duration and a spine part with
    // an intro and a follow-up played once.
    [Fact]
    public void FilterPartsBuildTheirMeshStepTheirFramesAndPlayTheirAnimations()
    {
        Open<SelfieSceneScript>("Selfie");
        StandIn.Run(0.6f);
        // The parts of this entry are replaced before the click on page 0 slot 1, so that
        // selection builds the three parts described above.
        FilterInfo info = Singleton<FilterManager>.Instance.FilterInfosCloseMouth[1];
        info.DecoratePart = new[]
        {
            info.DecoratePart[0],
            new DecoratePart("filter1") { renderType = 1, texs = new[] { "Sparkle" }, mats = new[] { "Sparkle" }, fixedAnchor = -1,
                sequenceInfo = new[] { new SequenceFrameInfo { numX = 2, numY = 4, isvertical = 1 } } },
            new DecoratePart("filter1") { renderType = 3, texs = new[] { "Ballon" }, mats = new[] { "Ballon" }, spineName = "Ballon",
                spineData = "Ballon_SkeletonData", spineAnimationName = new[] { "intro", "idle" }, playOnce = true },
        };
        // Played is static and collects every animation name started. It is cleared so that names
        // from the earlier Open stay out of the check.
        Spine.AnimationState.Played.Clear();
        // The click and its frames run on a worker task with a 10 second limit. An endless
        // frame-stepping loop then fails the test with "frames hang" instead of blocking the run.
        Assert.True(Task.Run(() => { TestKit.Click(pages[0].Items[1].GetComponent<Button>()); StandIn.Run(0.2f); }).Wait(10000), "frames hang");
        // Reads the private triangle list by reflection. Each triangle's indices are sorted and
        // joined, so the same triangle in another winding counts once, and the mask mesh must have
        // 40 distinct triangles.
        var tris = (int[])typeof(Mesh).GetField("m_Triangles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(overlay.TrackedMeshes[0].TextureMapHelper.mesh);
        var offsets = typeof(Material).GetField("m_Offsets", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(40, tris.Chunk(3).Select(t => string.Join(",", t.Order())).Distinct().Count());
        var cells = new HashSet<Vector2>();
        // Steps eight frames, one per cell of the 2x4 sheet, and records the _MainTex offset each
        // time. Eight different offsets, all under 1 on both axes, mean every cell was shown once
        // and none left the texture.
        for (int i = 0; i < 8; i++)
        {
            StandIn.Frame();
            cells.Add(((Dictionary<string, Vector2>)offsets.GetValue(overlay.TrackedMeshes[1].TextureMapHelper.mats[0]))["_MainTex"]);
        }
        Assert.Equal(8, cells.Count(c => c.x < 1 && c.y < 1));
        // The exact list means intro and then idle were each started once during these frames.
        Assert.Equal(new[] { "intro", "idle" }, Spine.AnimationState.Played);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void OpeningTheMouthSwitchesToTheOpenMouthEntry()
    {
        Open<SelfieSceneScript>("Selfie");
        StandIn.Run(0.8f);
        GameObject hint = GameObject.Find("Canvas/Panel/Hint");
        // OnOpenMouth is a delegate field, so this calls whatever the scene script hooked onto it,
        // with no landmarks detected at all.
        webcam.OnOpenMouth();
        StandIn.Run(0.2f);
        Assert.Same(Singleton<FilterManager>.Instance.FilterInfosOpenMouth[0], Singleton<FilterManager>.Instance.CurrentSelectedInfo);
        Assert.Equal(new[] { "SINGLE NosePart", "SEQUENCE Sparkle", "SINGLE LipsPart" }, Decorations());
        Assert.Equal("filter1 open", Singleton<AudioManager>.Instance.VoiceOverAudioSource.clip.name);
        // The hint is hidden while the open-mouth entry is active and shown again once the mouth
        // closes.
        Assert.False(hint.activeSelf);
        webcam.OnCloseMouth();
        StandIn.Run(0.2f);
        Assert.Same(Singleton<FilterManager>.Instance.FilterInfosCloseMouth[0], Singleton<FilterManager>.Instance.CurrentSelectedInfo);
        Assert.Equal(new[] { "SINGLE NosePart", "SPINE Ballon" }, Decorations());
        Assert.True(hint.activeSelf);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void MouthOpensWhenTheInnerLipsPartMoreThanAFifthOfItsWidth()
    {
        // No scene is opened here. A bare WebCamTextureScene is fed a hand-made 68-point list in
        // which only points 48, 54, 62 and 66 are set.
        var scene = new GameObject("Quad").AddComponent<WebCamTextureScene>();
        var raised = new List<string>();
        scene.OnOpenMouth = () => raised.Add("open");
        scene.OnCloseMouth = () => raised.Add("close");
        var points = Enumerable.Repeat(Vector2.zero, 68).ToList();
        // Corners 48 and 54 are 50 apart, so a fifth of the width is 10. The upper inner lip,
        // point 62, stays at y 195.
        points[48] = new Vector2(100, 200);
        points[54] = new Vector2(150, 200);
        points[62] = new Vector2(125, 195);
        // At 205 the gap is exactly 10 and nothing is raised; at 205.5 the gap is 10.5 and open is
        // raised; 206 raises nothing more. By 201 or 195 the mouth has closed and close is raised
        // once, so each event fires only on a change.
        foreach (float lower in new[] { 205f, 205.5f, 206f, 201f, 195f })
        {
            points[66] = new Vector2(125, lower);
            scene.UpdateMouth(points);
        }
        Assert.Equal(new[] { "open", "close" }, raised);
    }

    [Fact]
    public void SwitchCameraInitialisesTheOtherCamera()
    {
        SelfieSceneScript scene = Open<SelfieSceneScript>("Selfie");
        WebCamTextureToMatHelper helper = webcam.webCamTextureToMatHelper;
        // The starting side is read first, so the test works whichever camera was requested and
        // expects the opposite one after the click.
        bool front = helper.requestedIsFrontFacing;
        int inits = 0;
        // The listener is added after Open, so inits counts only the re-initialisation caused by
        // the switch, and that must happen exactly once.
        helper.onInitialized.AddListener(() => inits++);
        TestKit.Click(scene.SwitchCameraBtn);
        Assert.Equal(!front, helper.requestedIsFrontFacing);
        Assert.Equal(1, inits);
        Assert.True(helper.IsPlaying());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AVideoAdPausesTheCameraUntilItCloses()
    {
        Open<SelfieSceneScript>("Selfie");
        WebCamTextureToMatHelper helper = webcam.webCamTextureToMatHelper;
        // Calls the show and remove handlers directly for the Video type, with no ad involved. The
        // camera must stop on show and play again on remove.
        PluginManager.Instance.OnAdsShowHandler(AdType.Video);
        Assert.False(helper.IsPlaying());
        PluginManager.Instance.OnAdsRemoveHandler(AdType.Video);
        Assert.True(helper.IsPlaying());
    }

    [Theory]
    [InlineData(EditType.PhotoEdit, "PhotoEdit", "Edit", true)]
    [InlineData(EditType.MakeUp, "MakeUpEdit", "Make Up", false)]
    public void ShutterSavesTheScreenAndOpensTheEditor(EditType mode, string editor, string title, bool album)
    {
        // The mode is set before Open because the album button is checked as soon as the scene is
        // open. It is shown only in PhotoEdit mode.
        Singleton<EditManager>.Instance.SetEditType(mode);
        SelfieSceneScript scene = Open<SelfieSceneScript>("Selfie");
        Assert.Equal(album, scene.AlbumBtn.gameObject.activeSelf);
        // onClick is invoked directly. The 0.7 seconds that follow must cover the capture, the
        // save and the change to the editor scene.
        scene.takePhotoBtn.GetComponent<Button>().onClick.Invoke();
        StandIn.Run(0.7f);
        Assert.Equal(editor, SceneManager.GetActiveScene().name);
        SceneData data = Singleton<GameMgr>.Instance.GetSceneData(editor);
        Assert.Equal(ContentType.Texture, data.ContentType);
        Assert.Equal(title, data.SceneTitle);
        Assert.Equal("Selfie", data.BackSceneName);
        // The 2x2 size does not matter, because LoadImage resizes the texture to the decoded file.
        // The check therefore compares the saved photo's size with the screen's.
        var photo = new Texture2D(2, 2);
        Assert.True(photo.LoadImage(File.ReadAllBytes(data.SceneContent)));
        Assert.Equal((Screen.width, Screen.height), (photo.width, photo.height));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void VideoSceneStartsTheSameCameraAndFilters()
    {
        // The Video scene goes through the same Open wiring with VideoSceneScript and must give
        // the same quad size, first selection and decorations as the Selfie scene.
        Open<VideoSceneScript>("Video");
        StandIn.Run(0.8f);
        Assert.Empty(StandIn.Exceptions);
        Assert.Equal(new Vector3(512, 512, 1), webcam.transform.localScale);
        Assert.True(Selected(0, 0));
        Assert.Equal(new[] { "SINGLE NosePart", "SPINE Ballon" }, Decorations());
    }
}
