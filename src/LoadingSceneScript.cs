/*
 * Scales the logo from screen width, then additively loads the scene named in SCENE_NAME and
 * unloads the loading scene after at least DELAY_TIME seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class LoadingSceneScript : SceneBaseScript {

	public RectTransform LogoAnim;


	void Start ()
    {
        LOGO_RATIO = Screen.width / (LogoAnim.sizeDelta.x  * 3) / LogoAnim.root.localScale.x * 2;
        LogoAnim.localScale = new Vector3(LOGO_RATIO, LOGO_RATIO, LOGO_RATIO);
        GameMgr.Instance.LoadSceneAsync (SCENE_NAME, C.LOADING_SCENE_NAME, DELAY_TIME);
	}

    public static float LOGO_RATIO;

	void Update () {

	}
		
	public static float DELAY_TIME = 5;
	public static string SCENE_NAME = string.Empty;
}
