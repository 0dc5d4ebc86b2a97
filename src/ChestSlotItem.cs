/*
 * Grants chest slots up to a total. maxCount holds the target number of usable slots, currCount is
 * derived from the inventory as how many are still missing, and ApplyItem opens that many slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChestSlotItem : Item {
	public ChestSlotItem(int count) : base() {
		maxCount = count;
	}

	public override ItemType itemType {
		get { return ItemType.ChestSlot; }
	}

	public override string name {
		get {
			return LocalizationManager.instance.GetText("ChestSlot");
		}
	}
	public override string description {
		get {
			return LocalizationManager.instance.GetText("ChestSlotDesc");
		}
	}

	/// <summary>
	/// The stored count is ignored on read. For example, maxCount 4 with 1 usable slot gives 3, and
	/// more usable slots than maxCount gives 0.
	/// </summary>
	public override int currCount {
		get {
			List<ChestSlot> list = ItemManager.instance.GetInventory(true);
			int count = 0;
			for(int i = 0; i < list.Count; i++) {
				if(list[i].isUsable) count++;
			}
			if(count > this.maxCount) return 0;
			return this.maxCount - count;
		}
		set {
			base.currCount = value;
		}
	}

	public override UIItem Show(Vector3 pos, Transform parent = null, float scale = 1, float fontScale = 1) {
		GameObject go = ObjectManager.instance.CreateItemObject("ChestSlot", parent);
		UIItem script = null;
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
			// Read once before the loop because the getter recounts the inventory on every read.
			int freeCount = currCount;
			for(int i = 0; i < freeCount; i++) {
				ItemManager.instance.OpenChestSlot();
			}
			return true;
		}
		return false;
	}

	public override Item Copy() {
		// The constructor argument becomes maxCount, so the copy targets the same total.
		Item item = new ChestSlotItem(this.maxCount);
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		if(toItem is ChestSlotItem) {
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
