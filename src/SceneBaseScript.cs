/*
 * Base for scene scripts. Start wires the Back button to stop the music, play the back sound and
 * go home through the loading scene. It then reads this scene's data from GameMgr by the key
 * GetSceneName returns.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneBaseScript : UGUIBehaviour
{
    public Button BackBtn;

    protected SceneData m_SceneData;

    public virtual void Start()
    {
        if (BackBtn)
        {
            BackBtn.onClick.AddListener(() =>
            {
                Singleton<AudioManager>.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                Singleton<AudioManager>.Instance.PlaySound(C.BTN_BACK, AudioManager.SoundType.SFX);
                LoadingSceneScript.DELAY_TIME = 3.5F;//返回Loading的时间
                LoadingSceneScript.SCENE_NAME = C.HOME_SCENE_NAME;
                Singleton<GameMgr>.Instance.LoadScene(C.LOADING_SCENE_NAME);
            });
        }
        // m_SceneData is set only here, so subclasses can use it only after calling base.Start.
        m_SceneData = Singleton<GameMgr>.Instance.GetSceneData(GetSceneName());
    }

    /// <summary>
    /// Empty by default; each scene overrides this with its own key.
    /// </summary>
    protected virtual string GetSceneName()
    {
        return string.Empty;
    }
}
