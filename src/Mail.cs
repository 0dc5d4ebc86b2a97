/*
 * A mailbox entry that keeps only the reward's id and count and rebuilds the reward Item from them
 * through Item.Create.
 */
using System;
using UnityEngine;

public class Mail {

	public ulong mailNo;
	public string title;
	public string rewardNo;
	public int rewardCount;

	public DateTime getDate;
	public DateTime dueDate;
	public bool isLocal;					// No save in mailbox

	// Not serialized
	private Item _rewardItem;

	// Constructor
	public Mail() { }

	public Mail(string t, Item item, bool local=false) {
		this.mailNo = 0;
		this.title = t;
		this.rewardNo = item.itemNo;
		this.rewardCount = item.currCount;
		this.getDate = DateTime.Now;
		this.dueDate = DateTime.MinValue;
		this.isLocal = local;
	}

	// Property
	public Item rewardItem {
		get {
			if( _rewardItem == null ) {
				// Built on first read and cached; Renewal rebuilds it, which rolls a pack's
				// contents or a random soul stone again.
				_rewardItem = Item.Create(rewardNo, rewardCount);
			}
			return _rewardItem;
		}
	}

	public void Renewal() {
		_rewardItem = Item.Create(rewardNo, rewardCount);
	}
}
