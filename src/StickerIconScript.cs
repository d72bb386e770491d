/*
 * A sticker button on the edit scene's sticker pages. PhotoEditSceneScript gives it a DecalInfo
 * and itself as owner. A click on a locked item opens the mini store; otherwise the sticker is
 * applied. Entries of type 0 are frames, toggled through the owner's SetFrame with one icon marked
 * as the current frame. Other types go to DecalManager as decals. Lock state comes from IapManager
 * rights for the current edit type.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class StickerIconScript : LockItemScript
{
    private DecalInfo decalInfo;
    private PhotoEditSceneScript m_OwnerSceneScript;
    /// <summary>
    /// Static, so all icons share it: the icon whose frame is shown. Unity's overloaded equality
    /// treats a destroyed icon as null.
    /// </summary>
    private static StickerIconScript m_CurrentFrame;
    private Image m_SelectedIcon;

    protected Image SelectedIcon
    {
        get
        {
            if (m_SelectedIcon == null)
            {
                var icons = GetComponentsInChildren<Image>();
                // First throws if no Image named "selectIcon" exists on or under this icon. The
                // result is cached after the first lookup.
                m_SelectedIcon = icons.First(t => t.name == "selectIcon");
            }
            return m_SelectedIcon;
        }
    }

    void Awake()
    {
        SelectedIcon.gameObject.SetActive(false);
        LockIcon.gameObject.SetActive(false);
    }

    public void SetDecalInfo(DecalInfo info)
    {
        decalInfo = info;
        GetComponent<Image>().sprite = SpriteManager.GetSprite(decalInfo.icon);
        // Each call adds another click listener without removing earlier ones, so calling this
        // twice makes one click run twice.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (IsLocked)
            {
                if (!PluginManager.netAvailable)
                {
                    OnNetUnavailable();
                    return;
                }
                MiniStoreWindow ministoreWindow = Singleton<PopWindowMgr>.Instance.Open<MiniStoreWindow>(C.MINISTORE_WINDOW_NAME,
                    WindowAnimationType.ScaleFromCenter);

                // The store pack and item type follow the edit type, matching the rights that
                // CheckIsLocked checks.
                if (Singleton<EditManager>.Instance.current_EditType == EditType.PhotoEdit)
                {
                    ministoreWindow.LoadPack("decorates");
                    CurrentClickedItemType = ItemType.eDecorate;
                }
                else
                {
                    ministoreWindow.LoadPack("makeUp");
                    CurrentClickedItemType = ItemType.eMakeUp;
                }
                CurrentClickedItemId = decalInfo.id;
                CurrentClickItem = this;
            }
            else
            {

                Singleton<AudioManager>.Instance.PlaySound(C.MAGIC_WAND, AudioManager.SoundType.SFX);
                Singleton<AudioManager>.Instance.PlaySound(C.GetRandomVOedit(), AudioManager.SoundType.VoiceOver);
                if (decalInfo.type == 0)
                {
                    // Clicking the current frame again removes it. Clicking any other frame clears
                    // the old mark, loads the new texture from the streaming path and marks this
                    // icon.
                    if (m_CurrentFrame != null && m_CurrentFrame == this)
                    {
                        m_OwnerSceneScript.SetFrame(null);
                        m_CurrentFrame = null;
                        SelectedIcon.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (m_CurrentFrame != null)
                        {
                            m_CurrentFrame.SelectedIcon.gameObject.SetActive(false);
                        }
                        var tex = TextureUtils.LoadFromStreamingPath(C.GetStickerPath(decalInfo.name));
                        m_OwnerSceneScript.SetFrame(tex);
                        m_CurrentFrame = this;
                        SelectedIcon.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Singleton<DecalManager>.Instance.AddDecal(decalInfo);
                }
            }
        });
    }

    protected override void CheckIsLocked()
    {
        // Does nothing until SetDecalInfo has run. After that, the item is locked unless
        // IapManager grants rights to its id for the item type of the current edit type.
        if (decalInfo != null)
        {
            bool locked;
            if (Singleton<EditManager>.Instance.current_EditType == EditType.PhotoEdit)
            {
                locked = !IapManager.instance.CheckRights(ItemType.eDecorate, decalInfo.id);
            }
            else
            {
                locked = !IapManager.instance.CheckRights(ItemType.eMakeUp, decalInfo.id);
            }
            if (IsLocked != locked)
            {
            }

            IsLocked = locked;
            LockIcon.gameObject.SetActive(IsLocked);
        }

    }

    public void SetOwner(PhotoEditSceneScript sceneScript)
    {
        m_OwnerSceneScript = sceneScript;
    }
}
