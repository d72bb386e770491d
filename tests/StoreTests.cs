// Store: the full and mini store windows, purchases (raised by the test itself), locked items and get-it-free.
using System.Linq;
using DalteBex;
using Plugin_Ext;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test begins from a reset and a fresh root Canvas that the icons and windows hang under;
/// purchases and ad rewards are raised by invoking the plugin's events directly.
/// </summary>
public class StoreTests
{
    /// <summary>
    /// The two prefixes product ids are built from: the first test sets platformCode to 32 and
    /// expects Gp ids, the others expect Am ids.
    /// </summary>
    const string Am = "com.example.pet_animalselfie.", Gp = "com.example.pet_animal_selfie.";
    const string Offline = "Please check your network!", Bought = "You have already purchased this package.";
    readonly RectTransform canvas;

    public StoreTests()
    {
        TestKit.Reset();
        canvas = TestKit.Canvas();
    }

    /// <summary>
    /// Clicks the button, then runs 0.6 s so the window or alert the click opens is up before the
    /// caller asserts.
    /// </summary>
    static void Press(Component button)
    {
        TestKit.Click(button.GetComponent<Button>());
        StandIn.Run(0.6f);
    }

    static T Find<T>() where T : PopWindow => Object.FindObjectOfType<T>();

    /// <summary>
    /// Runs a frame after opening and before looking the window up.
    /// </summary>
    static FullStoreWindow OpenStore()
    {
        PopWindowMgr.Instance.Open<FullStoreWindow>(C.STORE_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
        StandIn.Frame();
        return Find<FullStoreWindow>();
    }

    /// <summary>
    /// Signals a successful purchase of the Am-prefixed product through the plugin's event, then
    /// runs a frame before the caller checks locks and alerts.
    /// </summary>
    static void Purchased(string product)
    {
        PluginManager.Instance.OnPurchaseSuccessEvent?.Invoke(Am + product);
        StandIn.Frame();
    }

    /// <summary>
    /// An icon counts as locked while its lockIcon child is active.
    /// </summary>
    static bool Locked(LockItemScript icon) => icon.transform.Find("lockIcon").gameObject.activeSelf;

    // An icon as the camera and edit pages hold it: Image, Button, selectIcon and lockIcon children; its info set at the page's Start.
    T Icon<T>() where T : LockItemScript
    {
        // The object stays inactive while the children and the component are added, so the
        // component's Awake is deferred until activation, when both children exist.
        GameObject obj = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(Image), typeof(Button));
        obj.SetActive(false);
        obj.transform.SetParent(canvas, false);
        foreach (string child in new[] { "selectIcon", "lockIcon" })
        {
            new GameObject(child, typeof(RectTransform), typeof(Image)).transform.SetParent(obj.transform, false);
        }
        T icon = obj.AddComponent<T>();
        obj.SetActive(true);
        return icon;
    }

    FilterIconScript Filter(bool locked)
    {
        FilterIconScript icon = Icon<FilterIconScript>();
        // Takes the first close-mouth filter whose lock state matches; the frame after lets the
        // icon show that state.
        icon.SetFilterInfo(FilterManager.Instance.FilterInfosCloseMouth.First(f => f.IsLocked == locked));
        StandIn.Frame();
        return icon;
    }

    StickerIconScript Sticker(bool locked, int from = 0)
    {
        StickerIconScript icon = Icon<StickerIconScript>();
        // from skips that many entries so a later sticker can be picked; entries with type 0 are
        // passed over.
        icon.SetDecalInfo(DecalManager.Instance.DecalInfos.Skip(from).First(d => d.isLocked == locked && d.type != 0));
        StandIn.Frame();
        return icon;
    }

    static MiniStoreWindow OpenFrom(LockItemScript icon)
    {
        TestKit.Click(icon.GetComponent<Button>());
        return Find<MiniStoreWindow>();
    }

    [Fact]
    public void FullStore_EachPackAsksToBuyItsGooglePlayId_NothingIsBought_RestoreFindsNone_CloseCloses()
    {
        // platformCode 32 switches the expected ids to the Gp prefix.
        AndroidJavaObject.Statics[(AndroidHelper.IapManagerClass, "platformCode")] = 32;
        FullStoreWindow store = OpenStore();
        // Each pack sends one purchase request, in the order pressed, and none is marked bought in
        // PlayerPrefs or removes ads.
        foreach (AdvancedButton pack in new[] { store.fullPack, store.makeUpPack, store.filtersPack, store.decorationsPack, store.noAds })
        {
            Press(pack);
        }
        Assert.Equal(new[] { "unlockall", "makeup", "filters", "decorations", "noads" }.Select(p => Gp + p), PluginManager.PurchaseRequests);
        Assert.All(PluginManager.PurchaseRequests, id => Assert.Equal(0, PlayerPrefs.GetInt(id, 0)));
        Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
        // Restore with nothing bought shows the no-record alert through InternalSDK, and the close
        // button destroys the store within 1.6 s.
        Press(store.restorePurchases);
        Assert.Equal(new[] { "No purchase record has been found." }, InternalSDK.Alerts);
        Press(store.closeBtn);
        StandIn.Run(1f);
        Assert.True(store == null);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void Offline_StoreButtonsAndLockedItemsShowTheNetworkAlertAndBuyNothing()
    {
        // The mini store opens while online; the network is cut only once it is up.
        StickerIconScript sticker = Sticker(true);
        MiniStoreWindow mini = OpenFrom(sticker);
        StandIn.Frame();
        PluginManager.netAvailable = false;
        // Each press must show the network alert, which has closed itself 2 s later.
        void ShowsAlert(Component button)
        {
            Press(button);
            Assert.Equal(Offline, Find<AlertWindow>().msgText.text);
            StandIn.Run(2f);
            Assert.Null(Find<AlertWindow>());
        }
        foreach (AdvancedButton b in new[] { mini.fullPack, mini.givenPack, mini.GetItFreeBtn })
        {
            ShowsAlert(b);
        }
        // The alerts leave the mini store open.
        Assert.True(mini != null);
        Press(mini.closeBtn);
        StandIn.Run(1f);
        // With the mini store closed, tapping the locked sticker shows the alert instead of
        // reopening it.
        ShowsAlert(sticker);
        Assert.Null(Find<MiniStoreWindow>());
        FullStoreWindow store = OpenStore();
        foreach (AdvancedButton b in new[] { store.fullPack, store.makeUpPack, store.filtersPack, store.decorationsPack, store.noAds, store.restorePurchases })
        {
            ShowsAlert(b);
        }
        // Offline, nothing reaches the purchase requests or the SDK alerts.
        Assert.Empty(PluginManager.PurchaseRequests);
        Assert.Empty(InternalSDK.Alerts);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void Purchase_OfAPack_IsRecorded_UnlocksItsItems_AndItsButtonSaysAlreadyPurchased()
    {
        FilterIconScript filter = Filter(true);
        StickerIconScript sticker = Sticker(true);
        Assert.True(Locked(filter));
        FullStoreWindow store = OpenStore();
        // Pressing the pack records a request; the purchase itself is signalled separately.
        Press(store.filtersPack);
        Purchased("filters");
        // The purchase is stored as 1 under the full product id, with a thank-you alert.
        Assert.Equal(1, PlayerPrefs.GetInt(Am + "filters", 0));
        Assert.Equal("Thank you for your purchase.", InternalSDK.Alerts.Last());
        // Only the filter unlocks: the sticker's pack is makeup, as the Locks test shows, and the
        // ad area keeps its 188 height.
        Assert.False(Locked(filter));
        Assert.True(Locked(sticker));
        Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
        Assert.Equal(188f, C.AdAreaHeight);
        // A second press only alerts that the pack is bought, so the request list still holds the
        // first request alone.
        Press(store.filtersPack);
        Assert.Equal(Bought, InternalSDK.Alerts.Last());
        Assert.Equal(new[] { Am + "filters" }, PluginManager.PurchaseRequests);
        Assert.Empty(StandIn.Exceptions);
    }

    [Theory]
    [InlineData("unlockall")]
    [InlineData("noads")]
    public void Purchase_OfAllItemsOrNoAds_RemovesTheAdArea(string product)
    {
        FilterIconScript filter = Filter(true);
        StickerIconScript sticker = Sticker(true);
        // Either product removes ads and drops AdAreaHeight to 0, but only unlockall unlocks the
        // filter and the sticker.
        Purchased(product);
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
        Assert.Equal(0f, C.AdAreaHeight);
        bool all = product == "unlockall";
        Assert.Equal(!all, Locked(filter));
        Assert.Equal(!all, Locked(sticker));
        // After either purchase the no-ads button reports it as bought and requests nothing; since
        // Purchased sends no request, the list stays empty.
        Press(OpenStore().noAds);
        Assert.Equal(Bought, InternalSDK.Alerts.Last());
        Assert.Empty(PluginManager.PurchaseRequests);
    }

    [Fact]
    public void Locks_ALockedItemOpensTheMiniStoreWithThePackOfItsKind_AnUnlockedOneWorks()
    {
        // Decals go under the canvas so the unlocked sticker's decal can be found after its click.
        DecalManager.Instance.DecalRoot = canvas;
        StickerIconScript free = Sticker(false);
        Assert.False(Locked(free));
        // An unlocked sticker places a decal and opens no mini store.
        TestKit.Click(free.GetComponent<Button>());
        Assert.Null(Find<MiniStoreWindow>());
        Assert.NotNull(Object.FindObjectOfType<Decal>());

        // For a locked icon, the mini store's given pack requests the pack of that icon's kind and
        // records the icon as the current click item; the store is gone 1 s later.
        void OpensThePack(LockItemScript icon, string pack)
        {
            Assert.True(Locked(icon));
            Press(OpenFrom(icon).givenPack);
            Assert.Same(icon, LockItemScript.CurrentClickItem);
            Assert.Equal(Am + pack, PluginManager.PurchaseRequests.Last());
            StandIn.Run(1f);
            Assert.Null(Find<MiniStoreWindow>());
        }
        OpensThePack(Filter(true), "filters");
        // A sticker maps to makeup by default; under PhotoEdit, a sticker found from index 48 on
        // maps to decorations.
        OpensThePack(Sticker(true), "makeup");
        EditManager.Instance.SetEditType(EditType.PhotoEdit);
        OpensThePack(Sticker(true, 48), "decorations");
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void MiniStore_FullPackBuysAll_StoreButtonOpensTheFullStore_BothClosesClose()
    {
        StickerIconScript sticker = Sticker(true);
        // The full pack requests unlockall, and the mini store then closes.
        Press(OpenFrom(sticker).fullPack);
        Assert.Equal(new[] { Am + "unlockall" }, PluginManager.PurchaseRequests);
        StandIn.Run(1f);
        Assert.Null(Find<MiniStoreWindow>());
        // StoreBtn closes the mini store and opens the full store, whose close button closes it.
        Press(OpenFrom(sticker).StoreBtn);
        StandIn.Run(1f);
        Assert.Null(Find<MiniStoreWindow>());
        Press(Find<FullStoreWindow>().closeBtn);
        StandIn.Run(1f);
        Press(OpenFrom(sticker).closeBtn);
        StandIn.Run(1f);
        Assert.Null(Find<MiniStoreWindow>());
        // Pressing the Button on the mini store window's own object closes it too, leaving neither
        // store open.
        Press(OpenFrom(sticker));
        StandIn.Run(1f);
        Assert.Null(Find<MiniStoreWindow>());
        Assert.Null(Find<FullStoreWindow>());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void GetItFree_NoAdUnlocksNothing_ARewardUnlocksTheItemUntilItsTimeIsOver()
    {
        DecalManager.Instance.DecalRoot = canvas;
        StickerIconScript sticker = Sticker(true);
        // With no reward event, asking for the item free closes the window without unlocking it or
        // writing its key, built from eMakeUp_ and the clicked item's id.
        Press(OpenFrom(sticker).GetItFreeBtn);
        string key = "eMakeUp_" + LockItemScript.CurrentClickedItemId;
        StandIn.Run(1f);
        Assert.Null(Find<MiniStoreWindow>());
        Assert.True(Locked(sticker));
        Assert.Equal(0, PlayerPrefs.GetInt(key, 0));

        // A reward event unlocks the last clicked item: its key becomes 1, a time is stored under
        // the key plus _t, and an unlock effect is added to the icon.
        PluginManager.Instance.OnAdsRewardHandler?.Invoke("reward", 1, false);
        StandIn.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
        Assert.NotEqual("", PlayerPrefs.GetString(key + "_t", ""));
        Assert.NotNull(sticker.transform.Find("UnlockEffect(Clone)"));
        Assert.False(Locked(sticker));
        // Once unlocked, the sticker places a decal instead of opening the mini store.
        TestKit.Click(sticker.GetComponent<Button>());
        Assert.Null(Find<MiniStoreWindow>());
        Assert.NotNull(Object.FindObjectOfType<Decal>());

        // The next start keeps it open while its time lasts, and locks it once that is over.
        void Restart()
        {
            Object.Destroy(IapManager.instance.gameObject);
            StandIn.Run(0.1f);
        }
        Restart();
        Assert.False(Locked(sticker));
        // A stored time 23 hours back (23 × 3600 × 1000 ms) keeps the item open, while 25 hours
        // back locks it, so the limit lies between the two.
        PlayerPrefs.SetString(key + "_t", (GeneralUtils.CurrentMiliseconds - 23 * 3600 * 1000L).ToString());
        Restart();
        Assert.False(Locked(sticker));
        PlayerPrefs.SetString(key + "_t", (GeneralUtils.CurrentMiliseconds - 25 * 3600 * 1000L).ToString());
        Restart();
        Assert.True(Locked(sticker));
        Assert.Empty(StandIn.Exceptions);
    }
}
