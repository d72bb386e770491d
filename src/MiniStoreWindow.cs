/*
 * Shows a small store popup built on StoreWindow. It offers the full pack, a single pack chosen by
 * LoadPack, a link to the full store and a reward ad. Start sets the single-pack and store buttons
 * to scale zero and wires every click. OnOpened then grows those two buttons one after the other.
 * The purchase and ad buttons check PluginManager.netAvailable first and show an alert through
 * OnNetUnavailable instead of acting. LoadPack should run before givenPack is clicked, because it
 * sets the purchase key that givenPack sends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;

public class MiniStoreWindow:StoreWindow
{
    public AdvancedButton fullPack;
    public AdvancedButton givenPack;
    public AdvancedButton StoreBtn;
    public AdvancedButton GetItFreeBtn;
    public Image VideoIcon;

    public string m_IapPackKey; //iap的礼包key

    public override void Start()
    {
        base.Start();

        // The zero scales here are the start values that OnOpened's sequence grows to one.
        fullPack.rectTransform.localScale = Vector2.one;
        givenPack.rectTransform.localScale = Vector2.zero;
        StoreBtn.rectTransform.localScale = Vector2.zero;

        // Clicking the window's own Button component, outside the pack buttons, closes the popup.
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=>
        {
            AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            Close();
        });
        fullPack.AddOnClickAction(delegate
       {
            AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            // Without a network, the handler returns before Close, so the alert opens while the
            // store stays open.
            if (!PluginManager.netAvailable)
            {
                this.OnNetUnavailable();
                return;
            }
            Log.d("bug all");
            IapManager.instance.BuyAll();
            Close();
        });
        givenPack.AddOnClickAction(delegate
       {
            AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            if (!PluginManager.netAvailable)
            {
                this.OnNetUnavailable();
                return;
            }
            // The key is whatever LoadPack last set, or the inspector value if LoadPack never
            // matched a pack name.
            IapManager.instance.BuyItems(this.m_IapPackKey);

            Close();
        });

        StoreBtn.AddOnClickAction(delegate
        {
            PopWindowMgr.Instance.Open<FullStoreWindow>(C.STORE_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
            Close();
        });


        this.GetItFreeBtn.AddOnClickAction(delegate
       {
            AudioManager.Instance.PlaySound(C.BTN_FUNCTION_CLICK, AudioManager.SoundType.SFX);
            if(!PluginManager.netAvailable)
            {
                this.OnNetUnavailable();
                return;
            }

            // The cast to Action<string, int, bool> picks the overload for the null callback.
            PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady((Action<string, int, bool>)null);
            Close();
        });

        var shake = DOTween.Sequence();
        // The shake repeats for 1000 loops, not forever.
        shake.Append(GetItFreeBtn.gameObject.GetComponent<RectTransform>().DOShakeScale(0.5f, 0.13f, 10, 90,true).SetDelay(1f)).AppendInterval(0.5f).SetLoops(1000);
        this.Rotate(50); 
    }

    /// <summary>
    /// Each finished rotation starts the next one. Random.Range with int arguments excludes the
    /// maximum, so the next angle is a whole number from 0 to 59 degrees.
    /// </summary>
    private void Rotate(float angle)
    {
        VideoIcon.GetComponent<RectTransform>().DORotate(new Vector3(0,0,angle),0.3f,RotateMode.Fast).OnComplete(()=> {
            this.Rotate(Random.Range(0,60));
        });
    }

    public void LoadPack(string packName)
    {
        // An unrecognized pack name leaves both the sprite and the key unchanged.
        switch (packName)
        {
            case "filters":
                this.givenPack.sprite = SpriteManager.GetSprite(C.STORE_FILTERS_PACK_ICON);
                this.m_IapPackKey = "IAPID_FILTER";
                break;
            case "makeUp":
                this.givenPack.sprite = SpriteManager.GetSprite(C.STORE_MAKEUP_PACK_ICON);
                this.m_IapPackKey = "IAPID_MAKEUP";
                break;
            case "decorates":
                this.givenPack.sprite = SpriteManager.GetSprite(C.STORE_DECORATES_PACK_ICON);
                this.m_IapPackKey = "IAPID_DECORATION";
                break;
        }
    }

    protected override void OnOpened()
    {
        AudioManager.Instance.PlaySound(C.POP_SHOP_AUDIO_OPEN, AudioManager.SoundType.SFX);

        var opening = DOTween.Sequence();
        // Append runs the tweens in order: givenPack grows over 0.3 s, then StoreBtn grows over
        // another 0.3 s, for 0.6 s in total.
        opening.Append(givenPack.rectTransform.DOScale(Vector2.one, 0.3f)).Append(StoreBtn.rectTransform.DOScale(Vector2.one, 0.3f));
    }
    protected override void OnClosed()
    {
        AudioManager.Instance.PlaySound(C.POP_SHOP_AUDIO_CLOSE, AudioManager.SoundType.SFX);
    }

    /// <summary>
    /// This is virtual so a subclass can replace the alert.
    /// </summary>
    protected virtual void OnNetUnavailable()
    {
        AlertWindow window = PopWindowMgr.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
        window.SetText("Please check your network!");
    }
}
