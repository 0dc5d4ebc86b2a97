/*
 * A shop entry that wraps the item being sold and counts purchases against maxCount. Each purchase
 * through ApplyItem bumps the counter, reopens and applies the wrapped item, and saves the entry
 * through DataManager. Renewal resets the counter when a new interval starts. Prices come from the
 * in-app purchase store when it is available, else from cost times discount.
 */
using UnityEngine;

public class ShopItem : Item {
	public Item shopItem;
	public string costType = string.Empty;
	public TimeInterval intervalTime;
	public System.DateTime lastInitTime;

	private string _saleCostStr = string.Empty;
	private float _saleCost;
	public float discount = 1.0f;	// percent

	public ShopItem( string shopNo, Item item ) {
		this.itemNo = shopNo;
		this.shopItem = item;
		// Setting mode here also sets the wrapped item's mode, so the sold item is applied in shop
		// mode.
		this.mode = ItemMode.Shop;
	}

	public override string typeKey {
		get {	return this.shopItem.itemNo;	}
	}

	public string saleCostStr {
		get {
            // Fetched from the store once, and only after the store is initialized; the numeric
            // price is cached alongside.
            if (string.IsNullOrEmpty(_saleCostStr) && IAPManager.instance.IsInitialized()) {
				_saleCost = IAPManager.instance.GetProductCostValue(itemNo);
			    _saleCostStr = IAPManager.instance.GetProductCostString(itemNo);
            }

			return _saleCostStr;
		}
		set {
			_saleCostStr = value;
		}
	}
	
	public float saleCost {
		get {
			// Without a store price, cost 100 and discount 0.8 give 80.
			if( _saleCost == 0.0f ) {
				return cost * discount;
			}
			
			return _saleCost;
		}
		set {	_saleCost = value;	}
	}

	public override ItemMode mode {
		get {
			return base.mode;
		}
		set {
			base.mode = value;
			
			if( shopItem != null ) {
				shopItem.mode = value;
			}
		}
	}

	public override string name {
		get {
			if( shopItem != null ) {
				if( this.itemType == ItemType.Coin ) {
					return LocalizationManager.instance.GetText(this.itemNo);
				}

				return shopItem.name;
			}

			return base.name;
		}
	}

	// Function override
	public override bool Add(int count) {
		// A maxCount of 0 puts no limit on purchases.
		if( maxCount == 0 || currCount+count <= maxCount ) {
			currCount += count;
			return true;
		}

		return false;
	}

	public override bool ApplyItem() {
		// Apply item
		if( isUsable && Add(1) ) {			// Purchase success
			if( shopItem.itemType == ItemType.Package ) {
				// The flag is raised only around a wrapped package's apply and is cleared on both
				// outcomes.
				ItemManager.instance.chestGoToMail = true;
			}
			
			// Cleared so the wrapped item's one-shot latch lets this purchase apply it.
			this.shopItem.isApplied = false;
			if( this.shopItem.ApplyItem() == true ) {
				// save item
			    DataManager.instance.UpdateShopItem(this);
				ItemManager.instance.chestGoToMail = false;

				return true;
			}
			else {
				ItemManager.instance.chestGoToMail = false;
				
				return false;
			}
		}

		return false;
	}

	public override Item Copy() {
		Item newItem = new ShopItem(itemNo, shopItem.Copy());
		
		return CopyTo(newItem);
	}
	
	public override Item CopyTo( Item toItem ) {
		if( toItem is ShopItem ) {
			// The wrapped item is rebuilt from its id, overwritten with its definition and given
			// back its count. Purchase history in totalCount carries over, while the counter
			// restarts at 0.
			toItem.itemNo = this.itemNo;
			toItem.itemType = this.itemType;
			(toItem as ShopItem).shopItem = Item.Create(shopItem.itemNo, 1);
			shopItem.CopyTo((toItem as ShopItem).shopItem);
			(toItem as ShopItem).shopItem.currCount = shopItem.currCount;
			
			toItem.name = this.name;
			toItem.description = this.description;
			(toItem as ShopItem).costType = this.costType;
			toItem.cost = this.cost;
			toItem.maxCount = this.maxCount;
			toItem.objectId = this.objectId;
			
			toItem.currCount = 0;
			toItem.totalCount = this.totalCount;
			toItem.isApplied = true;
			toItem.isUsable = true;

			toItem.mode = this.mode;
		}
		
		return toItem;
	}
	
	/// <summary>
	/// Starts a new interval and sets the counter back to 0. Soul stone entries also reload cost,
	/// limit and wrapped item from the shop's soul stone data before saving.
	/// </summary>
	public void Renewal() {
		this.lastInitTime = TimeManager.GetLastTime(intervalTime);
		this.currCount = 0;


        if (this.itemType == ItemType.SoulStone)
        {
            ShopItem item = DataManager.instance.GetShopSoulStone(this.itemNo);
            if (item != null)
            {
                this.maxCount = item.maxCount;

                this.costType = item.costType;
                this.cost = item.cost;
                this.shopItem = item.shopItem;

                DataManager.instance.UpdateShopItem(this, true);
            }
        }

        DataManager.instance.UpdateShopItem(this);
	}
}
