/*
 * On start, opens a choice window with two actions. The first requests a runtime permission and,
 * when granted, enters the album module and opens the image picker. The second routes to the
 * selfie scene through the loading scene.
 */
using UnityEngine;

public class MakeUpSceneScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        MakeUpPopWindow window = PopWindowMgr.Instance.Open<MakeUpPopWindow>(C.MAKE_UP_WINDOW_NAME, WindowAnimationType.ScaleFromCenter ,null, null, ()=>{ }, true);
        window.SetText("Choose from album or take a photo?");
        window.SetAction(
            () =>
            {
                // Set before the request so the result reaches it; cleared after one result,
                // granted or not.
                PluginManager.Instance.OnPermissionAction = (bool value, string type) =>
                {
                    if (value)
                    {
                        ModuleManager.Instance.EnterModule(C.MODULE_NAME_ALBUM, false);
                        AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                        ImagePickerUtils.Instance.PickOneImage();
                    }
                    PluginManager.Instance.OnPermissionAction = null;
                };
                PluginManager.Instance.permissiom.requestRuntimePermissions(101, 8388608L);
            },
            () =>
            {
                AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                // The loading scene reads these statics on start, so they are set before switching
                // to it.
                LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                LoadingSceneScript.SCENE_NAME = C.SELFIE_SCENE_NAME;
                GameMgr.Instance.LoadScene(C.LOADING_SCENE_NAME);
            }
        );
	}
  
}
