/*
 * A package that holds item ids with count ranges and turns them into concrete items on first
 * access, rolling each count at random. Its name, description and objectId fall back to the first
 * contained item when not set, and its cost falls back to the sum of contained costs. Mode changes
 * pass down to every contained item. Applying the pack applies every contained item once per unit
 * of currCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemPack : Item {
	
	/// <summary>
	/// Parallel lists filled by AddItem, where index i of each describes one entry.
	/// </summary>
	private List<string>	itemNoList = new List<string>();
	private List<int>		itemMinCounts = new List<int>();
	private List<int>		itemMaxCounts = new List<int>();
	public List<float> 		itemRates = new List<float>();
	public string			comment = string.Empty;
	
	private List<Item>		_itemList;
	/// <summary>
	/// Built once per instance. Random.Range on ints excludes its upper bound, so max+1 makes the
	/// range inclusive: min 2, max 4 rolls 2, 3 or 4. Ids for which Item.Create returns null are
	/// skipped, so positions here need not match the entry lists.
	/// </summary>
	public List<Item> itemList {
		get {
			if( _itemList == null ) {
				_itemList = new List<Item>();
				for( int i=0; i < itemNoList.Count; i++ ) {
					Item newItem = Item.Create(itemNoList[i], Random.Range(itemMinCounts[i], itemMaxCounts[i]+1) );
					if( newItem != null ) {
						_itemList.Add(newItem);
					}
				}
			}

			return _itemList;
		}
	}

	public ItemPack(string key) {
		this.itemNo = key;
	}

	// Get, Set
	public override ItemType itemType {
		get {	return ItemType.Package;	}
	}

	public override ItemMode mode {
		get {
			return base.mode;
		}

		set {
			base.mode = value;
			// Reading itemList here builds and rolls the contents if that has not happened yet.
			for(int i=0; i < itemList.Count; i++) {
				itemList[i].mode = value;
			}
		}
	}

	public override string name {
		get {
			if( string.IsNullOrEmpty(base.name) == false)
				return base.name;

			if( itemList.Count > 0 )
				return itemList[0].name;

			return string.Empty;
		}
		set {
			base.name = value;
		}
	}

	public override string description {
		get {
			if( string.IsNullOrEmpty(base.description) == false)
				return base.description;

			if( itemList.Count > 0 )
				return itemList[0].description;

			return string.Empty;
		}
		set {
			base.description = value;
		}
	}

	public override string objectId {
		get {
			if( string.IsNullOrEmpty(base.objectId) == false)
				return base.objectId;

			if( itemList.Count > 0 )
				return itemList[0].objectId;

			return string.Empty;
		}
		set {
			base.objectId = value;
		}
	}
		
	public override int cost {
		get {
			// An explicit positive cost wins; otherwise the contained costs are summed, e.g. 30 +
			// 20 gives 50.
			if( base.cost > 0)
				return base.cost;

			int itemCost = 0;
			for(int i=0; i < itemList.Count; i++ ) {
				itemCost += itemList[i].cost;
			}

			return itemCost;
		}
		set {	base.cost = value;	}
	}
	
	public override int maxCount {
		get {	return 999;		}
	}
	
	public override string typeKey {
		get {
			return itemNo;
		}
	}

	// Function override
	public override bool Add(int count) {
		// Fills up to 999 when the full amount does not fit: 995 held plus 10 gives 999 and true,
		// and only a full pack returns false.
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
	
	public override UIItem Show( Vector3 pos, Transform parent=null, float scale=1.0f, float fontScale=1.0f ) {
		GameObject newObject = ObjectManager.instance.CreateItemObject(this.objectId, parent);
		int displayCount = this.currCount;
		// A single-item pack shows that item's rolled count and name rather than the pack's own.
		if( itemList.Count == 1 ) {
			displayCount = itemList[0].currCount;
		}

		if( newObject != null ) {
			newObject.transform.localPosition = pos;
			UIItem uiItem = newObject.GetComponent<UIItem>();
			if( uiItem != null ) {
				uiItem.item = this;
                if (itemList.Count == 1)
                {
                    uiItem.itemName = itemList[0].name;
                }
                else
                {
				    uiItem.itemName = this.name;
                }
                uiItem.count = displayCount;
				uiItem.SetSize(scale, fontScale);
			}

			return uiItem;
		}
		else {
			// When no prefab exists for objectId, it is treated as an item id and shown through a
			// newly created item.
			Item newItem = Item.Create(this.objectId, displayCount);
			if( newItem != null ) {
				UIItem uiItem = newItem.Show(pos, parent, scale, fontScale);
				if( uiItem != null ) {
					return uiItem;
				}
			}

			return null;
		}
	}

	// This item can applied many times
	public override bool ApplyItem() {
		if( base.ApplyItem() == true ) {
			// Each contained item is applied currCount times with the same rolled counts, and
			// clearing isApplied after each call reopens its one-shot latch. With currCount 0
			// nothing is granted, yet true is still returned.
			for(int j=0; j < currCount; j++ ) {
				for(int i=0; i < itemList.Count; i++) {
					itemList[i].ApplyItem();
					itemList[i].isApplied = false;
				}
			}

			return true;
		}
		
		return false;
	}

	public override Item Copy() {
		Item newItem = new ItemPack(itemNo);
		
		return CopyTo(newItem);
	}
	
	/// <summary>
	/// The copy shares the entry lists by reference but has its own unbuilt itemList, so it rolls
	/// its contents anew on first access.
	/// </summary>
	public override Item CopyTo( Item toItem ) {
		if( toItem is ItemPack ) {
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

			(toItem as ItemPack).comment = this.comment;
			(toItem as ItemPack).itemNoList = this.itemNoList;
			(toItem as ItemPack).itemMinCounts = this.itemMinCounts;
			(toItem as ItemPack).itemMaxCounts = this.itemMaxCounts;
		}
		
		return toItem;
	}
	
	public void AddItem(string itemNo, int minCount, int maxCount, float existRate) {
		itemNoList.Add(itemNo);
		itemMinCounts.Add(minCount);
		itemMaxCounts.Add(maxCount);
		itemRates.Add(existRate);
	}
}
