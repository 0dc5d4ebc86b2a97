/*
 * An ore item for one coin rank, keyed by the rank's name. When applied it is added to the item
 * manager, or in event mode it is mailed as a gift.
 */
using UnityEngine;

public class OreItem : Item {

	public CoinRank rank;

	public OreItem( CoinRank r ) {
		itemType = ItemType.Ore;
		this.rank = r;
	}
	
	// Property
	public override string typeKey {
		get {	return rank.ToString();	}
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
	
	// This item can applied many times
	public override bool ApplyItem() {
		// Unlike KeyItem, the latch is checked first, so even an event-mode ore is granted only
		// once per instance.
		if( base.ApplyItem() == true ) {
			if( this.mode == ItemMode.Event ) {
				OreItem giftItem = this.Copy() as OreItem;
				giftItem.currCount = this.currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), giftItem, true));

				return true;
			}
			else if( ItemManager.instance.AddItem(this) ) {
				return true;
			}
		}

		return false;
	}
	
	public override Item Copy() {
		Item newItem = new OreItem(this.rank);

		return CopyTo(newItem);
	}
	
	public override Item CopyTo( Item toItem ) {
		if( toItem is OreItem ) {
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

			(toItem as OreItem).rank = this.rank;
		}
		
		return toItem;
	}
}
