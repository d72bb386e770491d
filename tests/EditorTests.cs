// Tests of the photo editor (stickers, frames, text bubbles, animated stickers, gestures, OK, Back),
// the makeup flow and the gallery pick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ImageAndVideoPicker;
using Plugin_Ext;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test opens a scene through TestKit or GameMgr, rebuilds the editor's objects by hand when
/// PhotoEdit loads, drives it with clicks, raycast taps and touch frames fed through StandIn, and
/// ends by asserting that StandIn recorded no exceptions.
/// </summary>
public class EditorTests
{
    // PanelScalar doubles the 1080x1920 canvas; pages are (2160 - 348) wide, so cells are 1812 / 8 * 2 = 453.
    const float Cell = 453, PanelHeight = 2.8f * Cell, PanelY = PanelHeight + 188;
    /// <summary>
    /// Centre is the middle of the 1080 by 1920 screen, where tapping selects a freshly added
    /// sticker; Elsewhere is 540 pixels higher in the same column, and the tests use it as a point
    /// off every sticker.
    /// </summary>
    static readonly Vector2 Centre = new Vector2(540, 960), Elsewhere = new Vector2(540, 1500);

    /// <summary>
    /// Set by BuildEditor when the editor scene loads; every test that opens the editor reads the
    /// photo, mask, title and panels through it.
    /// </summary>
    PhotoEditSceneScript edit;
    /// <summary>
    /// Four pages of eight icons, filled by BuildEditor; AddSticker clicks pages[page].Items[item].
    /// </summary>
    StickerPageScript[] pages;

    public EditorTests()
    {
        // xUnit builds a new instance for each test, so this reset runs before every one of them.
        TestKit.Reset();
    }

    /// <summary>
    /// Creates a named UI object under parent; with stretch, its anchors span the whole parent and
    /// a zero sizeDelta makes it exactly the parent's size.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, bool stretch = false)
    {
        var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        // False keeps the new rect's local values instead of preserving its world pose under the
        // parent's scaling.
        rt.SetParent(parent, false);
        if (stretch)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
        }
        return rt;
    }

    /// <summary>
    /// Makes a child rect under parent and returns its T, reusing a T already on the object, such
    /// as the RectTransform that Rect attaches, instead of adding a second one.
    /// </summary>
    static T Add<T>(Component parent, string name, bool stretch = false) where T : Component
    {
        GameObject obj = Rect(name, parent.transform, stretch).gameObject;
        return obj.GetComponent<T>() ?? obj.AddComponent<T>();
    }

    // The PhotoEdit (or MakeUpEdit) scene as it holds its objects, under a PanelScalar on the root Canvas.
    void BuildEditor()
    {
        // Everything below hangs from this PanelScalar, which also receives PhotoEditSceneScript
        // and is activated last.
        var scalar = TestKit.Make<PanelScalar>(TestKit.Canvas(), "Panel", false);
        var area = Add<RectTransform>(scalar, "PhotoArea", true);
        var touch = Add<GlobalTouch>(area, "GlobalTouch", true);
        var mask = Add<Mask>(area, "PhotoMask");
        var view = Add<RawImage>(mask, "PhotoView");
        var frame = Add<RawImage>(mask, "PhotoFrame");
        // With both images off as raycast targets, a tap over the bare photo passes them by, so
        // the top hit is whatever lies beneath instead of the photo or its frame.
        view.raycastTarget = frame.raycastTarget = false;
        // Decals are parented here; AddSticker and the child-count checks look only at this rect.
        var decals = Add<RectTransform>(mask, "EditAreaPanel", true);
        var panel = Add<ControlPanel>(area, "ControlPanel");
        panel.gameObject.AddComponent<BoxCollider>();
        Add<Image>(panel, "Container");
        var buttons = Rect("ButtonPanel", panel.transform);
        // The five buttons are named 1 to 5 in this order, and the tests index
        // ButtonElement.Buttons by the same positions: 0 deletes, 1 and 3 flip, 4 opens text, and
        // the third gets no click, so the hold test can count its presses on their own.
        UnityAction[] clicks = { panel.OnClickDelete, panel.OnClickHorizontal, null, panel.OnClickVertical, panel.OnClickEnterText };
        for (int i = 0; i < 5; i++)
        {
            var button = Add<ButtonElement>(buttons, (i + 1).ToString());
            button.gameObject.AddComponent<Image>();
            if (clicks[i] != null)
            {
                button.onClick.AddListener(clicks[i]);
            }
        }
        var header = Rect("HeaderPart", scalar.transform);
        // With anchors along the bottom edge and the pivot at the top centre, anchoredPosition.y
        // is the height of the panel's top edge above the bottom: PanelY puts its lower edge 188
        // above the screen bottom, and the hidden -21 puts its top just below it.
        var bottom = Add<BottomPanelManager>(scalar, "BottomStickerPart");
        bottom.rectTransform.anchorMin = Vector2.zero;
        bottom.rectTransform.anchorMax = Vector2.right;
        bottom.rectTransform.pivot = new Vector2(0.5f, 1);
        bottom.bottomPanelCheck = Add<Button>(scalar, "BottomPanelCheck");
        var snap = Add<ScrollSnapRect>(bottom, "Scroll");
        snap.gameObject.AddComponent<ScrollRect>();
        // The scroll rect views its own rect and scrolls the new Content rect, where the pages are
        // placed.
        snap.TargetScroll.viewport = (RectTransform)snap.transform;
        snap.TargetScroll.content = Rect("Content", snap.transform);
        // Each icon is a Button with an Image plus children named selectIcon and lockIcon, which
        // the frame test finds by name; StickerIconScript is added only after these children
        // exist.
        pages = new StickerPageScript[4];
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i] = Add<StickerPageScript>(snap.TargetScroll.content, "Page" + i);
            pages[i].gameObject.AddComponent<GridLayoutGroup>();
            pages[i].Items = new StickerIconScript[8];
            for (int j = 0; j < 8; j++)
            {
                var icon = Add<Button>(pages[i], "Icon" + j);
                icon.gameObject.AddComponent<Image>();
                Add<Image>(icon, "selectIcon");
                Add<Image>(icon, "lockIcon");
                pages[i].Items[j] = icon.gameObject.AddComponent<StickerIconScript>();
            }
        }
        edit = scalar.gameObject.AddComponent<PhotoEditSceneScript>();
        edit.PhotoArea = area;
        edit.PhotoMask = mask;
        edit.PhotoView = view;
        edit.PhotoFrame = frame;
        edit.EditAreaPanel = decals;
        edit.GlobalTouchScript = touch;
        edit.HeaderPart = header;
        edit.BottomStickerPart = bottom.rectTransform;
        edit.BackBtn = Add<Button>(header, "Back");
        edit.OkBtn = Add<Button>(header, "Ok");
        edit.title = Add<TMP_Text>(header, "Title");
        // Activation comes only after every field of edit is assigned, so code that runs when the
        // objects become active finds them set.
        scalar.gameObject.SetActive(true);
    }

    void BuildEditorOnLoad(string sceneName)
    {
        // Declared as null first so the lambda can refer to itself when it unsubscribes.
        UnityAction<Scene, LoadSceneMode> handler = null;
        handler = (scene, mode) =>
        {
            // Loads of other scenes, such as Selfie or Loading on the way, leave the handler
            // waiting; the first matching load removes it, so a later reload of that scene does
            // not build a second editor.
            if (scene.name == sceneName)
            {
                SceneManager.sceneLoaded -= handler;
                BuildEditor();
            }
        };
        SceneManager.sceneLoaded += handler;
    }

    // Home set PhotoEdit; Selfie (its canvas under a PanelScalar like every scene's) saved the photo and opened the editor.
    void OpenEditor(int width = 90, int height = 160, string back = "Selfie")
    {
        EditManager.Instance.SetEditType(EditType.PhotoEdit);
        TestKit.LoadScene(C.SELFIE_SCENE_NAME, () => TestKit.Make<PanelScalar>(TestKit.Canvas()).gameObject.SetActive(true));
        StandIn.Frame();
        string path = C.GetTextureName(C.TEX_KEY_PHOTO);
        // The photo is a blank PNG of the requested size, written where C.GetTextureName puts it,
        // so tests can read its width and height back from PhotoView.texture.
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
        // SceneContent points the editor at that file, SceneTitle becomes the title text and
        // BackSceneName is where Back leads, as the Back test checks.
        GameMgr.Instance.SetSceneData(C.PHOTO_EDIT_SCENE, new SceneData { SceneTitle = "Edit", BackSceneName = back, SceneContent = path });
        // The build handler is registered before the load starts so it sees the PhotoEdit
        // sceneLoaded event.
        BuildEditorOnLoad(C.PHOTO_EDIT_SCENE);
        GameMgr.Instance.LoadScene(C.PHOTO_EDIT_SCENE);
        StandIn.Run(0.2f);
    }

    Decal AddSticker(int page, int item)
    {
        TestKit.Click(pages[page].Items[item].GetComponent<Button>());
        // Returns the newest decal under EditAreaPanel, or null when there are none; a click that
        // adds no decal, like the frame sticker, leaves this returning whatever was last there.
        return edit.EditAreaPanel.GetComponentsInChildren<Decal>().LastOrDefault();
    }

    /// <summary>
    /// The control panel is reached through its static Instance, not through a reference built
    /// here.
    /// </summary>
    static ControlPanel Panel => ControlPanel.Instance;

    // The touch feed (and the mouse Unity derives from the first finger) for one frame.
    static void Fingers(params (Vector2 pos, Vector2 delta)[] fingers)
    {
        int before = StandIn.Touches.Count;
        StandIn.Touches.Clear();
        for (int i = 0; i < fingers.Length; i++)
        {
            // A finger beyond last frame's count begins; the others are stationary or moved by
            // their delta. Example: after an empty frame, Two gives both fingers Began, and the
            // next Two, with non-zero deltas, gives both Moved.
            var phase = i >= before ? TouchPhase.Began : fingers[i].delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            StandIn.Touches.Add(new Touch { fingerId = i, position = fingers[i].pos, deltaPosition = fingers[i].delta, phase = phase });
        }
        // The mouse button is held exactly while any finger is down; its position follows the
        // first finger and stays at its last place when all are lifted.
        StandIn.MouseButtons[0] = fingers.Length > 0;
        if (fingers.Length > 0)
        {
            StandIn.MousePosition = fingers[0].pos;
        }
        StandIn.Frame();
    }

    // Two fingers about the screen centre, dist apart at angle degrees, moved from where they were.
    static void Two(float dist, float angle, float lastDist, float lastAngle)
    {
        // Arm is half the span between the fingers, pointing from the centre towards one finger at
        // the given angle.
        Vector2 Arm(float d, float a) => new Vector2(Mathf.Cos(a * Mathf.Deg2Rad), Mathf.Sin(a * Mathf.Deg2Rad)) * d / 2;
        Vector2 arm = Arm(dist, angle), last = Arm(lastDist, lastAngle);
        // Each finger's delta is its position now minus its position last frame. Example: Two(300,
        // 0, 200, 0) puts the fingers at (390, 960) and (690, 960), with deltas (-50, 0) and (50,
        // 0).
        Fingers((Centre - arm, last - arm), (Centre + arm, arm - last));
    }

    // No input module here: a tap's press and release go to the handler above the top raycast hit, as the EventSystem sends them.
    static void Tap(Vector2 pos)
    {
        var hits = new List<RaycastResult>();
        var data = new PointerEventData(EventSystem.current) { position = pos };
        EventSystem.current.RaycastAll(data, hits);
        // Only the topmost result counts; when nothing is hit, no pointer handler is called and
        // only the touch frames are fed.
        Transform hit = hits.Count > 0 ? hits[0].gameObject.transform : null;
        // The press reaches its handler before the frame with the finger down, and the release
        // reaches it before the frame that lifts the finger, so both the pointer handlers and the
        // touch polling see one tap.
        Handler<IPointerDownHandler>(hit)?.OnPointerDown(data);
        Fingers((pos, Vector2.zero));
        Handler<IPointerUpHandler>(hit)?.OnPointerUp(data);
        Fingers();
    }

    /// <summary>
    /// Walks from t up through its parents and returns the nearest component implementing T, or
    /// null when t is null or none has one.
    /// </summary>
    static T Handler<T>(Transform t) where T : class
    {
        for (; t != null; t = t.parent)
        {
            if (t.GetComponent<T>() is T handler)
            {
                return handler;
            }
        }
        return null;
    }

    [Fact]
    public void StartLaysTheEditorOutAndAStillStickerAddsADecalOfItsAspect()
    {
        OpenEditor();
        // The 90 by 160 photo has the canvas's 9:16 shape, and view and mask are expected at the
        // full doubled canvas of 2160 by 3840.
        Assert.Equal(new Vector2(90, 160), new Vector2(edit.PhotoView.texture.width, edit.PhotoView.texture.height));
        Assert.Equal(new Vector2(2160, 3840), edit.PhotoView.rectTransform.sizeDelta);
        Assert.Equal(new Vector2(2160, 3840), edit.PhotoMask.rectTransform.sizeDelta);
        Assert.Equal(1812, pages[3].rectTransform.sizeDelta.x);
        Assert.Equal(new Vector2(Cell, Cell), pages[3].GetComponent<GridLayoutGroup>().cellSize);
        Assert.Equal(PanelHeight, edit.BottomStickerPart.sizeDelta.y, 2);
        Assert.Equal(PanelY, edit.BottomStickerPart.anchoredPosition.y, 2);
        Assert.Equal("Edit", edit.title.text);

        Decal decal = AddSticker(0, 1);
        Assert.Equal(50, decal.decalInfo.id);
        // 162 by 121.5 keeps a 4:3 aspect.
        Assert.Equal(new Vector2(162, 121.5f), decal.RectTran.sizeDelta);
        // A sticker from the last page adds a second decal instead of replacing the first.
        Assert.Equal(74, AddSticker(3, 1).decalInfo.id);
        Assert.Equal(2, edit.EditAreaPanel.childCount);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AFrameStickerSetsTheFrameAndASecondClickRemovesIt()
    {
        OpenEditor();
        // Found by the child name that BuildEditor gave each icon.
        Transform selected = pages[0].Items[0].transform.Find("selectIcon");
        AddSticker(0, 0);
        Assert.Equal("frame.png", edit.PhotoFrame.texture.name);
        // The frame narrows both the frame image and the mask to 1920 by 3840 while the height
        // stays at 3840.
        Assert.Equal(new Vector2(1920, 3840), edit.PhotoFrame.rectTransform.sizeDelta);
        Assert.Equal(new Vector2(1920, 3840), edit.PhotoMask.rectTransform.sizeDelta);
        Assert.True(selected.gameObject.activeSelf);

        // Clicking the same icon again clears the frame to transparent, restores the mask width to
        // 2160 and hides the select mark, and no decal is left behind.
        AddSticker(0, 0);
        Assert.Equal(Color.clear, edit.PhotoFrame.color);
        Assert.Equal(new Vector2(2160, 3840), edit.PhotoMask.rectTransform.sizeDelta);
        Assert.False(selected.gameObject.activeSelf);
        Assert.Equal(0, edit.EditAreaPanel.childCount);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ATextBubbleGetsItsInputFieldAndTheTextButtonOpensItForTyping()
    {
        OpenEditor();
        var bubble = Assert.IsType<TextBubbleDecal>(AddSticker(0, 2));
        // A frame runs first so the bubble's input field is laid out before its rect is read.
        StandIn.Frame();
        Assert.Equal(new Vector2(432, 216), bubble.RectTran.sizeDelta);
        RectTransform field = bubble.InputRectTransform;
        var corners = new[] { field.anchorMin.x, field.anchorMin.y, field.anchorMax.x, field.anchorMax.y, field.rect.width, field.rect.height };
        // Rounding to four places absorbs float noise; the field spans 0.1 to 0.9 across and 0.3
        // to 0.8 up, so 432 by 216 gives 0.8 × 432 = 345.6 by 0.5 × 216 = 108.
        Assert.Equal(new[] { 0.1f, 0.3f, 0.9f, 0.8f, 345.6f, 108 }, corners.Select(v => (float)Math.Round(v, 4)));
        Assert.False(bubble.InputScript.isFocused);

        // Selecting the bubble brings up the text button, and clicking that button focuses the
        // field and makes its text a raycast target.
        Tap(Centre);
        Assert.Same(bubble, Panel.editDecal);
        Button text = ButtonElement.Buttons[4];
        Assert.True(text.gameObject.activeSelf);
        TestKit.Click(text);
        Assert.True(bubble.InputScript.isFocused);
        Assert.True(bubble.InputScript.textComponent.raycastTarget);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AnAnimatedStickerStepsThroughItsFramesOnceReleased()
    {
        OpenEditor();
        var anim = Assert.IsType<AnimationDecal>(AddSticker(0, 3));
        Assert.Equal(new Vector2(216, 216), anim.RectTran.sizeDelta);
        // m_UVRect is private on Decal, so the current frame's UV rect is read by reflection.
        FieldInfo uv = typeof(Decal).GetField("m_UVRect", BindingFlags.Instance | BindingFlags.NonPublic);
        Tap(Centre);
        Assert.Same(anim, Panel.editDecal);
        // Playback is watched only after this tap has deselected the decal.
        Tap(Elsewhere);
        Assert.Null(Panel.editDecal);
        var seen = new List<Rect>();
        // Records the UV rects of 36 consecutive frames, starting afresh on each call; the asserts
        // need all eight cells and a return to the first within them.
        void Watch()
        {
            seen.Clear();
            for (int i = 0; i < 36; i++)
            {
                seen.Add((Rect)uv.GetValue(anim));
                StandIn.Frame();
            }
        }
        Watch();
        // The vertical layout runs along rows of four: frame i sits at column i % 4 and row i / 4,
        // so frame 5 is (0.25, 0.5).
        var frames = Enumerable.Range(0, 8).Select(i => new Rect(i % 4 * 0.25f, i / 4 * 0.5f, 0.25f, 0.5f));
        // Distinct keeps first appearances in order, so this checks both that exactly these eight
        // cells appear and that they appear in this order.
        Assert.Equal(frames, seen.Distinct());
        // After the last frame first shows, the first frame shows again, so the sequence loops.
        Assert.Contains(seen[0], seen.Skip(seen.IndexOf(frames.Last())));

        // The same sheet laid out horizontally runs down its columns of two cells.
        Tap(Centre);
        // The layout is changed while the decal is selected, and Initialize runs again so the
        // decal works from the changed sequence.
        anim.decalInfo.sequence.isvertical = 0;
        anim.Initialize();
        Tap(Elsewhere);
        Watch();
        // Frame i now sits at column i / 2 and row i % 2, so frame 5 is (0.5, 0.5).
        Assert.Equal(Enumerable.Range(0, 8).Select(i => new Rect(i / 2 * 0.25f, i % 2 * 0.5f, 0.25f, 0.5f)), seen.Distinct());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void PressingSelectsAndFramesADecalPinchZoomsWithinLimitsTwistTurnsAndOneFingerMoves()
    {
        OpenEditor();
        Decal decal = AddSticker(0, 1);
        Tap(Centre);
        Assert.Same(decal, Panel.editDecal);
        Assert.True(Panel.gameObject.activeSelf);
        Assert.Equal(new Vector2(175 + 128, 175 + 128), Panel.RectTran.sizeDelta);

        // The first Two starts both fingers; each following step spreads them 100 further apart.
        Two(200, 0, 200, 0);
        for (int d = 300; d <= 600; d += 100)
        {
            Two(d, 0, d - 100, 0);
        }
        // 648 by 486 is four times the starting 162 by 121.5, although the fingers spread only
        // from 200 to 600.
        Assert.Equal(new Vector2(648, 486), decal.RectTran.sizeDelta);
        // Lifting both fingers ends the pinch, so the next Two starts a new one at 600.
        Fingers();
        Two(600, 0, 600, 0);
        for (int d = 550; d >= 350; d -= 50)
        {
            Two(d, 0, d + 50, 0);
        }
        // Closing from 600 to 350 leaves half of the start, 81 by 60.75.
        Assert.Equal(new Vector2(81, 60.75f), decal.RectTran.sizeDelta);
        Fingers();

        for (int a = 0; a <= 30; a += 10)
        {
            // The first step repeats angle 0 so both fingers begin before any turn; each later
            // frame twists them 10 degrees, 30 in all.
            Two(200, a, 200, Math.Max(a - 10, 0));
        }
        // The expected turn is 30 × π / 2, about 47.1 degrees, compared to one decimal through
        // DeltaAngle, so an angle past 180 compares as negative.
        Assert.Equal(30 * Mathf.PI / 2, Mathf.DeltaAngle(0, decal.transform.eulerAngles.z), 1);
        Fingers();

        // One finger begins at the centre and then moves by (30, 40); the decal moves from the
        // origin by exactly that delta, and the control panel follows it.
        Fingers((Centre, Vector2.zero));
        Fingers((Centre + new Vector2(30, 40), new Vector2(30, 40)));
        Fingers();
        Assert.Equal(new Vector3(30, 40, 0), decal.transform.localPosition);
        Assert.Equal(decal.transform.localPosition, Panel.transform.localPosition);
        Assert.Same(decal, Panel.editDecal);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ATapElsewhereDeselectsFlipsTurnTheDecalOverAndDeleteRemovesIt()
    {
        OpenEditor();
        Decal decal = AddSticker(0, 1);
        Tap(Centre);
        // Tapping off the sticker while it is selected only deselects it: the bottom panel stays
        // at PanelY, unlike a tap on the bare photo with nothing selected.
        Tap(Elsewhere);
        Assert.Null(Panel.editDecal);
        Assert.False(Panel.gameObject.activeSelf);
        Assert.Equal(PanelY, edit.BottomStickerPart.anchoredPosition.y, 2);

        Tap(Centre);
        Assert.Same(decal, Panel.editDecal);
        // Held, a button fires onPress every frame and onLongPress once after a second; lifted, neither.
        ButtonElement hold = ButtonElement.Buttons[2];
        int pressed = 0, longPressed = 0;
        hold.onPress.AddListener(() => pressed++);
        hold.onLongPress.AddListener(() => longPressed++);
        // The button is pressed and released through its own pointer handlers, not through a
        // raycast tap.
        hold.OnPointerDown(new PointerEventData(EventSystem.current));
        StandIn.Run(1.1f);
        hold.OnPointerUp(new PointerEventData(EventSystem.current));
        StandIn.Run(0.5f);
        // 33 presses come over the 1.1 seconds held and none after release, with exactly one long
        // press.
        Assert.Equal((33, 1), (pressed, longPressed));
        TestKit.Click(ButtonElement.Buttons[1]);
        // The horizontal flip turns the decal's right axis to point left while up still points up.
        Assert.Equal(-1, (decal.transform.rotation * Vector3.right).x, 3);
        Assert.Equal(1, (decal.transform.rotation * Vector3.up).y, 3);
        TestKit.Click(ButtonElement.Buttons[3]);
        // The vertical flip then turns up to point down.
        Assert.Equal(-1, (decal.transform.rotation * Vector3.up).y, 3);

        // Material and shader are captured before deleting, because the decal's references are
        // gone afterwards.
        Material material = decal.material;
        Shader shader = material.shader;
        TestKit.Click(ButtonElement.Buttons[0]);
        // Unity's overloaded == reports a destroyed object as null even though the C# reference
        // remains, which Assert.Null would not see.
        Assert.True(decal == null);
        // Delete destroys the decal's material and shader as well.
        Assert.True(material == null && shader == null);
        Assert.Equal(0, edit.EditAreaPanel.childCount);
        Assert.False(Panel.gameObject.activeSelf);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ATapOnTheBarePhotoHidesTheBottomPanelAndASecondBringsItBack()
    {
        OpenEditor();
        Tap(Elsewhere);
        // After a second the bottom panel has moved to -21, its top just below the screen bottom,
        // and the check button is shown.
        StandIn.Run(1);
        Assert.Equal(-21, edit.BottomStickerPart.anchoredPosition.y, 2);
        Assert.True(FindObject<BottomPanelManager>().bottomPanelCheck.gameObject.activeSelf);

        Tap(Elsewhere);
        StandIn.Run(0.5f);
        Assert.Equal(PanelY, edit.BottomStickerPart.anchoredPosition.y, 2);
        Assert.Empty(StandIn.Exceptions);
    }

    /// <summary>
    /// Gives the first loaded active object of type T, or null when there is none.
    /// </summary>
    static T FindObject<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    [Fact]
    public void OkHidesTheEditingPartsWritesThePhotoAndOpensSaveAndShare()
    {
        // A 60 by 120 photo has a 1:2 shape, which the saved 960 by 1920 shot keeps.
        OpenEditor(60, 120);
        AddSticker(0, 1);
        // A decal is added and selected first, so OK must hide the control panel too.
        Tap(Centre);
        TestKit.Click(edit.OkBtn);
        Assert.False(edit.HeaderPart.gameObject.activeSelf);
        Assert.False(edit.BottomStickerPart.gameObject.activeSelf);
        Assert.False(Panel.gameObject.activeSelf);

        StandIn.Run(0.1f);
        Assert.Equal(C.SAVE_AND_SHARE_SCENE, SceneManager.GetActiveScene().name);
        SceneData data = GameMgr.Instance.GetSceneData(C.SAVE_AND_SHARE_SCENE);
        Assert.Equal((ContentType.Texture, "Save", C.PHOTO_EDIT_SCENE), (data.ContentType, data.SceneTitle, data.BackSceneName));
        var shot = new Texture2D(2, 2);
        // LoadImage resizes the 2 by 2 texture to the file's size and returns false on a file it
        // cannot decode.
        Assert.True(shot.LoadImage(File.ReadAllBytes(data.SceneContent)));
        Assert.Equal((960, 1920), (shot.width, shot.height));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void BackReturnsToTheBackSceneAndToHomeThroughLoading()
    {
        OpenEditor();
        TestKit.Click(edit.BackBtn);
        Assert.Equal(C.SELFIE_SCENE_NAME, SceneManager.GetActiveScene().name);

        // A second OpenEditor, with Home as the back scene, goes through the Selfie scene again.
        OpenEditor(back: C.HOME_SCENE_NAME);
        TestKit.Click(edit.BackBtn);
        // Back to Home goes through Loading, which is left holding Home as the scene to load next.
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(C.HOME_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        Assert.Empty(StandIn.Exceptions);
    }

    // Home's Comic way in: Loading with the SCENE_NAME and DELAY_TIME that Comic sets, then MakeUp loaded additively.
    static MakeUpPopWindow OpenMakeUp()
    {
        EditManager.Instance.SetEditType(EditType.MakeUp);
        LoadingSceneScript.SCENE_NAME = C.MAKEUP_SCENE_NAME;
        LoadingSceneScript.DELAY_TIME = 3.5f;
        UnityAction<Scene, LoadSceneMode> build = null;
        build = (scene, mode) =>
        {
            if (scene.name == C.MAKEUP_SCENE_NAME)
            {
                SceneManager.sceneLoaded -= build;
                // MakeUp's objects are built only when its scene loads; the test then expects the
                // pop window under the same canvas parent.
                TestKit.Make<MakeUpSceneScript>(TestKit.Canvas()).gameObject.SetActive(true);
            }
        };
        SceneManager.sceneLoaded += build;
        TestKit.LoadScene(C.LOADING_SCENE_NAME, () =>
        {
            var loading = TestKit.Make<LoadingSceneScript>(TestKit.Canvas());
            loading.LogoAnim.sizeDelta = new Vector2(600, 600);
            loading.gameObject.SetActive(true);
        });
        // 4.1 seconds outlasts the 3.5 second DELAY_TIME, so MakeUp has loaded and Loading is gone
        // before the window is looked up.
        StandIn.Run(4.1f);
        return FindObject<MakeUpPopWindow>();
    }

    [Fact]
    public void MakeUpAsksForAlbumOrPhotoAndPhotoGoesThroughLoadingToSelfie()
    {
        MakeUpPopWindow window = OpenMakeUp();
        Assert.Null(FindObject<LoadingSceneScript>());
        Assert.Same(FindObject<MakeUpSceneScript>().transform.parent, window.transform.parent);
        Assert.Equal("Choose from album or take a photo?", window.msgText.text);
        TestKit.Click(window.takePhotoBtn.GetComponent<Button>());
        StandIn.Run(0.6f);
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(C.SELFIE_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void MakeUpAlbumPicksFromTheGalleryWithPermissionAndACancelReturnsToMakeUp()
    {
        // With permission denied the album module is never entered and MakeUp stays.
        Environment.SetEnvironmentVariable("PERMISSION", "deny");
        // Each step reopens MakeUp through Loading before clicking the album button.
        TestKit.Click(OpenMakeUp().albumBtn.GetComponent<Button>());
        StandIn.Run(0.6f);
        Assert.DoesNotContain(C.MODULE_NAME_ALBUM, ModuleManager.Entered);
        Assert.NotNull(FindObject<MakeUpSceneScript>());

        // Clearing PERMISSION lets the album module be entered.
        Environment.SetEnvironmentVariable("PERMISSION", null);
        TestKit.Click(OpenMakeUp().albumBtn.GetComponent<Button>());
        StandIn.Run(0.6f);
        Assert.Contains(C.MODULE_NAME_ALBUM, ModuleManager.Entered);
        Assert.Equal(C.MAKEUP_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Null(FindObject<MakeUpSceneScript>());

        // With GALLERY_IMAGE naming the face photo, the pick leads to MakeUpEdit, whose content
        // file decodes to a 512 by 512 image and whose Back leads Home.
        Environment.SetEnvironmentVariable("GALLERY_IMAGE", TestKit.FacePhoto);
        TestKit.Click(OpenMakeUp().albumBtn.GetComponent<Button>());
        StandIn.Run(0.6f);
        Assert.Equal(C.MAKEUP_EDIT_SCENE_NAME, SceneManager.GetActiveScene().name);
        SceneData data = GameMgr.Instance.GetSceneData(C.MAKEUP_EDIT_SCENE_NAME);
        Assert.Equal(("Edit", C.HOME_SCENE_NAME), (data.SceneTitle, data.BackSceneName));
        var picked = new Texture2D(2, 2);
        Assert.True(picked.LoadImage(File.ReadAllBytes(data.SceneContent)));
        Assert.Equal((512, 512), (picked.width, picked.height));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void HomeAlbumPicksAnImageAndTheEditorLoadsIt()
    {
        Environment.SetEnvironmentVariable("GALLERY_IMAGE", TestKit.FacePhoto);
        HomeSceneScript home = null;
        TestKit.LoadScene(C.HOME_SCENE_NAME, () =>
        {
            var scalar = TestKit.Make<PanelScalar>(TestKit.Canvas());
            // The Home script is made without filling, so the logo is attached and assigned before
            // TestKit.Fill runs.
            home = TestKit.Make<HomeSceneScript>(scalar.transform, fill: false);
            var logo = new GameObject("Logo", typeof(RectTransform), typeof(SkeletonGraphic), typeof(Button));
            logo.transform.SetParent(home.transform, false);
            home.LogoAnim = home.logoAnim = logo.GetComponent<SkeletonGraphic>();
            TestKit.Fill(home);
            home.mask.SetActive(false);
            home.gameObject.SetActive(true);
            scalar.gameObject.SetActive(true);
        });
        StandIn.Run(7.1f);
        // Registered after Home has run its 7.1 seconds and before the album click, so the build
        // waits for the PhotoEdit load that the pick leads to.
        BuildEditorOnLoad(C.PHOTO_EDIT_SCENE);
        TestKit.Click(home.Album.GetComponent<Button>());
        StandIn.Run(3.3f);
        Assert.Equal(C.PHOTO_EDIT_SCENE, SceneManager.GetActiveScene().name);
        Assert.Contains(C.MODULE_NAME_ALBUM, ModuleManager.Entered);
        SceneData data = GameMgr.Instance.GetSceneData(C.PHOTO_EDIT_SCENE);
        Assert.Equal(C.HOME_SCENE_NAME, data.BackSceneName);
        Assert.True(File.Exists(data.SceneContent));
        // The editor shows the picked 512 by 512 face photo, not a blank one.
        Assert.Equal((512, 512), (edit.PhotoView.texture.width, edit.PhotoView.texture.height));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void RotateTextureKeepsUpTurnsAndFlipsTheOthersAndGivesNullForAnUnknownOrientation()
    {
        var source = new Texture2D(4, 3);
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 3; y++)
            {
                // Red x / 4 and green y / 4 differ for every pixel of the 4 by 3 texture, so each
                // result pixel traces to exactly one source pixel.
                source.SetPixel(x, y, new Color(x / 4f, y / 4f, 0.5f));
            }
        }
        source.Apply();
        // Up gives back the very same texture instance; an orientation outside the enum gives
        // null.
        Assert.Same(source, ImagePickerUtils.RotateTexture(source, ImageOrientation.Up));
        Assert.Null(ImagePickerUtils.RotateTexture(source, (ImageOrientation)99));
        // Where each pixel of the result comes from: a half turn, a quarter turn clockwise and anticlockwise, two flips, two mirrors.
        var cases = new (ImageOrientation orientation, int width, int height, Func<int, int, (int, int)> from)[]
        {
            (ImageOrientation.Up2, 4, 3, (x, y) => (3 - x, 2 - y)),
            (ImageOrientation.Left, 3, 4, (x, y) => (3 - y, x)),
            (ImageOrientation.Left2, 3, 4, (x, y) => (y, 2 - x)),
            (ImageOrientation.Right, 4, 3, (x, y) => (x, 2 - y)),
            (ImageOrientation.Right2, 4, 3, (x, y) => (3 - x, y)),
            (ImageOrientation.UpMirrored, 4, 3, (x, y) => (3 - x, y)),
            (ImageOrientation.DownMirrored, 4, 3, (x, y) => (x, 2 - y)),
        };
        foreach (var c in cases)
        {
            // Each case maps a result pixel to its source. Example: Left gives a 3 by 4 result
            // whose pixel (0, 0) comes from source (3, 0) and (2, 3) from (0, 2); in this table
            // Right matches DownMirrored and Right2 matches UpMirrored.
            Texture2D turned = ImagePickerUtils.RotateTexture(source, c.orientation);
            Assert.Equal((c.width, c.height), (turned.width, turned.height));
            for (int x = 0; x < c.width; x++)
            {
                for (int y = 0; y < c.height; y++)
                {
                    (int sx, int sy) = c.from(x, y);
                    Assert.Equal(source.GetPixel(sx, sy), turned.GetPixel(x, y));
                }
            }
        }
    }
}
