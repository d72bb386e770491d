/*
 * Sizes the logo from the screen width, then loads home additively and unloads this launch scene
 * after at least DELAY_TIME seconds, 5 by default.
 */
using UnityEngine;

public class LaunchSceneScript : SceneBaseScript {

	public RectTransform LogoAnim;

	void Start ()
    {
        LOGO_RATIO = Screen.width / (LogoAnim.sizeDelta.x  * 3) / LogoAnim.root.localScale.x * 2;
        LogoAnim.localScale = new Vector3(LOGO_RATIO, LOGO_RATIO, LOGO_RATIO);
		GameMgr.Instance.LoadSceneAsync(C.HOME_SCENE_NAME, C.LAUNCH_SCENE_NAME, DELAY_TIME);
	}

    public static float LOGO_RATIO;
	
	void Update () {

	}
		
	public static float DELAY_TIME = 5;
	public static string SCENE_NAME = string.Empty;
}
