/*
 * Evolution stone inventory item. Show builds it from a fixed prefab, and ApplyItem mails an event
 * copy or adds the item to the inventory. Copy and CopyTo duplicate the definition with counts
 * reset.
 */
using UnityEngine;

public class EvolutionStone : Item {
	public EvolutionStone() : base() {

	}

	public override ItemType itemType {
		get { return ItemType.EvolutionStone; }
	}

	public override UIItem Show(Vector3 pos, Transform parent = null, float scale = 1, float fontScale = 1) {
		// Uses a fixed prefab name rather than objectId or itemNo.
		GameObject go = ObjectManager.instance.CreateItemObject("EvolutionStone", parent);
		UIItem script = null;
		// script stays null and is returned when no object could be created.
		if(go != null) {
			go.transform.localPosition = pos;
			script = go.GetComponent<UIItem>();
			script.item = this;
			script.itemName = name;
			script.count = currCount;
			script.SetSize(scale, fontScale);
		}
		return script;
	}
	
	public override bool ApplyItem() {
		if(base.ApplyItem()) {
			if(mode == ItemMode.Event) {
				EvolutionStone item = Copy() as EvolutionStone;
				// Restores the count after Copy, whose CopyTo sets it to 0.
				item.currCount = currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), item, true));
				return true;
			} else {
				// Returns false when the inventory refuses the item.
				if(ItemManager.instance.AddItem(this)) {
					return true;
				}
			}
		}
		return false;
	}

	public override Item Copy() {
		Item item = new EvolutionStone();
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		if(toItem is EvolutionStone) {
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
		}
		return toItem;
	}
}
