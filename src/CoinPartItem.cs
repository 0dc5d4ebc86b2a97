/*
 * Coin-material item keyed by rank. Add clamps at maxCount, and ApplyItem mails event copies or
 * stores the item in the inventory.
 */
using UnityEngine;

public class CoinPartItem : Item {
	public CoinRank rank;

	public CoinPartItem(CoinRank r) : base() {
		this.itemType = ItemType.CoinPart;
		rank = r;
	}

	public override string typeKey {
		get {
			return rank.ToString();
		}
	}

	/// <summary>
	/// Overfill is clamped instead of refused: with maxCount 100, 95 plus 10 gives 100 and returns
	/// true, while a stack already at 100 returns false.
	/// </summary>
	public override bool Add(int count) {
		if(currCount + count <= maxCount) {
			currCount += count;
			return true;
		} else {
			if(currCount < maxCount) {
				currCount = maxCount;
				return true;
			}
		}
		return false;
	}

	public override bool ApplyItem() {
		if(base.ApplyItem()) {
			// The mailed copy needs its count set again because CopyTo sets it to 0.
			if(mode == ItemMode.Event) {
				CoinPartItem item = Copy() as CoinPartItem;
				item.currCount = currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), item, true));
				return true;
			} else {
				if(ItemManager.instance.AddItem(this)) {
					return true;
				}
			}
		}
		return false;
	}

	public override Item Copy() {
		Item item = new CoinPartItem(this.rank);
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		// Other types are returned unchanged. The rank is copied too, since typeKey depends on it.
		if(toItem is CoinPartItem) {
			toItem.itemNo = this.itemNo;
			toItem.name = this.name;
			toItem.description = this.description;
			toItem.itemType = this.itemType;
			toItem.cost = this.cost;
			toItem.maxCount = this.maxCount;
			toItem.objectId = this.objectId;
			toItem.currCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.totalCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.isApplied = false; //기존 값이 복사되지 않도록 false로 초기화
			toItem.isUsable = true;

			(toItem as CoinPartItem).rank = this.rank;
		}
		return toItem;
	}
}
