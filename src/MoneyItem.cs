/*
 * A currency reward wrapping a Money value, with itemNo, name, description and typeKey all taken
 * from the money's name. Applying it adds a positive count to the money, or mails it as a gift in
 * event mode. A negative count is spent as a discount instead. Pink gems applied outside default
 * mode are also recorded as a payment.
 */
using UnityEngine;

//===============================================
// Money item
/// <summary>
/// Use money which type is pink or blue.
/// </summary>
public class MoneyItem : Item {

	private Money _money;							// Money : gold, gem
	public MoneyItem( Money m, int count ) {
		itemType = ItemType.Gem;
		this.money = m;
		currCount = count;
    }

	// Property
	public Money money {
		get {	return this._money;		}
		set {
			this._money = value;
			if( this._money != null ) {
				this.itemNo = this._money.moneyName;
			}
		}
	}

	public override string name {
		get {
			return LocalizationManager.instance.GetText(this.money.moneyName);
		}
	}

	public override string description {
		get {
			return LocalizationManager.instance.GetText(this.money.moneyName + "Desc");
		}
	}

	public override string typeKey {
		get {	return this.money.moneyName;	}
	}
	
	public override int maxCount {
		get {	return 99999999;	}
	}

	// Show item
	public override UIItem Show( Vector3 pos, Transform parent=null, float scale=1.0f, float fontScale=1.0f ) {
		GameObject newObject = ObjectManager.instance.CreateItemObject(money.moneyName, parent);
		UIItem uiItem = null;
		
		if( newObject != null ) {
			newObject.transform.localPosition = pos;
			
			uiItem = newObject.GetComponent<UIItem>();
			uiItem.item = this;
			uiItem.itemName = this.name;
            uiItem.count = this.currCount;
            uiItem.SetSize(scale, fontScale);

            // Bonus rewards get an extra effect attached to the spawned object.
            if (isBonus == true)
            {
                ObjectManager.instance.CreateEffect("BonusEffect", uiItem.transform);
            }
		}
		
		return uiItem;
	}
	
	// Use this item
	public override bool ApplyItem() {
		// A zero count passes the latch and succeeds without effect.
		if( base.ApplyItem() == true ) {
			if( this.currCount == 0 ) {
				return true;
			}
			else if( this.currCount > 0 ) {
				if( this.mode == ItemMode.Event ) {
					MoneyItem giftItem = this.Copy() as MoneyItem;
					giftItem.currCount = this.currCount;
					ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), giftItem, true));
				}
				else {
					this.money.Add(ItemManager.instance.currItemState, this.currCount, true);

					// Save history
					if( this.money == Money.pinkGem && this.mode != ItemMode.Default ) { // okay, buyed from market.
						ItemManager.instance.AddPayment(new MoneyHistory(ItemManager.instance.currItemState, (int)this.money.value, this.currCount, System.DateTime.Now), true);
					}
				}
			}
			else if( this.currCount < 0 ) {	// Discount
				// A negative count is spent as its positive amount, so -50 spends 50, and a
				// negative result from Use makes the apply fail.
				if( this.money.Use(ItemManager.instance.currItemState, -this.currCount, true) < 0 )
					return false;
			}
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// The constructor's count is zeroed again by CopyTo, so copies start at 0 and callers set the
	/// count themselves.
	/// </summary>
	public override Item Copy() {
		Item newItem = new MoneyItem( money, currCount );

		return CopyTo(newItem);
	}
	
	public override Item CopyTo( Item toItem ) {
		if( toItem is MoneyItem ) {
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
