using UnityEngine;

/// <summary>
/// Inventory slot; assigning an item links the item back to this slot.
/// </summary>
public class ItemSlot {
	private Item _item;					        // A item for slot.
	public string slotNo;				        // Unique (Due-Date can't be applied)
	public bool isUsable;				        // Slot unlock available for MoneyType.

	public long blueGemCost;                    // If MoneyType is Pink, use total blue gems.
	public long pinkGemCost;                    // If MoneyType is Blue, use total pink gems.

	public ItemSlot() {	}

	// Property
	public Item item {
		get {	return _item;	}
		set {
			_item = value;
            if (_item != null)
            {
                _item.slot = this;
            }
		}
	}
		

	public bool isEmpty {
		get {
			if( item == null ) 
				return true; 
			return false;
		}
	}
	
	/// <summary>
	/// A different item in the slot is refused. The same itemNo merges counts, clamped by the
	/// currCount setter. newItem must not be null when the slot is occupied.
	/// </summary>
	public bool AddItem(Item newItem) {
		if( this.item != null ) {
			if( this.item.itemNo == newItem.itemNo ) {
				this.item.currCount += newItem.currCount;
				return true;
			}
			
			return false;
		}
		
		this.item = newItem;
		return true;
	}
}
