/*
 * Drives one filter icon button. The image stays transparent until SetFilterInfo gives it a sprite
 * and a click handler. A click on a locked icon opens the store window, or calls OnNetUnavailable
 * when there is no network, and records the clicked item in LockItemScript's static fields. A
 * click on an unlocked icon resets the voice-over flags of both mouth variants, switches the
 * filter through FilterManager and starts its music. FilterManager calls OnSelected to move the
 * highlight, and CheckIsLocked takes the lock state from purchase rights.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class FilterIconScript : LockItemScript
{
    private FilterInfo filterInfo;

    public Image selectIcon;
    private Image m_ThisImage;
    private Image ThisImage
    {
        get
        {
            if (m_ThisImage == null)
            {
                m_ThisImage = GetComponent<Image>();
            }
            return m_ThisImage;
        }
    }

    void Awake()
    {
        // Slots that never receive a FilterInfo stay invisible.
        ThisImage.color = Color.clear;
    }

    void Start()
    {
        var components = GetComponentsInChildren<Image>();
        // First throws if no Image named selectIcon exists on this object or its children.
        selectIcon = components.First(t => t.name == "selectIcon");
        selectIcon.gameObject.SetActive(false);
        LockIcon.gameObject.SetActive(false);
    }

    public void SetFilterInfo(FilterInfo info)
    {
        filterInfo = info;
        ThisImage.color = Color.white;
        ThisImage.sprite = SpriteManager.GetSprite(filterInfo.FilterIcon);
        var currentBtn = GetComponent<Button>();
        // Each call adds one more listener, so this is meant to run once per icon.
        currentBtn.onClick.AddListener(() =>
        {
            if (IsLocked)
            {
                if (!PluginManager.netAvailable)
                {
                    OnNetUnavailable();
                    return;
                }
                var innerWindow = Singleton<PopWindowMgr>.Instance.Open<MiniStoreWindow>(C.MINISTORE_WINDOW_NAME, WindowAnimationType.ScaleFromCenter);
                innerWindow.LoadPack("filters");
                // These statics tell the store flow which item started the purchase.
                LockItemScript.CurrentClickedItemType = ItemType.eFilter;
                LockItemScript.CurrentClickedItemId = filterInfo.FilterId;
                LockItemScript.CurrentClickItem = this;
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySound(C.MAGIC_WAND, AudioManager.SoundType.SFX);
                // Both variant lists are indexed by the shared FilterId; clearing the flags lets
                // both voice-overs play again for this selection.
                var openMouthInfo = Singleton<FilterManager>.Instance.FilterInfosOpenMouth[filterInfo.FilterId];
                openMouthInfo.openMouthVOPlayed = false;
                openMouthInfo.closeMouthVOPlayed = false;
                var closeMouthInfo = Singleton<FilterManager>.Instance.FilterInfosCloseMouth[filterInfo.FilterId];
                closeMouthInfo.openMouthVOPlayed = false;
                closeMouthInfo.closeMouthVOPlayed = false;
                Singleton<FilterManager>.Instance.SwitchFilterSet(filterInfo, this);
                string bgm = C.GetBGM(filterInfo.FilterId);
                Singleton<AudioManager>.Instance.PlaySound(bgm, AudioManager.SoundType.BackgroundMusic, true);
            }
        });
    }

    public void OnSelected(bool isSelected)
    {
        selectIcon.gameObject.SetActive(isSelected);
    }

    protected override void CheckIsLocked()
    {
        // Before SetFilterInfo runs, the lock state is left as it is.
        if (filterInfo != null)
        {
            bool locked = !IapManager.instance.CheckRights(ItemType.eFilter, filterInfo.FilterId);
            IsLocked = locked;
            LockIcon.gameObject.SetActive(IsLocked);
        }
    }
}
