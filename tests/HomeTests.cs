// Tests of the Home scene's intro and buttons, the rate-us prompt, the back key and the pop-up windows.
using System;
using System.Reflection;
using Plugin_Ext;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from a reset and, where it checks, ends by asserting that StandIn.Exceptions is
/// empty, so any exception StandIn collected while running fails the test.
/// </summary>
public class HomeTests
{
    public HomeTests()
    {
        TestKit.Reset();
        // HOME_TIMES is private and static, so it is reached by reflection and zeroed here;
        // otherwise the visit count would carry from one test into the next and change when the
        // automatic rate-us prompt appears.
        typeof(HomeSceneScript).GetField("HOME_TIMES", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
    }

    // The Home scene as it holds its objects: the script under a root Canvas, the logo skeleton (hidden) with its Button, the mask off.
    static HomeSceneScript LoadHome(bool intro = true)
    {
        HomeSceneScript home = null;
        TestKit.LoadScene(C.HOME_SCENE_NAME, () =>
        {
            home = TestKit.Make<HomeSceneScript>(TestKit.Canvas(), fill: false);
            var logo = new GameObject("Logo", typeof(RectTransform), typeof(SkeletonGraphic), typeof(Button));
            logo.transform.SetParent(home.transform, false);
            // Both fields, differing only in case, get the same SkeletonGraphic: the intro test
            // clicks through LogoAnim and reads the colour through logoAnim.
            home.LogoAnim = home.logoAnim = logo.GetComponent<SkeletonGraphic>();
            // The logo starts clear so the intro test can see it turn white once it plays.
            home.logoAnim.color = Color.clear;
            TestKit.Fill(home);
            // The mask starts off so the intro test can see the intro turn it on.
            home.mask.SetActive(false);
            // Activation comes after every field is set, so the script's Unity callbacks that run
            // on activation find them in place.
            home.gameObject.SetActive(true);
        });
        // By default 7.1 s of StandIn time run before a test touches the buttons; the intro test
        // passes false to watch that span itself, step by step.
        if (intro)
        {
            StandIn.Run(7.1f);
        }
        return home;
    }

    /// <summary>
    /// Clicks the Button on the component's object, then runs wait seconds so a sound, an animation
    /// or a scene load has had time before the caller asserts.
    /// </summary>
    static void Click(Component button, float wait = 0)
    {
        TestKit.Click(button.GetComponent<Button>());
        StandIn.Run(wait);
    }

    /// <summary>
    /// Returns null once no window of that type exists, for example after it has been destroyed.
    /// </summary>
    static T Window<T>() where T : PopWindow
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    [Fact]
    public void IntroSlidesFadeInThenWiresTheButtonsAndPlaysTheLogo()
    {
        HomeSceneScript home = LoadHome(false);
        // The canvas group starts fully transparent.
        Assert.Equal(0, home.canvasGroup.alpha);
        // A tap on the privacy button 3.5 s into the intro opens no address: the buttons are not
        // yet wired.
        Click(home.PrivacyPolicy, 3.5f);
        Assert.Empty(Application.OpenedUrls);
        StandIn.Run(3.2f);
        // At 6.7 s (3.5 + 3.2) the three slides stand at these positions, the mask is on, the fade
        // is still under way and the more-games button is hidden.
        Assert.Equal(-324, home.imageRect1.localPosition.x, 2);
        Assert.Equal(376, home.imageRect2.localPosition.x, 2);
        Assert.Equal(-642, home.imageRect3.localPosition.y, 2);
        Assert.True(home.mask.activeSelf);
        Assert.True(home.canvasGroup.alpha < 1);
        Assert.False(home.MoreGameBtn.gameObject.activeSelf);

        // At 7.3 s the fade has ended, the more-games button shows, the Home module is entered and
        // the logo plays show then stand_by and turns white.
        StandIn.Run(0.6f);
        Assert.Equal(1, home.canvasGroup.alpha);
        Assert.True(home.MoreGameBtn.gameObject.activeSelf);
        Assert.Contains(C.MODULE_NAME_HOME, ModuleManager.Entered);
        Assert.Equal(new[] { "show", "stand_by" }, Spine.AnimationState.Played);
        Assert.Equal(Color.white, home.logoAnim.color);

        // The voice channel is stopped first, so isPlaying after the tap can only come from the
        // logo click.
        AudioSource voice = AudioManager.Instance.VoiceOverAudioSource;
        voice.Stop();
        Click(home.LogoAnim);
        Assert.True(voice.isPlaying);
        Assert.Equal("VO_logo", voice.clip.name);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void SelfieAfterItsVoiceOpensLoadingForSelfieOnlyWithTheCameraGranted()
    {
        HomeSceneScript home = LoadHome();
        // With PERMISSION set to deny, the selfie button leaves the Home scene active and enters
        // no module.
        Environment.SetEnvironmentVariable("PERMISSION", "deny");
        Click(home.Selfie, 3.1f);
        Assert.Equal(C.HOME_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(C.MODULE_NAME_SELFIE, ModuleManager.Entered);

        // Clearing the variable grants the camera; MakeUp is set first so the later PhotoEdit
        // shows that the selfie path sets the edit type.
        Environment.SetEnvironmentVariable("PERMISSION", null);
        EditManager.Instance.SetEditType(EditType.MakeUp);
        // The scene is still Home 2.8 s after the tap and Loading by 3.1 s, with Selfie as the
        // scene Loading opens next.
        Click(home.Selfie, 2.8f);
        Assert.Equal(C.HOME_SCENE_NAME, SceneManager.GetActiveScene().name);
        StandIn.Run(0.3f);
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(C.SELFIE_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        Assert.Contains(C.MODULE_NAME_SELFIE, ModuleManager.Entered);
        Assert.Equal(EditType.PhotoEdit, EditManager.Instance.current_EditType);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void VideoOpensLoadingForVideo()
    {
        Click(LoadHome().Video, 3.1f);
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(C.VIDEO_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        Assert.Contains(C.MODULE_NAME_VIDEO, ModuleManager.Entered);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ComicSetsMakeUpAndOpensLoadingForMakeUp()
    {
        // Comic leads through Loading to the MakeUp scene and sets the edit type to MakeUp.
        Click(LoadHome().Comic, 3.1f);
        Assert.Equal(C.LOADING_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(C.MAKEUP_SCENE_NAME, LoadingSceneScript.SCENE_NAME);
        Assert.Equal(EditType.MakeUp, EditManager.Instance.current_EditType);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void StoreOpensTheFullStoreOverTheHomeAndHidesMoreGames()
    {
        HomeSceneScript home = LoadHome();
        // By 3.6 s the store is fully open, named by its constant and placed under the same parent
        // as the Home script, the root Canvas, while the more-games button is hidden.
        Click(home.StoreBtn, 3.6f);
        FullStoreWindow store = Window<FullStoreWindow>();
        Assert.Equal(C.STORE_WINDOW_NAME, store.name);
        Assert.Same(home.transform.parent, store.transform.parent);
        Assert.Equal(Vector2.one, (Vector2)store.m_WindowContent.localScale);
        Assert.False(home.MoreGameBtn.gameObject.activeSelf);

        // A second tap while it shrinks does not close it again: the close sound plays once.
        Click(store.closeBtn, 0.6f);
        Click(store.closeBtn, 1.1f);
        // Unity's overloaded == is true for a destroyed object, so this checks that the window was
        // destroyed, not that the reference is null; the same holds for the other == null checks
        // here.
        Assert.True(store == null);
        Assert.False(AudioManager.Instance.SFXAudioSource.isPlaying);
        // Closing the store brings the more-games button back.
        Assert.True(home.MoreGameBtn.gameObject.activeSelf);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void PrivacyOpensThePrivacyAddress()
    {
        Click(LoadHome().PrivacyPolicy, 3.1f);
        // The privacy address is the only one opened, and only once.
        Assert.Equal(new[] { C.STUDIO_PRIVACY_SITE }, Application.OpenedUrls);
    }

    [Fact]
    public void RateUsOkRatesAndClosesAndWhyOpensTheSecondPrompt()
    {
        HomeSceneScript home = LoadHome();
        // The rate-us button opens the first prompt and hides more games; its OK button counts one
        // rating with the plugin and closes the prompt within 1.1 s.
        Click(home.RateUs, 3.1f);
        RateUsWindow rate = Window<RateUsWindow>();
        Assert.Equal(C.RATEUS_WINDOW_NAME, rate.name);
        Assert.False(home.MoreGameBtn.gameObject.activeSelf);
        Click(rate.OkBtn, 1.1f);
        Assert.Equal(1, PluginManager.RateUsCount);
        Assert.True(rate == null);
        Assert.True(home.MoreGameBtn.gameObject.activeSelf);

        Click(home.RateUs, 3.1f);
        // Why replaces the first prompt with the second one, so only a single RateUsWindow exists
        // afterwards.
        Click(Window<RateUsWindow>().WhyBtn, 1.1f);
        RateUsWindow why = Window<RateUsWindow>();
        Assert.Equal(C.RATEUS_WINDOW_NAME2, why.name);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<RateUsWindow>());
        Click(why.OkBtn, 1.1f);
        Assert.Equal(2, PluginManager.RateUsCount);
        Assert.True(why == null);
        // Rating through the Home button leaves HasRated at 0; the next test shows the automatic
        // prompt setting it.
        Assert.Equal(0, PlayerPrefs.GetInt(C.HasRated, 0));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void TheThirdHomeVisitPromptsUntilRatedThere()
    {
        // The first two visits bring no prompt; the third shows the first prompt within 0.5 s
        // more, and rating there sets HasRated to 1.
        LoadHome();
        LoadHome();
        StandIn.Run(1);
        Assert.Null(Window<RateUsWindow>());
        LoadHome();
        StandIn.Run(0.5f);
        RateUsWindow rate = Window<RateUsWindow>();
        Assert.Equal(C.RATEUS_WINDOW_NAME, rate.name);
        Click(rate.OkBtn, 1.1f);
        Assert.Equal(1, PlayerPrefs.GetInt(C.HasRated, 0));
        Assert.Equal(1, PluginManager.RateUsCount);

        // With HasRated at 1, three more visits, up to the sixth in all, bring no prompt.
        for (int i = 0; i < 3; i++)
        {
            LoadHome();
        }
        StandIn.Run(1);
        Assert.Null(Window<RateUsWindow>());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void BackKeyAsksToQuitCancelShowsMoreGamesAndOkQuits()
    {
        HomeSceneScript home = LoadHome();
        // The back key is read by GameKeyScript, so one is added to the scene before pressing.
        new GameObject("GameKey").AddComponent<GameKeyScript>();
        OkCancelWindow ask = PressBack();
        Assert.Equal("Are you sure you want to quit this game?", ask.msgText.text);
        Assert.False(home.MoreGameBtn.gameObject.activeSelf);
        Click(ask.CancelBtn, 1.1f);
        Assert.True(ask == null);
        Assert.True(home.MoreGameBtn.gameObject.activeSelf);
        // Cancel closes the question, brings more games back and does not quit.
        Assert.False(Application.QuitCalled);

        // OK on a second question quits.
        Click(PressBack().OkBtn, 0.6f);
        Assert.True(Application.QuitCalled);
        Assert.Empty(StandIn.Exceptions);
    }

    /// <summary>
    /// Holds Escape for one frame and releases it on the next, so the key goes down once, then
    /// returns the question window it opened.
    /// </summary>
    static OkCancelWindow PressBack()
    {
        StandIn.Keys.Add(KeyCode.Escape);
        StandIn.Frame();
        StandIn.Keys.Clear();
        StandIn.Frame();
        return Window<OkCancelWindow>();
    }

    // A window opens from its centre, sized to 75% of the canvas width, and closes over 0.5 s into nothing.
    [Fact]
    public void WindowsScaleFromCenterOpenAndCloseOverHalfASecond()
    {
        TestKit.Canvas();
        bool closed = false;
        string name = C.OK_CANCEL_WINDOW_NAME;
        // Open returns at once with the content at zero scale; onPostClose sets closed only after
        // the window is gone.
        PopWindow win = PopWindowMgr.Instance.Open<OkCancelWindow>(name, WindowAnimationType.ScaleFromCenter, onPostClose: () => closed = true);
        Assert.Equal(Vector3.zero, win.m_WindowContent.localScale);
        StandIn.Run(0.5f);
        Assert.Equal(Vector2.one, (Vector2)win.m_WindowContent.localScale);
        // 810 is 75% of the 1080-wide canvas: 0.75 × 1080 = 810.
        Assert.Equal(810, win.m_WindowContent.sizeDelta.x, 2);

        PopWindowMgr.Instance.Close(name);
        // At 0.45 s into the close the window still exists with its background fading; 0.1 s later
        // it is destroyed and the callback has run.
        StandIn.Run(0.45f);
        Assert.True(win != null && win.m_FullScreenBg.color.a < 1);
        StandIn.Run(0.1f);
        Assert.True(win == null && closed);
        // Closing it by name once it is gone does nothing.
        PopWindowMgr.Instance.Close(name);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void OneWindowPerNameUntilItIsGone()
    {
        TestKit.Canvas();
        var mgr = PopWindowMgr.Instance;
        // While a window of a name exists, opening that name again returns the same window, and
        // asking for another type under it returns null; no second object is made.
        OkCancelWindow ask = mgr.Open<OkCancelWindow>(C.OK_CANCEL_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
        Assert.Same(ask, mgr.Open<OkCancelWindow>(C.OK_CANCEL_WINDOW_NAME));
        Assert.Null(mgr.Open<AlertWindow>(C.OK_CANCEL_WINDOW_NAME));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<OkCancelWindow>());

        // Closing the others spares the window just opened.
        MakeUpPopWindow makeUp = mgr.Open<MakeUpPopWindow>(C.MAKE_UP_WINDOW_NAME, WindowAnimationType.ScaleFromCenter, closeOthers: true);
        // 0.6 s later the earlier window has closed under closeOthers while the new one stays.
        StandIn.Run(0.6f);
        Assert.True(ask == null);
        Assert.True(makeUp != null);
        // Once the old window is destroyed the name is free again and a new object is made.
        OkCancelWindow again = mgr.Open<OkCancelWindow>(C.OK_CANCEL_WINDOW_NAME);
        Assert.NotSame(ask, again);
        Assert.True(again != null);
    }

    [Fact]
    public void AlertClosesItselfAfterItsDuration()
    {
        TestKit.Canvas();
        // The alert stays fully open at 1.1 s, is shrinking at 1.3 s and is destroyed by 1.8 s.
        AlertWindow alert = PopWindowMgr.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
        alert.SetText("Please check your network!");
        StandIn.Run(1.1f);
        Assert.Equal(Vector2.one, (Vector2)alert.m_WindowContent.localScale);
        StandIn.Run(0.2f);
        Assert.True(alert.m_WindowContent.localScale.x < 1);
        StandIn.Run(0.5f);
        Assert.True(alert == null);
        Assert.Empty(StandIn.Exceptions);
    }
}
