/*
 * Store popup with five purchase packs and a restore button. Every click first checks network
 * availability, then either calls the in-app purchase manager or shows a network alert. Start
 * hides the five packs at zero scale and starts a repeating shake on the full pack, and OnOpened
 * grows them back one at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class FullStoreWindow: StoreWindow
{
    public AdvancedButton fullPack;
    public AdvancedButton makeUpPack;
    public AdvancedButton filtersPack;
    public AdvancedButton decorationsPack;
    public AdvancedButton noAds;
    public AdvancedButton restorePurchases;

    public override void Start()
    {
        base.Start();
        // Zero scale keeps the packs hidden until OnOpened animates them. restorePurchases is not
        // scaled here or in OnOpened, so it keeps its authored scale.
        this.fullPack.rectTransform.localScale = Vector2.zero;
        this.makeUpPack.rectTransform.localScale = Vector2.zero;
        this.filtersPack.rectTransform.localScale = Vector2.zero;
        this.decorationsPack.rectTransform.localScale = Vector2.zero;
        this.noAds.rectTransform.localScale = Vector2.zero;
        // All six handlers follow this pattern: with no network they call OnNetUnavailable and
        // start no purchase or restore.
        this.fullPack.AddOnClickAction(()=> {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                Log.d("bug all");
                IapManager.instance.BuyAll();
            }
        });
        this.makeUpPack.AddOnClickAction(() => {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                // The three packs and no-ads pass a product key string to BuyItems, while the full
                // pack calls BuyAll instead.
                IapManager.instance.BuyItems("IAPID_MAKEUP");
            }
        });
        this.filtersPack.AddOnClickAction(() => {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                IapManager.instance.BuyItems("IAPID_FILTER");
            }
        });
        this.decorationsPack.AddOnClickAction(() => {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                IapManager.instance.BuyItems("IAPID_DECORATION");
            }
        });
        this.noAds.AddOnClickAction(() => {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                Log.d("no ads");
                IapManager.instance.BuyItems("IAPID_NOADS");
            }
        });
        this.restorePurchases.AddOnClickAction(() => {
            if (!PluginManager.netAvailable)
            {
                OnNetUnavailable();
            }
            else
            {
                Log.d("restore");
                IapManager.instance.Restore();
            }
        });
        // The shake tween has a 2.5 s delay and shakes the full pack's scale for 0.5 s at strength
        // 0.13 with 10 vibrations. A 2.5 s interval follows, and the whole sequence repeats 1000
        // times.
        Sequence shake = DOTween.Sequence();
        
        shake.Append(
            this.fullPack.rectTransform.DOShakeScale(0.5f, 0.13f, 10, 90, true).SetDelay(2.5f)
            ).AppendInterval(2.5f).SetLoops(1000);
    }

    protected override void OnOpened()
    {
        Singleton<AudioManager>.Instance.PlaySound(C.POP_SHOP_AUDIO_OPEN);
        Sequence opening = DOTween.Sequence();
        
        // Appended tweens play in order, so each 0.3 s scale starts when the previous one ends.
        // The five packs take 1.5 s in all, full pack first and no-ads last.
        opening.Append(this.fullPack.rectTransform.DOScale(Vector2.one, 0.3f))
            .Append(this.makeUpPack.rectTransform.DOScale(Vector2.one, 0.3f))
            .Append(this.filtersPack.rectTransform.DOScale(Vector2.one, 0.3f))
            .Append(this.decorationsPack.rectTransform.DOScale(Vector2.one, 0.3f))
            .Append(this.noAds.rectTransform.DOScale(Vector2.one, 0.3f));
    }

    protected override void OnClosed()
    {
        Singleton<AudioManager>.Instance.PlaySound(C.POP_SHOP_AUDIO_CLOSE);
    }

    /// <summary>
    /// Virtual so a subclass can change the offline reaction; here it opens the alert window with a
    /// center scale animation and a fixed message.
    /// </summary>
    protected virtual void OnNetUnavailable() {
        var popWindow = Singleton<PopWindowMgr>.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
        popWindow.SetText("Please check your network!");
    }
}
