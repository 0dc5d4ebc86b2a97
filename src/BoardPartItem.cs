/*
 * An inventory item for one part of a board. Its typeKey joins the board number and the part
 * number, and ApplyItem either mails an event copy or adds the item to the inventory.
 */
using UnityEngine;

public class BoardPartItem : Item {
	public Board board;
	public string partNo = string.Empty;

	public BoardPartItem(Board b, string pNo) : base(){
		itemType = ItemType.BoardPart;
		board = b;
		partNo = pNo;
	}

	public override string typeKey {
		get {
			return board.boardNo + "," + partNo;
		}
	}

	public override bool ApplyItem() {
		if(base.ApplyItem()) {
			// Event rewards are mailed as a copy with this count set again, because CopyTo sets
			// the copy's currCount to 0.
			if(mode == ItemMode.Event) {
				BoardPartItem item = Copy() as BoardPartItem;
				item.currCount = currCount;
				ItemManager.instance.AddMail(new Mail(LocalizationManager.instance.GetText("DailyEventItem"), item, true));
				return true;
			} else {
				if(ItemManager.instance.AddItem(this)) {
					return true;
				}
			}
		}
		return false;
	}

	public override Item Copy() {
		Item item = new BoardPartItem(board, partNo);
		return CopyTo(item);
	}
	public override Item CopyTo(Item toItem) {
		// Other item types are returned unchanged. A board part copy shares the same board
		// reference rather than a duplicate.
		if(toItem is BoardPartItem) {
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

			(toItem as BoardPartItem).board = this.board;
		}
		return toItem;
	}
}
