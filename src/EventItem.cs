/*
 * Wraps another item as a daily event reward. Its own count is the number of claims left, and
 * ApplyItem spends one to apply the wrapped item. The wrapped item's mode is kept equal to the
 * event's.
 */
using UnityEngine;

public class EventItem : Item {
	public Item eventItem;
	public System.DateTime clearDate;
	public int eventCount;

	public EventItem(string eventName, Item item, int evtCount) : base() {
		itemNo = eventName;
		eventItem = item;
		eventCount = evtCount;
		itemType = item.itemType;
		// Set after eventItem is assigned, so the mode setter passes Event on to the wrapped item.
		mode = ItemMode.Event;
	}

	public override string typeKey {
		get {
			return eventItem.itemNo;
		}
	}

	public override ItemMode mode {
		get {
			return base.mode;
		}
		set {
			base.mode = value;
			if(eventItem != null) {
				eventItem.mode = value;
			}
		}
	}

	public override bool isUsable {
		get {
			if(currCount > 0)
				return true;
			return false;
		}
	}

	public override bool ApplyItem() {
		if(isUsable) {
			if(Use(1)) {
				// Routes any chests to mail while the wrapped item applies; the flag is reset on
				// both success and failure.
				ItemManager.instance.chestGoToMail = true;
				// Cleared so the same wrapped instance can be applied again on every claim.
				eventItem.isApplied = false;
				if(eventItem.ApplyItem()) {
					clearDate = System.DateTime.Today;
					DataManager.instance.UpdateEventItem(this);
					ItemManager.instance.chestGoToMail = false;
					return true;
				}
				ItemManager.instance.chestGoToMail = false;
			}
		}
		return false;
	}

	public override Item Copy() {
		Item item = new EventItem(this.itemNo, this.eventItem, this.eventCount);
		return CopyTo(item);
	}
	
	public override Item CopyTo(Item toItem) {
		// Other types are returned unchanged. The wrapped item is shared with the copy, not
		// duplicated.
		if(toItem is EventItem) {
			toItem.itemNo = this.itemNo;
			toItem.name = this.name;
			toItem.description = this.description;
			toItem.objectId = this.objectId;
			toItem.cost = this.cost;
			toItem.currCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.totalCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.isApplied = false; //기존 값이 복사되지 않도록 false로 초기화
			toItem.isUsable = true;
			toItem.itemType = this.itemType;// 세트 아이템의 타입 멤버가 해당 아이템 타입으로 지정되도록
			(toItem as EventItem).eventCount = eventCount;
			(toItem as EventItem).eventItem = eventItem;
		}
		return toItem;
	}
}
