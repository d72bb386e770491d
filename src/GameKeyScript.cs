using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DalteBex;
using UnityEngine.SceneManagement;
public class GameKeyScript : MonoBehaviour
{
    MoreGameButton m_MoreGameButton;
    /// <summary>
    /// Kept once found, as a hidden button is found no more; looked up again once it is destroyed,
    /// so it is null when no MoreGameButton is in the loaded scene; every use is null-checked.
    /// </summary>
    public MoreGameButton moreGameButton { get { if (!m_MoreGameButton) { m_MoreGameButton = FindObjectOfType<MoreGameButton>(); } return m_MoreGameButton; } }
    static Action hw;
    void Start()
    {
        // Kept across scene loads so the back key works on every scene, not just the one that
        // created this object.
        DontDestroyOnLoad(gameObject);
    }
    public virtual void Update()
    {
        // Escape is the Android back key; on Windows it also triggers the quit prompt.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                var popInstance = Singleton<PopWindowMgr>.Instance;
                // The more-games button is hidden while the prompt is open and shown again when it
                // closes or is cancelled, so it cannot be tapped over the dialog.
                var window = popInstance.Open<OkCancelWindow>(C.OK_CANCEL_WINDOW_NAME, WindowAnimationType.ScaleFromCenter, () =>
                    {
                        if (moreGameButton)
                            moreGameButton.gameObject.SetActive(false);
                    }, onPostClose: () =>
                    {
                        if (moreGameButton)
                            moreGameButton.gameObject.SetActive(true);
                    });
                window.SetText("Are you sure you want to quit this game?");
                window.SetAction(() =>
                    {
                        Application.Quit( );
                    }
                     , () =>
                    {
                        if (moreGameButton)
                            moreGameButton.gameObject.SetActive(true);
                    }
                );
                // Handles one back press per frame.
                return;
            }

        }
    }

}
