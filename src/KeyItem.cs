/*
 * A dungeon key for one element type, keyed by that type's name. When applied it adds itself to
 * the item manager, or in event mode it is mailed as a gift.
 */
using UnityEngine;

public class KeyItem : Item {

	public ElementType elemType;

	public KeyItem( ElementType eType ) {
		itemType = ItemType.DungeonKey;
		this.elemType = eType;
	}
	
	// Property
	public override string typeKey {
		get {	return elemType.ToString();	}
	}
	
	// Function override
	public override bool Add(int count) {
		// Fills to maxCount when the whole amount does not fit, and fails only when already full.
		if( this.currCount+count <= this.maxCount ) {
			this.currCount += count; 
			return true;
		}
		else if( this.currCount < this.maxCount ) {
			this.currCount = this.maxCount;
			return true;
		}

		return false;
	}
	
	public override bool ApplyItem() {
		// Event mode is checked before the base latch, so an event-mode key mails a gift on every
		// call without setting isApplied.
		if( this.mode == ItemMode.Event ) {
			KeyItem giftItem = this.Copy() as KeyItem;
			giftItem.currCount = this.currCount;
			ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), giftItem, true));

			return true;
		}
		else if( base.ApplyItem() == true ) {
			if( ItemManager.instance.AddItem(this) ) {
				return true;
			}
		}

		return false;
	}

	public override Item Copy() {
		Item newItem = new KeyItem(elemType);

		return CopyTo(newItem);
	}
	
	public override Item CopyTo( Item toItem ) {
		if( toItem is KeyItem ) {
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

			(toItem as KeyItem).elemType = this.elemType;
		}
		
		return toItem;
	}

}
