/*
 * Base for lockable items. Update calls the overridable CheckIsLocked every frame, and subclasses
 * may override the network alert. Unlock plays a particle effect on the item that is destroyed
 * after five seconds. Static fields hold the last clicked item, its id and type for all instances.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class LockItemScript : UGUIBehaviour {

	public static int CurrentClickedItemId;
	public static LockItemScript CurrentClickItem;
	public static ItemType CurrentClickedItemType = ItemType.Money;
	private Image m_LockIcon;
	private bool m_IsLocked;

	protected Image LockIcon
	{
		get
		{
			if(m_LockIcon == null)
			{
				Image[] images = GetComponentsInChildren<Image>();
				// The lookup includes this object's own Image and is cached; First throws if no
				// Image is named lockIcon.
				m_LockIcon = images.First( image => image.name == "lockIcon");
			}
			return m_LockIcon;
		}
	}

	protected bool IsLocked
	{
		set{ m_IsLocked = value;}
		get{ return m_IsLocked;}
	}

    public virtual void Update() {
        CheckIsLocked();
    }

	protected virtual void CheckIsLocked()
    {
        
	}

	protected virtual void OnNetUnavailable()
    {
		AlertWindow alertWindow = PopWindowMgr.Instance.Open<AlertWindow>(C.ALERT_WINDOW_NAME, WindowAnimationType.ScaleFromCenter,null, null, null, false);
		alertWindow.SetText("Please check your network!");
	}

	private GameObject m_Particles;
	protected void OnUnlock()
    {
		GameObject effectPrefab = Resources.Load<GameObject>("Prefabs/Particles/UnlockEffect");
		m_Particles = Instantiate(effectPrefab);
		// Passing false keeps the prefab's local values, which are then reset to the item's centre
		// at double scale.
		m_Particles.transform.SetParent(transform , false);
		m_Particles.transform.localScale = Vector3.one * 2;
		m_Particles.transform.localPosition = Vector3.zero;
		Destroy(m_Particles , 5f);
	}

	public void Unlock()
    {
		OnUnlock();
	}

}
