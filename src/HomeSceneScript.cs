/*
 * Drives the home screen. On Awake it shows ads unless they are removed and hooks ad events to
 * stop or restart the music. Start sets photo edit mode, plays an intro tween sequence and fades
 * in the canvas. Only after that fade does GirlAnimatinEnd start the logo and attach every button
 * action. Feature buttons spawn particles, then either request a runtime permission and on success
 * enter a module and route through the loading scene, or open windows. A static visit counter
 * decides when the rating prompt opens by itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;
using DG.Tweening;
using Spine;

public class HomeSceneScript : SceneBaseScript
{
    public AdvancedButton PrivacyPolicy;
    public GameObject Logo;
    public AdvancedButton RateUs;
    public AdvancedButton Selfie;
    public AdvancedButton Video;
    public AdvancedButton Album;
    public AdvancedButton Comic;
    public GameObject particles;
    public AdvancedButton StoreBtn;
    public Camera camera;
    public MoreGameButton MoreGameBtn;

    /// <summary>
    /// Static, so the count survives scene reloads; each completed intro adds one and the automatic
    /// rating prompt resets it to zero.
    /// </summary>
    static int HOME_TIMES = 0;
    static float storeIconHeight;

    /// <summary>
    /// Most recent particle instance from CreateParticle; the delayed button actions destroy it,
    /// and a new click replaces the reference.
    /// </summary>
    private GameObject m_Particles;

    public SkeletonGraphic LogoAnim;
    public RectTransform imageRect1;
    public RectTransform imageRect2;
    public RectTransform imageRect3;
    public GameObject mask;
    public CanvasGroup canvasGroup;
    public SkeletonGraphic logoAnim;
    /// <summary>
    /// delay_time and isLogoStay drive the stand-by replay in Update.
    /// </summary>
    float delay_time = 0;
    bool isLogoStay = false;

    void Awake()
    {
        // Ad callbacks are subscribed only when ads are not removed, so the music reacts to ad
        // events only in that case.
        if (!PluginManager.Instance.IsAdRemovedByIAP)
        {
            PluginManager.Instance.adsPlugin.ShowAd((int)AdType.MEDIUM_RECTANGLE);
            PluginManager.Instance.adsPlugin.ShowAd((int)AdType.BANNER);
            PluginManager.Instance.adsPlugin.SetPosition((int)AdType.BANNER, 167);
            PluginManager.Instance.OnAdsRemoveHandler += PlayBGMHandler;
            PluginManager.Instance.OnAdsShowHandler += StopBGMHandler;
        }       
        delay_time = 0;
        isLogoStay = false;
        // The canvas stays invisible and the more-games button hidden until the intro in Start
        // finishes and GirlAnimatinEnd runs.
        canvasGroup.alpha = 0;
        MoreGameBtn.gameObject.SetActive(false);
        StoreBtn.rectTransform.SetAnchorPositionY(270);
    }
    void StopBGMHandler(AdType type)
    {
        // Only the medium rectangle ad stops the home music; the matching handler below restarts
        // it for the same ad type.
        if (type == AdType.MEDIUM_RECTANGLE)
        {
            AudioManager.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
        }
    }
    void PlayBGMHandler(AdType type)
    {
        if (type == AdType.MEDIUM_RECTANGLE)
        {
            AudioManager.Instance.PlaySound(C.HOME_BGM, AudioManager.SoundType.BackgroundMusic, true);
        }
    }
    IEnumerator RunLogo()
    {
        // Makes the logo tint white one tenth of a second after GirlAnimatinEnd starts its show
        // animation.
        yield return new WaitForSeconds(0.1f);
        logoAnim.GetComponent<SkeletonGraphic>().color = Color.white;
    }
    void Start()
    {
        // Resetting to PhotoEdit each time home starts gives page counts of 4 until a button
        // chooses another mode.
        EditManager.Instance.SetEditType(EditType.PhotoEdit);
        float height = camera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y;
        Sequence seq = DOTween.Sequence();
        // Three 2-second moves run one after another, then the mask appears and the canvas fades
        // in over 1 second; only after that fade does GirlAnimatinEnd attach the button actions,
        // about 7 seconds after Start.
        seq.Append(imageRect1.DOLocalMoveX(-324, 2))
        .Append(imageRect2.DOLocalMoveX(376, 2))
        .Append(imageRect3.DOLocalMoveY(-642, 2))
        .OnComplete(() =>
        {
            mask.SetActive(true);
            canvasGroup.DOFade(1, 1).OnComplete(() =>
            {
                GirlAnimatinEnd();
            });

        });
        AudioManager.Instance.PlaySound(C.HOME_BGM, AudioManager.SoundType.BackgroundMusic, true);
    }

    #region FormerVersion
    /// <summary>
    /// Once isLogoStay is set, stand_by starts on track 1 whenever delay_time is 0; delay_time then
    /// counts up and returns to 0 after passing 3 seconds, so stand_by restarts about every 3
    /// seconds.
    /// </summary>
    void Update()
    {
        if (isLogoStay)
        {
            if (delay_time == 0)
            {
                logoAnim.AnimationState.SetAnimation(1, "stand_by", false);
                delay_time += Time.deltaTime;
            }
            else
            {
                delay_time += Time.deltaTime;
                if (delay_time > 3f)
                {
                    delay_time = 0f;
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Runs once the intro fade ends: enters the home module after 0.3 seconds, starts the logo,
    /// then attaches every button action and checks whether to open the rating prompt by itself.
    /// </summary>
    public void GirlAnimatinEnd()
    {
        MoreGameBtn.gameObject.SetActive(true);
        CoroutineManager.Instance.DoActionWithDelay(() =>
        {
            ModuleManager.Instance.EnterModule(C.MODULE_NAME_HOME, false);
            Debug.Log("Enter Home");
        }, 0.3f);
        StartCoroutine(RunLogo());
        logoAnim.AnimationState.SetAnimation(0, "show", false);
        AudioManager.Instance.PlaySound(C.VO_LOGO, AudioManager.SoundType.VoiceOver,false);
        // Any completed animation on the logo, first of all show, switches on the stand-by loop in
        // Update.
        logoAnim.AnimationState.Complete += delegate(TrackEntry track)
        {
            isLogoStay = true;
        };
        // Replacing all listeners leaves the logo click with just its voice-over.
        LogoAnim.GetComponent<Button>().
        RemoveAllAndAddOnClickAction(() =>
        {
            AudioManager.Instance.PlaySound(C.VO_LOGO, AudioManager.SoundType.VoiceOver, false);
        });

        HOME_TIMES++;
        // Starts with no pending permission callback; each button below sets its own just before
        // requesting.
        PluginManager.Instance.OnPermissionAction = null;
        // Each feature button gets two steps: the first, with delay 0 and the click sound, spawns
        // particles on the button; the second, with BUTTON_ACTION_DELAY_WITH_SOUND and the
        // button's voice-over, does the real work.
        Selfie.AddOnClickAction(
            ActionInfo.GetOne(
                () =>
                {
                    CreateParticle(Selfie.transform);
                    AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                }, 0f, C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX),
            ActionInfo.GetOne(
                () =>
                {
                    // The callback is set before the request so the result reaches it; it clears
                    // itself after one result and removes the particles whether or not permission
                    // was granted.
                    PluginManager.Instance.OnPermissionAction = (bool value, string type) =>
                    {
                        
                        if (value)
                        {
                            ModuleManager.Instance.EnterModule(C.MODULE_NAME_SELFIE, false);
                            // The loading scene reads these statics in its Start, so they must be
                            // set before LoadScene switches to it; it then loads SCENE_NAME after
                            // at least DELAY_TIME of waiting.
                            LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                            LoadingSceneScript.SCENE_NAME = C.SELFIE_SCENE_NAME;

                            EditManager.Instance.SetEditType(EditType.PhotoEdit);
                            GameMgr.Instance.LoadScene(C.LOADING_SCENE_NAME);
                            AudioManager.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                            AudioManager.Instance.StopSound(AudioManager.SoundType.VoiceOver);
                        }
                        Destroy(m_Particles);
                        PluginManager.Instance.OnPermissionAction = null;
                    };
                    PluginManager.Instance.permissiom.requestRuntimePermissions(101, 4L);
                }, C.BUTTON_ACTION_DELAY_WITH_SOUND, C.VO_SELFIE, AudioManager.SoundType.VoiceOver),
            BAT.ShakeScale
        );

        Comic.AddOnClickAction(
            ActionInfo.GetOne(
                () =>
                {
                    CreateParticle(Comic.transform);
                    AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                }, 0f, C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX),
            ActionInfo.GetOne(
                () =>
                {
                    // Comic needs no permission: it goes straight to the makeup scene via the
                    // loading scene, in MakeUp mode so page counts become 8.
                    ModuleManager.Instance.EnterModule(C.MODULE_NAME_COMIC, false);
                    EditManager.Instance.SetEditType(EditType.MakeUp);
                    Destroy(m_Particles);
                    LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                    LoadingSceneScript.SCENE_NAME = C.MAKEUP_SCENE_NAME;
                    GameMgr.Instance.LoadScene(C.LOADING_SCENE_NAME);
                    AudioManager.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                    AudioManager.Instance.StopSound(AudioManager.SoundType.VoiceOver);
                }, C.BUTTON_ACTION_DELAY_WITH_SOUND, C.VO_COMIC, AudioManager.SoundType.VoiceOver),
            BAT.ShakeScale
        );

        Video.AddOnClickAction(
            ActionInfo.GetOne(
                () =>
                {
                    CreateParticle(Video.transform);
                    AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                }, 0f, C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX),
            ActionInfo.GetOne(
                () =>
                {
                    PluginManager.Instance.OnPermissionAction = (bool value, string type) =>
                    {
                        if (value)
                        {
                            // Video does not set an edit mode here.
                            ModuleManager.Instance.EnterModule(C.MODULE_NAME_VIDEO, false);
                            LoadingSceneScript.DELAY_TIME = C.SCENE_LOADING_TIME;
                            LoadingSceneScript.SCENE_NAME = C.VIDEO_SCENE_NAME;
                            GameMgr.Instance.LoadScene(C.LOADING_SCENE_NAME);
                            AudioManager.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                            AudioManager.Instance.StopSound(AudioManager.SoundType.VoiceOver);

                        }
                        Destroy(m_Particles);
                        PluginManager.Instance.OnPermissionAction = null;
                    };
                    PluginManager.Instance.permissiom.requestRuntimePermissions(101, 4L);
                }, C.BUTTON_ACTION_DELAY_WITH_SOUND, C.VO_RECORD, AudioManager.SoundType.VoiceOver),
            BAT.ShakeScale
        );

        Album.AddOnClickAction(
            ActionInfo.GetOne(
                () =>
                {
                    CreateParticle(Album.transform);
                    AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                }, 0f, C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX),
            ActionInfo.GetOne(
                () =>
                {
                    // Album destroys the particles before requesting and again in the callback;
                    // the Unity null check on m_Particles skips an instance already destroyed.
                    if (m_Particles)
                    {
                        Destroy(m_Particles.gameObject);
                    }
                    PluginManager.Instance.OnPermissionAction = (bool value, string type) =>
                    {
                        if (value)
                        {
                            // A granted Album permission opens the image picker in place instead
                            // of loading another scene.
                            ModuleManager.Instance.EnterModule(C.MODULE_NAME_ALBUM, false);
                            AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX, false);
                            ImagePickerUtils.Instance.PickOneImage();
                            AudioManager.Instance.StopSound(AudioManager.SoundType.VoiceOver);
                            AudioManager.Instance.StopSound(AudioManager.SoundType.BackgroundMusic);
                        }

                        if (m_Particles)
                        {
                            Destroy(m_Particles.gameObject);
                        }
                        PluginManager.Instance.OnPermissionAction = null;
                    };
                    PluginManager.Instance.permissiom.requestRuntimePermissions(101, 8388608L);
                }, C.BUTTON_ACTION_DELAY_WITH_SOUND, C.VO_ABLUM, AudioManager.SoundType.VoiceOver),
            BAT.ShakeScale
        );

        RateUs.AddOnClickAction(
              ActionInfo.GetDefault(),
                ActionInfo.GetOne
                (
                    () =>
                    {
                        // The first callback hides the more-games button and the third shows it
                        // again, as for every window opened on this screen.
                        RateUsWindow window = PopWindowMgr.Instance.Open<RateUsWindow>(C.RATEUS_WINDOW_NAME, WindowAnimationType.ScaleFromCenter,
                            () =>
                            {
                                MoreGameBtn.gameObject.SetActive(false);
                            }, null ,
                            () =>
                        {
                            MoreGameBtn.gameObject.SetActive(true);
                        }, true);
                        // OK rates; the second action opens a follow-up rating window whose OK
                        // also rates. This manual path never sets HasRated, unlike the automatic
                        // prompt below.
                        window.SetOkAction(() =>
                            {
                                PluginManager.Instance.RateUs();
                            }, () =>
                            {
       
                                RateUsWindow new_window = PopWindowMgr.Instance.Open<RateUsWindow>(C.RATEUS_WINDOW_NAME2, WindowAnimationType.ScaleFromCenter,
                                    () =>
                                    {
                                        MoreGameBtn.gameObject.SetActive(false);
                                    }, null,
                                    () =>
                                    {
                                        MoreGameBtn.gameObject.SetActive(true);
                                    }, true);
                                new_window.SetOkAction(() =>
                                    {
                                        PluginManager.Instance.RateUs();
                                }, null);
                        });
                    },
                    C.BUTTON_ACTION_DELAY_WITH_SOUND, "", AudioManager.SoundType.SFX
                ),
                BAT.ShakeScale
        );
        StoreBtn.AddOnClickAction(
            ActionInfo.GetDefault(),
            ActionInfo.GetOne(
                () =>
                {
                    // The store window uses the same callback pattern as the rating window.
                    PopWindowMgr.Instance.Open<FullStoreWindow>(C.STORE_WINDOW_NAME, WindowAnimationType.ScaleFromCenter,
                        () =>
                        {
                            MoreGameBtn.gameObject.SetActive(false);
                        }, null,
                        () =>
                        {
                            MoreGameBtn.gameObject.SetActive(true);
                        }, true
                    );
                },
            C.BUTTON_ACTION_DELAY_WITH_SOUND, "", AudioManager.SoundType.SFX),
            BAT.ShakeScale
        );
        PrivacyPolicy.AddOnClickAction(ActionInfo.GetDefault(),
                    ActionInfo.GetOne(() =>
                    {
                        Application.OpenURL(C.STUDIO_PRIVACY_SITE);
                    }, C.BUTTON_ACTION_DELAY_WITH_SOUND, "", AudioManager.SoundType.SFX),
                    BAT.ShakeScale
         );
        Debug.Log("HOMETIMES: " + HOME_TIMES);
        // The prompt opens by itself once HOME_TIMES reaches C.HOME_TIMES_BEFORE_RATEUS and
        // HasRated isn't 1; resetting the count means that with a threshold of 3 it reappears on
        // visits 3, 6, 9 until rated.
        if (HOME_TIMES >= C.HOME_TIMES_BEFORE_RATEUS && PlayerPrefs.GetInt(C.HasRated, 0) != 1)
        {
            // Opened 0.5 seconds later, after this method has finished wiring the buttons.
            CoroutineManager.Instance.DoActionWithDelay(() =>
                {
                    RateUsWindow window = PopWindowMgr.Instance.Open<RateUsWindow>(C.RATEUS_WINDOW_NAME, WindowAnimationType.ScaleFromCenter,
                        () =>
                        {
                            MoreGameBtn.gameObject.SetActive(false);
                        }, null,
                        () =>
                        {
                            MoreGameBtn.gameObject.SetActive(true);
                        }, true);
                    window.SetOkAction(() =>
                        {
                            // Only this OK stores HasRated; the follow-up window's OK rates
                            // without storing it.
                            PlayerPrefs.SetInt(C.HasRated, 1);
                            PluginManager.Instance.RateUs();
                        }, () =>
                        {
                            RateUsWindow new_window = PopWindowMgr.Instance.Open<RateUsWindow>(C.RATEUS_WINDOW_NAME2, WindowAnimationType.ScaleFromCenter,
                                () =>
                                {
                                    MoreGameBtn.gameObject.SetActive(false);
                                }, null,
                                () =>
                                {
                                    MoreGameBtn.gameObject.SetActive(true);
                                }, true);
                            new_window.SetOkAction(() =>
                                {
                                    PluginManager.Instance.RateUs();
                                }, null);
                        });
                }, 0.5f);
            HOME_TIMES = 0;
        }
    }

    protected override string GetSceneName()
    {
        return C.HOME_SCENE_NAME;
    }

    /// <summary>
    /// Instantiates the particle prefab under the given button at unit scale and zero local offset;
    /// m_Particles is overwritten, so an earlier instance is no longer tracked.
    /// </summary>
    private Transform CreateParticle(Transform parent)
    {
        m_Particles = Instantiate(particles);
        m_Particles.transform.SetParent(parent);
        m_Particles.transform.localScale = Vector3.one;
        m_Particles.transform.localPosition = Vector3.zero;
        return m_Particles.transform;
    }
}
