/*
 * Defines a timed reward chest and the slot that holds it. GetChestItems rolls the contents: coins
 * from each CoinRate in turn, the remainder as Bronze coins, then gems. ApplyItem turns a bought,
 * event or mailed stack into single-chest copies made by CreateNewChest, or stores the chest in a
 * slot. ChestSlot wraps the slot item and keys its countdown in TimeManager by slotNo plus
 * "Timer".
 */
using UnityEngine;
using System.Collections.Generic;

public class Chest : Item {
	public const string freeChestSlotNo = "Slot000";

	public ElementType type;
	public System.DateTime getTime;
	public float openTime;

	public int userExp;
	public int coinVariety;
	public int coinCount;
	public int[] gemCountRange = new int[2];
	public List<CoinRate> coinRates = new List<CoinRate>();

	public Chest() : base() {

	}

	public override ItemType itemType {
		get { return ItemType.Chest; }
	}

	public override int maxCount {
		get { return 10; }
	}

	/// <summary>
	/// Each coin item produced lowers the remaining variety by one and the remaining count by its
	/// size. For example, with variety 3 and count 10, one item of 4 from the first rate leaves 2
	/// Bronze kinds sharing 6.
	/// </summary>
	public List<Item> GetChestItems(bool hasBonus = false) {
		List<Item> items = new List<Item>();
		int coinVar = coinVariety;
		int coinCnt = coinCount;

		for(int i = 0; i < coinRates.Count; i++) {
			if(coinRates[i] != null) {
				ElementType elemType = this.type;
				List<Item> coins = coinRates[i].GenerateCoinItems(type, coinVar, coinCnt);
				for(int j = 0; j < coins.Count; j++) {
					coinCnt -= coins[j].currCount;
					items.Add(coins[j]);
					coinVar--;
				}
			}
		}
		items.AddRange(CoinRate.GenerateLeftCoinItems(CoinRank.Bronze, type, coinVar, coinCnt));
		// Integer Random.Range excludes its upper bound, so the + 1 makes the gem range inclusive.
		// An upper bound of 0 means the chest holds no gems.
		if(gemCountRange[1] > 0) {
			items.Add(Item.Create("BlueGem", Random.Range(gemCountRange[0], gemCountRange[1] + 1)));
			if(hasBonus) {
				Item bonusGem = Item.Create("BlueGem", Random.Range(gemCountRange[0], gemCountRange[1] + 1));
				bonusGem.isBonus = true;
				items.Add(bonusGem);
			}
		}
		return items;
	}

	public override UIItem Show(Vector3 pos, Transform parent = null, float scale = 1, float fontScale = 1) {
		GameObject go = ObjectManager.instance.CreateItemObject(objectId, parent);
		UIChest script = null;
		if(go != null) {
			go.transform.localPosition = pos;
			script = go.GetComponent<UIChest>();
			script.chest = this;
			script.SetSize(scale, fontScale);
		}
		return script;
	}
	
	public override bool ApplyItem() {
		if(base.ApplyItem()) {
			// Shop and event stacks become one single chest per unit. Each chest is mailed when
			// chestGoToMail is set and otherwise opened in a popup right away.
			if(mode == ItemMode.Shop || mode == ItemMode.Event) {
				for(int i = 0; i < currCount; i++) {
					Chest chest = CreateNewChest();
					if(ItemManager.instance.chestGoToMail) {
						if(mode == ItemMode.Shop) {
							ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("PurchasedInShop"), chest, true));
						} else if(mode == ItemMode.Event) {
							ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), chest, true));
						}
					} else {
						MainUIManager.realInstance.OpenChestOpenPopup(chest, UIMainMenu.instance.selectedMenu);
					}
				}
				return true;
			} else if(mode == ItemMode.Mail){
				for(int i = 0; i < currCount; i++) {
					Chest chest = CreateNewChest();
					MainUIManager.realInstance.OpenChestOpenPopup(chest, UIMainMenu.instance.selectedMenu);
				}
				return true;
			} else {
				if(ItemManager.instance.AddChest(this)) {
					return true;
				} else {
					// Clears the applied flag when no slot accepted the chest.
					this.isApplied = false;
					return false;
				}
			}
		}
		return false;
	}
	public Chest CreateNewChest() {
		Chest chest = new Chest();
		// CopyTo sets the count to 0, so Add(1) makes each new chest a stack of one.
		chest = CopyTo(chest) as Chest;
		chest.Add(1);
		return chest;
	}
	
	public override Item Copy() {
		Item item = new Chest();
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		if(toItem is Chest) {
			Chest chestItem = toItem as Chest;

			chestItem.itemNo = this.itemNo;
			chestItem.name = this.name;
			chestItem.description = this.description;
			chestItem.objectId = this.objectId;
			chestItem.itemType = this.itemType;
			chestItem.cost = this.cost;
			chestItem.currCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			chestItem.totalCount = 0; //기존 값이 복사되지 않도록 0으로 초기화

			chestItem.type = this.type;
			// The copy's getTime starts now rather than at the source's time, and coinRates refers
			// to the same list object as the source's.
			chestItem.getTime = System.DateTime.Now;
			chestItem.openTime = this.openTime;
			chestItem.userExp = this.userExp;
			chestItem.gemCountRange[0] = this.gemCountRange[0];
			chestItem.gemCountRange[1] = this.gemCountRange[1];
			chestItem.coinRates = this.coinRates;
			chestItem.coinVariety = this.coinVariety;
			chestItem.coinCount = this.coinCount;
			/*원하지 않는 복사 방지*/
			chestItem.slot = null;
			chestItem.isApplied = false; //ApplyData를 가로막기 위해 false로 초기화
			chestItem.isUsable = true;
		}
		return toItem;
	}
}

public class ChestSlot : ItemSlot {
	public ChestSlot() : base() {
		
	}

	public Chest chest {
		get {
			return item as Chest;
		}
		// Setting the chest to null also removes that slot's timer.
		set {
			if(value == null) {
				TimeManager.instance.RemoveTimer(this.GetChestTimerId());
			}
			item = value;
		}
	}

	public bool isOpenable {
		get{
			// The slot is openable when the remaining time is zero or below.
			if(TimeManager.instance.GetRemainTime(this.GetChestTimerId()) <= 0) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Must build the same id as the instance overload so that timers can be found by slot number
	/// alone.
	/// </summary>
	public static string GetChestTimerId(string sNo) {
		return sNo + "Timer";
	}

	public string GetChestTimerId() {
		return this.slotNo + "Timer";
	}
	public void SetUsable(bool usable, bool update = true) {
		if(isUsable != usable) {
			isUsable = usable;
			if(update)
				DataManager.instance.UpdateChestSlot(this);
		}
	}
	public void ForceOpenable(bool update = true) {
		if(chest != null) {
			// Moves getTime back by openTime seconds, so getTime plus openTime lands on the old
			// getTime.
			chest.getTime -= System.TimeSpan.FromSeconds(chest.openTime);
			if(update)
				DataManager.instance.UpdateChestSlot(this);
		}
	}
}
