// Stand-in of the studio's plug-in SDK (billing answers unpaid; ads never fill; permissions granted unless PERMISSION=deny).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Plugin_Ext
{
    public class PluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager();
        public static bool netAvailable = true;
        public static int RateUsCount;
        public static List<string> PurchaseRequests = new List<string>();

        public AdsPlugin adsPlugin = new AdsPlugin();
        public PermissionPlugin permissiom = new PermissionPlugin();
        public InternalSDK internalSDk = new InternalSDK();
        public SharePlugin sharePlugin = new SharePlugin();
        public bool IsAdRemovedByIAP { get; set; }

        public Action<bool, string> OnPermissionAction;
        public Action<AdType> OnAdsRemoveHandler;
        public Action<AdType> OnAdsShowHandler;
        public Action<string, int, bool> OnAdsRewardHandler;
        public Action<string> OnPurchaseSuccessEvent;
        public Action<string> OnRestoreSuccessEvent;
        public Action<string[]> OnRestoreQuerySuccessEvent;
        public Action OnStartIapEvent;
        public Action OnEndIapEvent;
        public Action OnImageSaveSuccessed;
        public Action OnImageSaveFailed;
        public Action OnShareDidSuccessed;
        public Action OnShareDidFailed;

        static PluginManager()
        {
            StandIn.Resetting += () =>
            {
                netAvailable = true;
                RateUsCount = 0;
                PurchaseRequests.Clear();
                Instance.OnPermissionAction = null;
                Instance.OnAdsRemoveHandler = Instance.OnAdsShowHandler = null;
                Instance.OnAdsRewardHandler = null;
                Instance.OnPurchaseSuccessEvent = Instance.OnRestoreSuccessEvent = null;
                Instance.OnRestoreQuerySuccessEvent = null;
                Instance.OnStartIapEvent = Instance.OnEndIapEvent = null;
                Instance.OnImageSaveSuccessed = Instance.OnImageSaveFailed = null;
                Instance.OnShareDidSuccessed = Instance.OnShareDidFailed = null;
                Instance.IsAdRemovedByIAP = false;
                InternalSDK.Alerts.Clear();
                SharePlugin.Sent.Clear();
                Instance.sharePlugin.videoObjectName = null;
            };
        }

        public void PurchaseById(string id, SkuType type)
        {
            PurchaseRequests.Add(id);
            OnStartIapEvent?.Invoke();
            OnEndIapEvent?.Invoke();
        }

        public void RestoreAllPurchases()
        {
            OnRestoreQuerySuccessEvent?.Invoke(new string[0]);
        }

        public void RateUs()
        {
            RateUsCount++;
        }

        public void ShowRewardAdOrShowCrossIfRewardNotReady(Action<string, int, bool> callback)
        {
        }

        public void RequestPermission()
        {
            AnswerPermission("");
        }

        internal static void AnswerPermission(string type)
        {
            bool granted = !string.Equals(Environment.GetEnvironmentVariable("PERMISSION"), "deny", StringComparison.OrdinalIgnoreCase);
            Instance.OnPermissionAction?.Invoke(granted, type);
        }
    }

    public class AdsPlugin
    {
        public void ShowAd(int adType)
        {
        }

        public void SetPosition(int adType, int position)
        {
        }
    }

    public class PermissionPlugin
    {
        public void requestRuntimePermissions(int requestCode, long permissions)
        {
            PluginManager.AnswerPermission(permissions.ToString());
        }
    }

    public class InternalSDK
    {
        public static List<string> Alerts = new List<string>();

        public void popAlertDialog(string message)
        {
            Alerts.Add(message);
        }
    }

    public enum AdType
    {
        BANNER,
        MEDIUM_RECTANGLE,
        Video,
        ADREWARDEDVIDEO
    }

    public enum SkuType
    {
        NonConsumable
    }

    public class ModuleManager
    {
        public static ModuleManager Instance { get; } = new ModuleManager();
        public static List<string> Entered = new List<string>();

        static ModuleManager()
        {
            StandIn.Resetting += () => Entered.Clear();
        }

        public void EnterModule(string moduleName, bool flag)
        {
            Entered.Add(moduleName);
        }
    }

    public class MoreGameButton : MonoBehaviour
    {
    }
}
