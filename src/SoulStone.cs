/*
 * A soul stone tied either to one unit or to a coin rank. For a unit, the applied count becomes
 * that unit's experience. For a rank, the stone pre-rolls a random real stone of that rank and
 * applies that instead. Random stones are keyed as the rank plus "Soul" and concrete ones as
 * "Soul_" plus the unit number, the same ids Item.Create accepts.
 */
using UnityEngine;

public class SoulStone : Item {

	public Unit unit;
	public SoulStone realSoulStone;
	public bool isRandom;

	/// <summary>
	/// Prefix of concrete stone ids; Item.Create strips it to find the unit number.
	/// </summary>
	public static string prefixNo 	= "Soul_";
	
	public SoulStone( string soulNo, int count = 1) {
		itemType = ItemType.SoulStone;
		unit = DataManager.instance.GetUnit(soulNo);		
		// A key that names a unit gives a concrete stone. Anything else is read as a rank name, so
		// "Gold" yields itemNo "GoldSoul" and a randomly picked real stone given the same count.
		if( unit != null && string.IsNullOrEmpty(unit.no) == false ) {
			isRandom = false;
			realSoulStone = null;
			itemNo = prefixNo + unit.no;
			name = unit.name + LocalizationManager.instance.GetText("sSoul");
			objectId = unit.faceObjectId;

			currCount = count;
		}
		else {
			isRandom = true;
			CoinRank rank = Commons.GetCoinRank(soulNo);
			realSoulStone = DataManager.instance.GetRandomSoul(rank);
			if( realSoulStone != null ) {
				realSoulStone.currCount = count;
			}
			
			itemNo = soulNo + "Soul";
			name = LocalizationManager.instance.GetText(itemNo);
			objectId = Commons.GetRandomSoulObjectId(rank);
			currCount = count;
		}
	}
	
	// Property override
	public override string typeKey {
		get {
			if( isRandom == true ) {
				// Random stones report the rolled stone's key.
				return realSoulStone.typeKey;
			}
			else if( unit != null ) {
				return unit.rank.ToString();
			}
			return "Undefined";
		}
	}
	
	/// <summary>
	/// Assigning maxCount stores into the base value, but the getter always reports 99999.
	/// </summary>
	public override int maxCount {
		get { return 99999;	}
		set {
			base.maxCount = value;
		}
	}
	
	public override string description {
		get {
			if( isRandom == true ) {
				return LocalizationManager.instance.GetText(itemNo + "Desc");
			}

			return LocalizationManager.instance.GetText("SoulDesc");
		}
	}
	
	// Function override
	public override bool Add(int count) {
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
	
	// Show item
	public override UIItem Show( Vector3 pos, Transform parent=null, float scale=1.0f, float fontScale=1.0f ) {
		GameObject newObject = ObjectManager.instance.CreateItemObject(prefName, parent);
		
		if( newObject != null ) {
			newObject.transform.localPosition = pos;
			
			UIItem uiItem = newObject.GetComponent<UIItem>();
			if( uiItem != null ) {
				uiItem.item = this;
				// Random stones hide the main image and show the swap image instead, when the
				// prefab has one.
				if( this.isRandom && uiItem.swapImage != null ) {
					uiItem.image.gameObject.SetActive(false);
					uiItem.swapImage.gameObject.SetActive(true);
				}

				uiItem.itemName = this.name;
				uiItem.count = currCount;
				uiItem.SetSize(scale, fontScale);
				uiItem.objectId = this.objectId;
			}

			return uiItem;
		}
		else {
			parent.localPosition = pos;
			UIItem uiItem = parent.GetComponent<UIItem>();
			if( uiItem != null ) {
				if( this.isRandom && uiItem.swapImage != null ) {
					uiItem.image.gameObject.SetActive(false);
					uiItem.swapImage.gameObject.SetActive(true);
				}

				uiItem.itemName = this.name;
				uiItem.SetSize(scale, fontScale);
				uiItem.objectId = this.objectId;
			}
			else {
				parent.localScale *= scale;
			}
			
			return uiItem;
		}
	}
	
	// This item can applied many times
	public override bool ApplyItem() {
		if( base.ApplyItem() == true ) {
			if( this.mode == ItemMode.Event ) {
				SoulStone giftItem = this.Copy() as SoulStone;
				giftItem.currCount = this.currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), giftItem, true));

				return true;
			}
			else if( this.isRandom == true ) {
				// A random stone applies the pre-rolled stone, which is given the same count.
				this.realSoulStone.currCount = this.currCount;
				return this.realSoulStone.ApplyItem();
			}
			else {
				// A concrete stone converts its whole count into the unit's experience.
				unit.AddExp(this.currCount);
				return true;
			}
		}
		
		return false;
	}

	public override Item Copy() {
		if( this.isRandom == true ) {
			// The rank is recovered by cutting itemNo at its last "Soul", so "GoldSoul" gives
			// "Gold". The new stone rolls its own real stone, which can differ from this one's.
			Item newItem = new SoulStone(this.itemNo.Substring(0, this.itemNo.LastIndexOf("Soul")), this.currCount);
			
			return CopyTo(newItem);
		}
		else {
			Item newItem = new SoulStone(unit.no, currCount);
			
			return CopyTo(newItem);
		}
	}
	
	public override Item CopyTo( Item toItem ) {
		if( toItem is SoulStone ) {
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
			
			(toItem as SoulStone).unit = this.unit;
		}
		
		return toItem;
	}
}
