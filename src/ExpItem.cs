/*
 * An experience reward whose count is the amount of experience, capped at 99999999. Applying it
 * either grants that experience to the user or, in event mode, mails a copy as a gift.
 */
using UnityEngine;

public class ExpItem : Item {

	public ExpItem( int exp ) {
		itemNo = "UserExp";
		this.currCount = exp;
	}

	// Property override
	public override int maxCount {
		get {
			return 99999999;
		}
	}

	public override ItemType itemType {
		get {	return ItemType.Exp;	}
	}

	public override string name {
		get {
			return LocalizationManager.instance.GetText("UserExp");
		}
	}

	public override string description {
		get {
			return LocalizationManager.instance.GetText("UserExpDesc");
		}
	}

	/// <summary>
	/// Spawns the prefab by the fixed id "UserExp" rather than prefName. The constructor never
	/// assigns itemType, so prefName stays empty.
	/// </summary>
	public override UIItem Show( Vector3 pos, Transform parent=null, float scale=1.0f, float fontScale=1.0f ) {
		GameObject newObject = ObjectManager.instance.CreateItemObject("UserExp", parent);
		UIItem uiItem = null;
		
		if( newObject != null ) {
			newObject.transform.localPosition = pos;
            
			uiItem = newObject.GetComponent<UIItem>();
			uiItem.item = this;
			uiItem.itemName = this.name;
            uiItem.count = this.currCount;
			uiItem.SetSize(scale, fontScale);
		}

		return uiItem;
	}

	// Function override
	public override bool ApplyItem() {
		// Only the first call passes the base isApplied latch; later calls return false and grant
		// nothing.
		if( base.ApplyItem() == true ) {
			if( this.mode == ItemMode.Event ) {
				// Copy goes through CopyTo, which zeroes currCount, so the count is set again
				// before the Mail constructor records it.
				ExpItem giftItem = this.Copy() as ExpItem;
				giftItem.currCount = this.currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), giftItem, true));
			}
			else {
				User.instance.AddExperience(this.currCount, true);
			}

			return true;
		}

		return false;
	}

	public override Item Copy() {
		Item newItem = new ExpItem(currCount);
		
		return CopyTo(newItem);
	}

	/// <summary>
	/// Only fills another ExpItem. Assigning maxCount, name or description reaches the base
	/// setters, while the overridden getters keep returning the fixed cap and the localized text.
	/// </summary>
	public override Item CopyTo( Item toItem ) {
		if( toItem is ExpItem ) {
			toItem.itemNo = this.itemNo;
			toItem.name = this.name;
			toItem.description = this.description;
			toItem.itemType = this.itemType;
			toItem.cost = this.cost;
			toItem.maxCount = this.maxCount;
			toItem.objectId = this.objectId;
			
			toItem.currCount = 0;
			toItem.totalCount = 0;
			toItem.isApplied = false;
			toItem.isUsable = true;
		}
		
		return toItem;
	}
}
