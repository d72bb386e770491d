/*
 * Checks the launch path: the Launch scene sizes its logo and switches to Home after
 * LaunchSceneScript.DELAY_TIME, and the Loading scene opens the scene named in
 * LoadingSceneScript.SCENE_NAME after its own delay and unloads itself. It also checks that
 * GameMgr keeps a bounded history of loaded scene names and per-scene data. The constructor sets
 * the static delay and appends every scene load and unload to two lists, which the tests read to
 * tell when a switch happened.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
    readonly List<string> loaded = new List<string>();
    readonly List<string> unloaded = new List<string>();

    public LaunchTests()
    {
        TestKit.Reset();
        // DELAY_TIME is static, so it is set for each test; 5 s puts the Home load between the 4.8
        // s and 5.3 s checks.
        LaunchSceneScript.DELAY_TIME = 5;
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        SceneManager.sceneUnloaded += scene => unloaded.Add(scene.name);
    }

    // Builds a scene with its logo under a root Canvas, as the Launch and Loading scenes hold it.
    static RectTransform BuildLogoScene<T>(string sceneName) where T : MonoBehaviour
    {
        RectTransform logo = null;
        TestKit.LoadScene(sceneName, () =>
        {
            RectTransform canvas = TestKit.Canvas();
            logo = new GameObject("LogoAnim", typeof(RectTransform)).GetComponent<RectTransform>();
            logo.SetParent(canvas, false);
            logo.sizeDelta = new Vector2(600, 600);
            var script = TestKit.Make<T>(canvas, fill: false);
            // The public LogoAnim field is set by reflection because the helper is generic over
            // the script type.
            script.GetType().GetField("LogoAnim").SetValue(script, logo);
            script.gameObject.SetActive(true);
        });
        return logo;
    }

    [Fact]
    public void AppStartSizesTheLogoAndOpensHomeAfterTheDelay()
    {
        RectTransform logo = BuildLogoScene<LaunchSceneScript>(C.LAUNCH_SCENE_NAME);
        StandIn.Frame();
        // Two thirds of the 1080-pixel screen for a 600-wide logo: 1080 / 1800 * 2.
        Assert.Equal(1.2f, logo.localScale.x, 3);
        Assert.Null(EventSystem.current);

        // 4.8 s in, Home is not loaded; by 5.3 s it is loaded and active and Launch is unloaded,
        // bracketing the 5 s delay.
        StandIn.Run(4.8f);
        Assert.DoesNotContain(C.HOME_SCENE_NAME, loaded);

        StandIn.Run(0.5f);
        Assert.Contains(C.HOME_SCENE_NAME, loaded);
        Assert.Contains(C.LAUNCH_SCENE_NAME, unloaded);
        Assert.Equal(C.HOME_SCENE_NAME, SceneManager.GetActiveScene().name);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void LoadingOpensTheNextSceneAfterItsDelayAndUnloadsItself()
    {
        // Both statics are read by the Loading scene; 3.5 s puts the load between the 3.3 s and
        // 3.8 s checks.
        LoadingSceneScript.SCENE_NAME = C.SELFIE_SCENE_NAME;
        LoadingSceneScript.DELAY_TIME = 3.5f;
        BuildLogoScene<LoadingSceneScript>(C.LOADING_SCENE_NAME);

        StandIn.Run(3.3f);
        Assert.DoesNotContain(C.SELFIE_SCENE_NAME, loaded);
        StandIn.Run(0.5f);
        Assert.Contains(C.SELFIE_SCENE_NAME, loaded);
        Assert.Contains(C.LOADING_SCENE_NAME, unloaded);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void HistoryGivesThePreviousSceneAndKeepsElevenNames()
    {
        GameMgr mgr = GameMgr.Instance;
        // With nothing loaded through GameMgr the previous scene is Home, and after a single load
        // it is still Home.
        Assert.Equal(C.HOME_SCENE_NAME, mgr.PreviousSceneName);
        mgr.LoadScene("S1");
        Assert.Equal(C.HOME_SCENE_NAME, mgr.PreviousSceneName);
        // The 13 loads S1 to S13 leave the 11 newest names, S3 to S13, with S12 the one before the
        // current.
        for (int i = 2; i <= 13; i++)
        {
            mgr.LoadScene("S" + i);
        }
        Assert.Equal("S12", mgr.PreviousSceneName);
        var names = (List<string>)typeof(GameMgr).GetField("m_SceneNames", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mgr);
        Assert.Equal(11, names.Count);
        Assert.Equal("S3", names[0]);
    }

    [Fact]
    public void SceneDataDefaultsToHomeAndTheLastSetWins()
    {
        // An unknown scene name gives default data that points back and forward to Home, with
        // Texture content.
        SceneData data = GameMgr.Instance.GetSceneData("Nowhere");
        Assert.Equal(C.HOME_SCENE_NAME, data.BackSceneName);
        Assert.Equal(C.HOME_SCENE_NAME, data.NextSceneName);
        Assert.Equal(ContentType.Texture, data.ContentType);

        GameMgr.Instance.SetSceneData("Edit", new SceneData { SceneTitle = "first" });
        // Setting data twice under one name keeps the later value.
        GameMgr.Instance.SetSceneData("Edit", new SceneData { SceneTitle = "second" });
        Assert.Equal("second", GameMgr.Instance.GetSceneData("Edit").SceneTitle);
    }
}
