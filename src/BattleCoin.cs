/*
 * Represents a stack of PvP currency. Show builds its UI object from the item number, and
 * ApplyItem credits the stack to the PvP balance once the base apply succeeds.
 */
using UnityEngine;

public class BattleCoin : Item {
	public BattleCoin(int count) :base() {
		itemNo = "BattleCoin";
		this.currCount = count;
	}

	public override int maxCount {
		get { return 99999; }
	}

	public override ItemType itemType {
		get { return ItemType.BattleCoin; }
	}


	public override string name {
		get {
			return LocalizationManager.instance.GetText("PvPCoin");
		}
	}
	public override string description {
		get {
			return LocalizationManager.instance.GetText("PvPCoinDesc");
		}
	}

	/// <summary>
	/// Returns null when no object could be created for itemNo, so callers must check the result
	/// before using it.
	/// </summary>
	public override UIItem Show(Vector3 pos, Transform parent = null, float scale = 1, float fontScale = 1) {
		GameObject go = ObjectManager.instance.CreateItemObject(itemNo, parent);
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
			// The whole stack is credited at once: for a stack of 250, the PvP coin balance grows
			// by 250.
			PvPManager.instance.GetPvPInfo().AddPvPCoin(currCount);
			
			return true;
		}
		return false;
	}
	public override Item Copy() {
		// CopyTo sets currCount to 0, so the copy ends with a count of 0 even though the
		// constructor receives the current count.
		Item item = new BattleCoin(currCount);
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		if(toItem is BattleCoin) {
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
