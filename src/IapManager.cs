/*
 * Records which in-app purchases and ad-reward unlocks the player owns, keeping every flag in
 * PlayerPrefs and routing purchase requests and store callbacks through PluginManager. A single
 * instance survives scene loads. Awake builds allGoods, the list of items still locked, and
 * subscribes to store and ad events. Purchases and restores record the bought IAP id in SetBuy and
 * then rebuild allGoods. A rewarded ad unlocks the clicked item for a day through SetRights, and
 * the rights checks only ask whether a matching entry is still listed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 对接IAP, 注：仅设置和获取是否购买, 不验证是否有钱。
/// </summary>
public class IapManager : MonoBehaviour
{
    /// <summary>
    /// purchase all content successfully
    /// </summary>
    public UnityAction onPurchaseItemsSuccess;

    /// <summary>
    /// Holds the entries still locked. An item is listed only while its pack and the whole bundle
    /// are unbought and it has no unexpired ad unlock; the noads and bundle entries use index -1.
    /// </summary>
    private List<Goods> allGoods = new List<Goods>();

    private static IapManager _inst = null;

    public static IapManager instance
    {
        set { _inst = value; }

        get
        {
            // AddComponent runs Awake at once, which stores the new component in _inst, so later
            // reads return it without creating another object.
            if (_inst == null)
            {
                GameObject gobj = new GameObject("[IapManager]");
                return gobj.AddComponent<IapManager>();
            }

            return _inst;
        }
    }

    public bool CheckADRights()
    {
        foreach (var good in allGoods)
        {
            // Returns false while an index -1 bundle or noads entry is listed. After InitGoods,
            // the bundle entry is present unless IAPID_ALL is recorded as bought.
            if ((good.type == ItemType.eAll && good.itemIdx == -1) || (good.type == ItemType.eAds && good.itemIdx == -1))
            {
                return false;
            }
        }

        return true;
    }

    public bool CheckRights(ItemType type, int idx = -1)
    {
        foreach (var good in allGoods)
        {
            // Rights mean absence from allGoods, so a type and index that were never listed also
            // return true.
            if (good.type == type && good.itemIdx == idx)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Removes the first match and stores 1 under a key of type and index, e.g. eFilter_3, plus the
    /// current milliseconds under eFilter_3_t for IsItemTimeOver. Returning inside the loop stops
    /// the foreach right after the removal. Returns false when nothing matches.
    /// </summary>
    public bool SetRights(ItemType type, int idx = -1)
    {
        foreach (var good in allGoods)
        {
            if (good.type == type && good.itemIdx == idx)
            {
                allGoods.Remove(good);
                string key = type.ToString() + "_" + good.itemIdx.ToString();
                PlayerPrefs.SetInt(key, 1);
                PlayerPrefs.SetString(GetGoodsTimeKey(key), GeneralUtils.CurrentMiliseconds.ToString());
                Debug.Log("SetRights for " + type.ToString() + "_" + good.itemIdx.ToString());

                Singleton<AudioManager>.Instance.PlaySound("Audios/SFX/button_shop_buy", AudioManager.SoundType.SFX, false);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 购买全部
    /// </summary>
    public void BuyAll()
    {
        string id = C.GetIAPID("IAPID_ALL");
        string decorationId = C.GetIAPID("IAPID_DECORATION");
        string makupId = C.GetIAPID("IAPID_MAKEUP");
        string filterId = C.GetIAPID("IAPID_FILTER");
        string noadsId = C.GetIAPID("IAPID_NOADS");

        // The bundle counts as owned if its own id is bought or all four single packs are, and in
        // either case the store is not asked.
        if (IsBuy(id) || (IsBuy(decorationId) && IsBuy(makupId) && IsBuy(filterId) && IsBuy(noadsId)))
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package.");
        }
        else
        {
            PluginManager.Instance.PurchaseById(id, SkuType.NonConsumable);
        }
    }

    /// <summary>
    /// 购买单个物品包
    /// </summary>
    /// <param name="key"></param>
    public void BuyItems(string key)
    {
        string id = C.GetIAPID(key);
        string idAll = C.GetIAPID("IAPID_ALL");

        // A single pack is refused when it, or the whole bundle, is already bought.
        if (IsBuy(id) || IsBuy(idAll))
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package.");
        }
        else
        {
            PluginManager.Instance.PurchaseById(id, SkuType.NonConsumable);
        }
    }

    /// <summary>
    /// Restore the purchased event
    /// </summary>
    public void Restore()
    {
        PluginManager.Instance.RestoreAllPurchases();
    }

    private void Awake()
    {
        // A second instance destroys its own object and skips setup, so the callbacks are
        // subscribed only once.
        if (_inst != null)
        {
            Destroy(gameObject); //存在则删除这次创建的实体
            return;
        }

        _inst = this;
        DontDestroyOnLoad(gameObject);

        // 初始化物品
        InitGoods();
        // 注册iap回调
        InitIapCallback();
    }

    /// <summary>
    /// 初始化物品
    /// </summary>
    private void InitGoods()
    {
        allGoods.Clear();

        // Owning the bundle leaves allGoods empty, so every rights check passes.
        if (IsBuy(C.GetIAPID("IAPID_ALL")))
        {
            return;
        }

        Goods good = null;

        // 滤镜
        if (!IsBuy(C.GetIAPID("IAPID_FILTER")))
        {
            List<FilterInfo> filters = Singleton<FilterManager>.Instance.FilterInfosCloseMouth;

            for (int i = 0; i < filters.Count; i++)
            {
                FilterInfo filter = filters[i];
                ItemType type = ItemType.eFilter;
                int id = filter.FilterId;
                string key = type.ToString() + "_" + id;

                // A locked item is listed only once its ad unlock has expired or never happened;
                // an unlock still running keeps it out, which reads as unlocked. The last Goods
                // argument is always false here because the branch requires IsLocked.
                if (filter.IsLocked)
                {
                    bool over = IsItemTimeOver(key);

                    if (over)
                    {
                        good = new Goods(type, id, C.GetIAPID("IAPID_FILTER"), !filter.IsLocked);
                        allGoods.Add(good);
                    }
                }
            }
        }

        // 装饰
        if (!IsBuy(C.GetIAPID("IAPID_MAKEUP")))
        {
            List<DecalInfo> decalInfos = Singleton<DecalManager>.Instance.DecalInfos;

            // Makeup takes decals from index 0 up to Count - 33, and decoration below takes them
            // from index 48 to the end; with 80 decals these are 0–47 and 48–79.
            for (int i = 0; i < decalInfos.Count - 32; i++)
            {
                DecalInfo decal = decalInfos[i];
                ItemType type = ItemType.eMakeUp;
                int id = decal.id;
                string key = type.ToString() + "_" + id;

                if (decal.isLocked)
                {
                    bool over = IsItemTimeOver(key);

                    if (over)
                    {
                        good = new Goods(type, id, C.GetIAPID("IAPID_MAKEUP"), !decal.isLocked);
                        allGoods.Add(good);
                    }
                }
            }
        }

        // 趣味
        if (!IsBuy(C.GetIAPID("IAPID_DECORATION")))
        {
            List<DecalInfo> decalInfos = Singleton<DecalManager>.Instance.DecalInfos;

            for (int i = 48; i < decalInfos.Count; i++)
            {
                DecalInfo decal = decalInfos[i];
                ItemType type = ItemType.eDecorate;
                int id = decal.id;
                string key = type.ToString() + "_" + id;

                if (decal.isLocked)
                {
                    bool over = IsItemTimeOver(key);

                    if (over)
                    {
                        good = new Goods(type, id, C.GetIAPID("IAPID_DECORATION"), !decal.isLocked);
                        allGoods.Add(good);
                    }
                }
            }
        }

        // 去广告
        if (!IsBuy(C.GetIAPID("IAPID_NOADS")))
        {
            good = new Goods(ItemType.eAds, -1, C.GetIAPID("IAPID_NOADS"), false);
            allGoods.Add(good);
        }

        // 全部
        Goods goodAll = new Goods(ItemType.eAll, -1, C.GetIAPID("IAPID_ALL"), false);
        allGoods.Add(goodAll);
    }

    private void InitIapCallback()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;

        PluginManager.Instance.OnAdsRemoveHandler += OnCloseVedio;
        PluginManager.Instance.OnAdsRewardHandler += OnRewardShowed;
    }

    /// <summary>
    /// Any nonzero int stored under the IAP id counts as bought; a missing key reads as 0.
    /// </summary>
    private bool IsBuy(string iapId)
    {
        bool isBuy = false;

        if (PlayerPrefs.GetInt(iapId, 0) == 0)
        {
            isBuy = false;
        }
        else
        {
            isBuy = true;
        }

        return isBuy;
    }

    private void SetBuy(string iapId)
    {
        PlayerPrefs.SetInt(iapId, 1);

        if (onPurchaseItemsSuccess != null)
        {
            onPurchaseItemsSuccess();
        }

        // Only the bundle and noads ids turn ads off. The event and the sound fire for every id,
        // restored ones included.
        if (iapId == C.GetIAPID("IAPID_ALL") || iapId == C.GetIAPID("IAPID_NOADS"))
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
        }

        Singleton<AudioManager>.Instance.PlaySound("Audios/SFX/button_shop_buy", AudioManager.SoundType.SFX, false);
    }

    private string GetGoodsTimeKey(string key)
    {
        return key + "_t";
    }

    private bool IsItemTimeOver(string key)
    {
        string timeKey = key + "_t";
        string lastUnlockTime = PlayerPrefs.GetString(timeKey, string.Empty);
        long last = 0;

        if (!string.IsNullOrEmpty(lastUnlockTime))
        {
            last = long.Parse(lastUnlockTime);
        }

        // With no stored time, last stays 0, so the elapsed time is the clock value itself.
        long timePast = GeneralUtils.CurrentMiliseconds - last;

        Log.d("Passed Time: " + timePast);

        // The limit is 86,400,000 ms, one day. Once it is reached, the time key is deleted and the
        // item flag is reset to 0 before returning true.
        if (timePast >= (long)60 * 60 * 24 * 1000 )
        {
            PlayerPrefs.DeleteKey(timeKey);
            PlayerPrefs.SetInt(key, 0);

            return true;
        }

        return false;
    }

    #region Iap事件回调

    private void OnPurchaseSuccess(string iapId)
    {
        SetBuy(iapId);
        PluginManager.Instance.internalSDk.popAlertDialog("Thank you for your purchase.");
        // Rebuilding after the purchase is recorded drops the newly owned pack's items from
        // allGoods.
        InitGoods();
    }

    private void OnPurchaseFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
    }

    private void OnPurchaseCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Your purchase was canceled. No purchase was made and your account was not charged.");
    }

    private void OnRestoreFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("We have detected a problem restoring your purchases. No purchases were restored. Please check your device settings and storage and try again later..");
    }

    /// <summary>
    /// Each restored id goes through SetBuy, so the event and sound repeat once per id. The list is
    /// rebuilt whether or not anything was found.
    /// </summary>
    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string iapId = iapIds[i];
                SetBuy(iapId);
            }
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("No purchase record has been found.");
        }

        InitGoods();
    }

    private void OnRestoreSuccess(string iapId)
    {
    }

    void OnRestoreCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry, restore transaction failed !");
    }

    void OnNoRestore()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry! It looks like you haven't purchased anything yet.");
    }

    void OnProductRequestBegin()
    {
    }

    void OnProductRequestEnd()
    {
    }

    void OnProductsNotReady()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase not ready.");
    }

    public void OnCloseVedio(AdType adType)
    {

    }

    public void OnRewardShowed(string adName, int amount, bool isSkipped)
    {
        Unlock();
    }

    private void Unlock()
    {
        // A reward unlocks only single items and skips bundle and noads types; the item's type and
        // id come from LockItemScript's static fields.
        if (LockItemScript.CurrentClickedItemType != ItemType.eAll && LockItemScript.CurrentClickedItemType != ItemType.eAds)
        {
            IapManager.instance.SetRights(LockItemScript.CurrentClickedItemType, LockItemScript.CurrentClickedItemId);

            LockItemScript.CurrentClickItem.Unlock();
        }
    }

    #endregion
}
