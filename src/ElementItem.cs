/*
 * Element material item keyed by its element type. Add clamps at maxCount, and ApplyItem either
 * mails an event copy or adds the item to the inventory.
 */
using UnityEngine;

public class ElementItem : Item {
	public ElementType elemType;

	public ElementItem(ElementType eType) : base() {
		itemType = ItemType.Element;
		elemType = eType;
	}

	public override string typeKey {
		get {
			return elemType.ToString();
		}
	}
	/// <summary>
	/// Fills up to maxCount and returns true if anything was added. For example, at maxCount 50 and
	/// currCount 48, Add(5) gives 50, while a full stack returns false.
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
			// Event rewards go to mail as a copy with this count set again.
			if(mode == ItemMode.Event) {
				ElementItem item = Copy() as ElementItem;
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
		Item item = new ElementItem(elemType);
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		// Other types are returned unchanged. The element is copied so the copy keeps the same
		// typeKey.
		if(toItem is ElementItem) {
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

			(toItem as ElementItem).elemType = this.elemType;

		}
		return toItem;
	}

}
