/*
 * Bag popup that rebuilds its item grid on every open and pads it with empty cells so rows are
 * always full. Scrolling turns on only when items overflow the visible rows. Closing marks the
 * shown items as no longer new.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemBagPopup : UIPopupWindow {
	
	public UIGrid bagGrid;
	public UIScrollView bagScrollView;
	public UIPanel panel;
	public GameObject prefBagItem;
	public GameObject newIcon;

	private List<Item> bagItems = new List<Item>();

	public int maxRowView = 6;
	public int maxColumn = 4;

	protected override void OnOpen() {		
		base.OnOpen();
		InitBagGridList();
	}

	public void InitBagGridList() {
		ClearBagGridList();
		// bagItems keeps the list shown here so OnClose can clear their new flags.
		bagItems = ItemManager.instance.GetBagItemList();
		bool widgetsAreStatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		int itemCount = bagItems.Count;
		for (int i = 0; i < itemCount; i++) {
			UIBagItem item = NGUITools.AddChild(bagGrid.gameObject, prefBagItem).GetComponent<UIBagItem>();
			item.item = bagItems[i];
		}
		// With 6 rows of 4, 10 items get 14 empty cells to fill 24, and 30 items get 2 to finish
		// the last row of 32.
		if (itemCount < maxRowView * maxColumn) {
			for (int i = itemCount; i < maxRowView * maxColumn; i++) {
				UIBagItem item = NGUITools.AddChild(bagGrid.gameObject, prefBagItem).GetComponent<UIBagItem>();
				item.item = null;
			}
		} else if (itemCount % maxColumn > 0) {
			int empty = maxColumn - itemCount % maxColumn;
			for (int i = 0; i < empty; i++) {
				UIBagItem item = NGUITools.AddChild(bagGrid.gameObject, prefBagItem).GetComponent<UIBagItem>();
				item.item = null;
			}
		}

		bagGrid.Reposition();
		bagScrollView.ResetPosition();

		// Scrolling is enabled only past 24 items; exactly 24 fit without it.
		if (itemCount > maxRowView * maxColumn) {
			bagScrollView.enabled = true;
		} else {
			bagScrollView.enabled = false;
		}

		panel.widgetsAreStatic = widgetsAreStatic;
	}

	private void ClearBagGridList() {
		bagItems.Clear();
		NGUITools.DestroyChildren(bagGrid.transform);
		// Unity destroys objects at frame end, so detaching keeps the old cells out of this
		// frame's grid reposition.
		bagGrid.transform.DetachChildren();
	}

	public void SetNew(bool isNew) {
		newIcon.SetActive(isNew);
	}

	protected override void OnClose() {
		// Marks the shown items as no longer new before the menu's new icon updates.
		ItemManager.instance.SetNewItems(bagItems, false);
		UIMainMenu.instance.UpdateNewIcon(MainMenu.Default);
		base.OnClose();
	}

}
