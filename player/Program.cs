// The start: does the Unity player's part and no more. It builds the object the Launch scene
// holds (a LaunchSceneScript with its logo under a root Canvas), runs frames on the stand-in
// engine, prints each scene as it loads and unloads, and ends.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("[{0:0.00}s] scene loaded: {1}", Time.time, scene.name);
            if (scene.name == C.LAUNCH_SCENE_NAME)
            {
                BuildLaunchScene();
            }
        };
        SceneManager.sceneUnloaded += scene => Console.WriteLine("[{0:0.00}s] scene unloaded: {1}", Time.time, scene.name);

        SceneManager.LoadScene(C.LAUNCH_SCENE_NAME);
        StandIn.Run(LaunchSceneScript.DELAY_TIME + 1f);
        Console.WriteLine("[{0:0.00}s] active scene: {1}", Time.time, SceneManager.GetActiveScene().name);
    }

    static void BuildLaunchScene()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        GameObject logo = new GameObject("LogoAnim", typeof(RectTransform));
        logo.transform.SetParent(canvas.transform, false);
        RectTransform logoRect = logo.GetComponent<RectTransform>();
        logoRect.sizeDelta = new Vector2(600, 600);
        GameObject root = new GameObject("LaunchScene");
        root.SetActive(false);
        LaunchSceneScript launch = root.AddComponent<LaunchSceneScript>();
        launch.LogoAnim = logoRect;
        root.SetActive(true);
    }
}
