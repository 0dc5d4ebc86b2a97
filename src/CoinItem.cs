/*
 * Wraps a Coin as an inventory item. A coin with a coinNo is a fixed coin. A coin with only a rank
 * is a random coin, and the coin setter picks a concrete realCoin of that rank and element for it.
 * Naming, display, typeKey and ApplyItem all branch on this, so a grant goes to either coin or
 * realCoin.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinItem : Item {
	Coin _coin;
	public Coin realCoin;
	ElementType _elemType = ElementType.Undefined;

	public CoinItem(Coin c, int count) {
		this.coin = c;
		this.currCount = count;
	}

	/// <summary>
	/// coin is set before elemType, so the first realCoin is picked with an undefined element. The
	/// elemType setter then picks again if that coin lacks the element.
	/// </summary>
	public CoinItem(Coin c, ElementType eType, int count) {
		this.coin = c;
		this.elemType = eType;
		this.currCount = count;
	}

	public Coin coin {
		get {
			return _coin;
		}
		set {
			_coin = value;
			if(_coin != null) {
				// Random coins get itemNo as the rank plus "Coin", and fixed coins get their coin
				// number. realCoin stays unchanged when no coin comes back.
				if(string.IsNullOrEmpty(_coin.coinNo) && _coin.rank != CoinRank.Undefined) {
					List<Coin> coins = DataManager.instance.GetRandomCoins(_coin.rank, elemType, 1);
					if(coins.Count > 0)
						realCoin = coins[0];
					this.itemNo = _coin.rank.ToString() + "Coin";
				} else {
					this.itemNo = _coin.coinNo;
				}
			}
		}
	}

	public override string name {
		get {
			if(!string.IsNullOrEmpty(coin.coinNo))
				return coin.coinName;
			return LocalizationManager.instance.GetText(itemNo);
		}
	}
	public override string description {
		get {
			if(!string.IsNullOrEmpty(coin.coinNo))
				return LocalizationManager.instance.GetText("Coin" + coin.rank.ToString() + "Desc");
			return LocalizationManager.instance.GetText(itemNo + "Desc");
		}
	}

	public override ItemType itemType {
		get { return ItemType.Coin; }
	}

	public override string typeKey {
		get {
			// Prefers the rank of the resolved realCoin when one exists.
			if(realCoin != null)
				return realCoin.rank.ToString();
			return coin.rank.ToString();
		}
	}
	public ElementType elemType {
		get { return _elemType; }
		set {
			if(realCoin != null) {
				_elemType = value;
				if(realCoin.sides[0].type != value && realCoin.sides[1].type != value) {
					// Assigning coin to itself reruns the coin setter, which picks a realCoin that
					// matches the new element.
					coin = coin;
				}
			} else {
				_elemType = value;
			}
		}
	}

	public override int maxCount {
		get{ return 999; }
	}

	public override UIItem Show(Vector3 pos, Transform parent = null, float scale = 1, float fontScale = 1) {
		GameObject go = null;
		UIItem script = null;
		if(!string.IsNullOrEmpty(coin.coinNo)) {
			//고정 코인
			go = ObjectManager.instance.CreateItemObject(coin.rank.ToString() + "CoinItem", parent);
			if(go != null) {
				go.transform.localPosition = pos;
				script = go.GetComponent<UIItem>();
				script.item = this;
				script.itemName = name;
				script.count = currCount;
				script.SetSize(scale, fontScale);

				GameObject coinGo = ObjectManager.instance.CreateUnitCoinObject(coin, go.transform);
				if(coinGo != null) {
					// The spinning coin is pushed 100 units back on z and shrunk to 80 percent of
					// its scale rate.
					coinGo.transform.localPosition += Vector3.back * 100f;
					UICoinBase coinScript = coinGo.GetComponent<UICoinBase>();
					coinGo.transform.localScale *= coinScript.scaleRate * .8f;
					coinScript.RollInfinitely(Vector2.right, false);
					coinScript.headSide.unitEnable = true;
					coinScript.tailSide.unitEnable = true;
				}
			}
		} else {
			//랜덤 코인
			go = ObjectManager.instance.CreateItemObject(coin.rank.ToString() + "RandCoin", parent);
			if(go != null) {
				go.transform.localPosition = pos;
				script = go.GetComponent<UIItem>();
				script.item = this;
				script.itemName = name;
				script.count = currCount;
				script.SetSize(scale, fontScale);
				// Random coins show their element's sprite instead of a unit.
				script.objectId = Commons.GetElementTypeSpriteName(elemType);
			}
		}
		return script;
	}

	public override bool ApplyItem() {
		if(base.ApplyItem()) {
			if(mode == ItemMode.Event) {
				CoinItem item = Copy() as CoinItem;
				item.currCount = currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), item, true));
				return true;
			} else {
				if(!string.IsNullOrEmpty(coin.coinNo)) {
					coin.Add(currCount);
					return true;
				} else {
					// A random coin with no realCoin found grants nothing and returns false.
					if(realCoin != null) {
						realCoin.Add(currCount);
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public override Item Copy() {
		// The undefined case is kept apart so the copy's element is set only when one was chosen.
		if(elemType == ElementType.Undefined) {
			Item item = new CoinItem(coin, this.currCount);
			return CopyTo(item);
		} else {
			Item item = new CoinItem(coin, elemType, this.currCount);
			return CopyTo(item);
		}
	}
	
	/// <summary>
	/// Reassigning coin reruns the setter, so a random-coin copy gets a freshly picked realCoin,
	/// not the source's.
	/// </summary>
	public override Item CopyTo(Item toItem) {
		if(toItem is CoinItem) {
			toItem.itemNo = this.itemNo;
			toItem.name = this.name;
			toItem.description = this.description;
			toItem.itemType = this.itemType;
			toItem.cost = this.cost;
			toItem.maxCount = this.maxCount;
			toItem.objectId = this.objectId;
			toItem.currCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.totalCount = 0; //기존 값이 복사되지 않도록 0으로 초기화
			toItem.isApplied = false; //기존 값이 복사되지 않도록 false로 초기화
			toItem.isUsable = true;

			(toItem as CoinItem).coin = this.coin;
			(toItem as CoinItem).elemType = this.elemType;
		}
		return toItem;
	}
}
