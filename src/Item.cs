/*
 * Abstract base for inventory items: it holds identity, counts, cost and mode, clamps and tallies
 * counts, and builds concrete items from string ids or type-plus-key pairs. Create(string) maps
 * fixed ids straight to their classes and otherwise looks up a data definition and delegates to
 * Create(ItemType, string, bool). That overload builds the subclass and, unless preloading, copies
 * a template's fields onto it with CopyTo and zeroes its counts. ApplyItem is a one-shot latch on
 * isApplied that subclasses call before granting the item, and Show spawns a UI object named after
 * the type.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Item {
	#region Data Fields
	/// <summary>
	/// Prefab name used by Show; it is rewritten from the item type whenever the itemType setter
	/// runs.
	/// </summary>
	public string prefName = string.Empty;
	public ItemSlot slot;                               // Item slot information.
	public bool isBonus;                                // Bonus item, ItemMode is Default.

	private ItemMode _mode = ItemMode.Default;          // Item Mode : Default, Event, Shop.

	// Basic information
	protected Item() {					}
	
	/// <summary>
	/// Maps a type name from data to ItemType; null or any other string, including case variants,
	/// yields ItemType.Undefined.
	/// </summary>
	public static ItemType GetItemType(string typeStr) {
		switch( typeStr ) {
		case "BoardPart":		return ItemType.BoardPart;
		case "CoinPart":		return ItemType.CoinPart;
		case "Element":			return ItemType.Element;
		case "Ore":				return ItemType.Ore;
		case "DungeonKey":		return ItemType.DungeonKey;
		case "Coin":			return ItemType.Coin;
		case "Gem":				return ItemType.Gem;
		case "Package":			return ItemType.Package;
		case "Chest":			return ItemType.Chest;
		case "ChestSlot":		return ItemType.ChestSlot;
		case "SoulStone":		return ItemType.SoulStone;
		case "Others":			return ItemType.Others;
        case "EvolutionStone" : return ItemType.EvolutionStone;
		}
		
		return ItemType.Undefined;
	}

	public virtual string itemNo {
		get; set;
	}

	public virtual string name {
		get; set;
	}

	public virtual string description {
		get; set;
	}

	private ItemType _itemType;
	public virtual ItemType itemType {
		get {	return _itemType;	}
		set {
			_itemType = value;
			prefName = _itemType.ToString();
		}
	}
	
	public virtual string typeKey {
		get {
			return string.Empty;
		}
	}
    
    private int _cost;
	public virtual int cost {
		get {	return _cost;	}
        set {  _cost = value;   }
	}
	
	/// <summary>
	/// The base auto-property starts at 0, so for subclasses that do not override it, a positive
	/// currCount set before maxCount is assigned is clamped to 0.
	/// </summary>
	public virtual int maxCount {
		get; set;
	}

    private int _currCount = 0;
    /// <summary>
    /// Clamps to maxCount and adds only increases to totalCount, so totalCount tallies everything
    /// gained while decreases leave it alone. Example: with maxCount 10 and current 7, setting 15
    /// adds 3 to totalCount and stores 10; setting 4 afterwards leaves totalCount unchanged.
    /// </summary>
    public virtual int currCount {
        get { return _currCount; }
        set {   
            int total = 0;
            if (value > maxCount)
            {
                total = maxCount - _currCount;
                if (total > 0)
                    totalCount += total;
                _currCount = maxCount;
		        return;
            }

            total = value - _currCount;
            if (total > 0)
                totalCount += total;
            _currCount = value;
        }
    }

	public int totalCount;

	public bool isApplied;								// Whether the item is applied?
	public virtual string objectId {
		get; set;
	}

	public virtual ItemMode mode {
		get {	return this._mode;			}
		set {	this._mode = value;			}
	}

	public virtual bool isUsable {
		get; set;
	}

	/// <summary>
	/// Builds a new item from an id and count, returning null for a null or empty id or an id that
	/// matches nothing. The fixed ids are checked first, so "ChestSlot" never reaches the "Chest"
	/// prefix rule below.
	/// </summary>
	public static Item Create(string itemId, int count=1) {
		if( string.IsNullOrEmpty(itemId) )
			return null;
		
		Item newItem = null;
        switch (itemId)
        {
            case "UserExp":
                newItem = new ExpItem(count);
                break;
            case "BattleCoin":
                newItem = new BattleCoin(count);
                break;
            case "ChestSlot":
                newItem = new ChestSlotItem(count);
                break;
            case "BlueGem":
                newItem = new MoneyItem(Money.Get(itemId), count);
                break;
            case "PinkGem":
                newItem = new MoneyItem(Money.Get(itemId), count);
                break;
            case "LegendCoin":
            case "LegendRandCoin":
                newItem = new CoinItem(new Coin(CoinRank.Legend), count);
                break;
            case "GoldCoin":
            case "GoldRandCoin":
                newItem = new CoinItem(new Coin(CoinRank.Gold), count);
                break;
            case "SilverCoin":
            case "SilverRandCoin":
                newItem = new CoinItem(new Coin(CoinRank.Silver), count);
                break;
            case "BronzeCoin":
            case "BronzeRandCoin":
                newItem = new CoinItem(new Coin(CoinRank.Bronze), count);
                break;
            case "LegendSoul":
                newItem = new SoulStone("Legend", count);
                break;
            case "GoldSoul":
                newItem = new SoulStone("Gold", count);
                break;
            case "SilverSoul":
                newItem = new SoulStone("Silver", count);
                break;
            case "BronzeSoul":
                newItem = new SoulStone("Bronze", count);
                break;
            // Other ids are resolved through their data definition, whose itemType and typeKey
            // choose the subclass and its template.
            default:            // etc items
                Item srcItem = DataManager.instance.GetItem(itemId);
                if (srcItem != null)
                {
                    newItem = Item.Create(srcItem.itemType, srcItem.typeKey, false);
                    newItem.currCount = count;
                }
                break;
        }
		
		// Not defined items.
		if( newItem == null ) {
			// A "Soul_" id carries a unit number after the prefix, which becomes the SoulStone
			// key. The type-based Create builds the stone with count 0, so the count is set
			// afterwards.
			if( itemId.StartsWith(SoulStone.prefixNo) ) {
				newItem = Item.Create(ItemType.SoulStone, itemId.Replace(SoulStone.prefixNo, string.Empty), false);
				newItem.currCount = count;
			}
			else if( itemId.StartsWith("Chest") ) {
				newItem = DataManager.instance.GetChest(itemId);
				newItem.currCount = count;
			}
			else if( itemId.StartsWith("Coin") ) {
				newItem = new CoinItem(DataManager.instance.GetCoin(itemId), count);
			}
		}
		
		return newItem;
	}
	
	/// <summary>
	/// Builds the subclass for a type and key; types without a case here give null. Unless
	/// isPreload is true, the item takes its definition from a template via CopyTo and starts with
	/// zero counts.
	/// </summary>
	public static Item Create(ItemType itemType, string typeKey, bool isPreload=false) {
		Item newItem = null;
		switch(itemType) {
		case ItemType.BoardPart:
			// BoardPart keys hold a board name and a position split at the first comma, so "A,B,C"
			// gives board "A" and position "B,C".
			string strSkill = typeKey.Substring(0, typeKey.IndexOf(','));
			string strPosition = typeKey.Substring(typeKey.IndexOf(',')+1);
			
			newItem = new BoardPartItem(CoinManager.instance.GetBoard(strSkill), strPosition);
			break;
		case ItemType.CoinPart:
			newItem = new CoinPartItem(Commons.GetCoinRank(typeKey));
			break;
		case ItemType.Element:
			newItem = new ElementItem(Commons.GetElementType(typeKey));
			break;
		case ItemType.Ore:
			newItem = new OreItem(Commons.GetCoinRank(typeKey));
			break;
		case ItemType.DungeonKey:
			newItem = new KeyItem(Commons.GetElementType(typeKey));
			break;
		case ItemType.SoulStone:
			newItem = new SoulStone(typeKey, 0);
			// Returning here skips the template copy below; the SoulStone constructor already
			// loads its unit data.
			return newItem;		// no preload
		case ItemType.Package:
			newItem = new ItemPack(typeKey);
			break;
        case ItemType.EvolutionStone :
            newItem = new EvolutionStone();
            break;
		}

		if( isPreload == false && newItem != null ) {
            if (itemType == ItemType.Package)
            {
                // A pack takes its item lists and texts from the pack definition for this key.
                newItem = DataManager.instance.GetItemPack(typeKey).CopyTo(newItem);
                newItem.currCount = 0;
                newItem.totalCount = 0;
            }
            else
            {
                Item shopItem = ItemManager.instance.GetItem(itemType, typeKey);
                if (shopItem != null)
                {
                    newItem = shopItem.CopyTo(newItem);
                    newItem.currCount = 0;
                    newItem.totalCount = 0;
                }
            }
		}
		
		return newItem;
	}
	
	/// <summary>
	/// Removes count only when enough remain; otherwise nothing changes and false is returned.
	/// </summary>
	public virtual bool Use(int count) {
		if( this.currCount-count >= 0 ) {
			this.currCount -= count;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// All or nothing: with maxCount 10 and 8 held, Add(3) fails and leaves 8, unlike the overrides
	/// that fill up to the cap.
	/// </summary>
	public virtual bool Add(int count) {
		if( this.currCount+count <= this.maxCount ) {
			this.currCount += count;
			return true;
		}
		
		return false;
	}

	// Show item
	public virtual UIItem Show( Vector3 pos, Transform parent=null, float scale=1.0f, float fontScale=1.0f ) {
		// Spawns the prefab named by prefName and binds this item to its UIItem. When no object is
		// created, the parent itself is reused, so parent must then be non-null. That path sets
		// neither item nor count, and without a UIItem it only scales the parent.
		GameObject newObject = ObjectManager.instance.CreateItemObject(prefName, parent);

		if( newObject != null ) {
			newObject.transform.localPosition = pos;

			UIItem uiItem = newObject.GetComponent<UIItem>();
            if (uiItem != null)
            {
                uiItem.item = this;
                uiItem.itemName = this.name;
                uiItem.count = this.currCount;
                uiItem.SetSize(scale, fontScale);

                uiItem.objectId = this.objectId;
            }

			return uiItem;
		}
		else {
			parent.localPosition = pos;
			UIItem uiItem = parent.GetComponent<UIItem>();

            if (uiItem != null)
            {
                uiItem.itemName = this.name;
                uiItem.SetSize(scale, fontScale);

                uiItem.objectId = this.objectId;
			}
            else
            {
                parent.localScale *= scale;
            }

            return uiItem;
		}
	}

	// This item can applied many times
	public virtual bool ApplyItem() {
		// One-shot latch: the first call sets isApplied and returns true, and later calls return
		// false until a caller clears isApplied. ItemPack and ShopItem clear it to apply an item
		// repeatedly.
		if( this.isApplied == false ) {
			this.isApplied = true;

			return true;
		}
		
		return false;
	}

	public abstract Item Copy();
	public abstract Item CopyTo( Item toItem );
	#endregion
}
