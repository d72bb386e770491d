/// <summary>
/// Holds one store entry: its ItemType, an item index, its in-app purchase id and whether it is
/// bought; the constructor sets all four.
/// </summary>
public class Goods
{
	public ItemType type;//物品类型
	public int itemIdx = - 1;//道具索引
	public string iapId = string.Empty;
	public bool isBuy = false;

	public Goods(ItemType type, int itemIdx, string iapId, bool isBuy)
	{
		this.type = type;
		this.itemIdx = itemIdx;
		this.iapId = iapId;
		this.isBuy = isBuy;
	}
}

public enum ItemType { eFilter, eMakeUp, eDecorate, eAds, eAll, Money }
