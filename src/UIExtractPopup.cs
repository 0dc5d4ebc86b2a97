/*
 * Result popup for coin extraction that sorts the returned items into soul stones, elements and
 * coin parts, each shown in its own titled grid section.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIExtractPopup : UIResultView {

	public GameObject soulTitle;
	public GameObject elementTitle;
	public UIItemGridView elementView;
	public GameObject pieceTitle;
	public UIItemGridView pieceView;
	public UIScrollView scrollView;
	public UIPanel panel;
	public UITable viewTable;

	public override void Init(List<Item> resultItems) {
		var soulList = new List<Item>();
		var elementList = new List<Item>();
		var partList = new List<Item>();
		for (int i = 0; i < resultItems.Count; i++) {
			// Items of any other type are dropped.
			switch (resultItems[i].itemType) {
				case ItemType.SoulStone:
					soulList.Add(resultItems[i]);
					break;
				case ItemType.Element:
					elementList.Add(resultItems[i]);
					break;
				case ItemType.CoinPart:
					partList.Add(resultItems[i]);
					break;
			}
		}
		// Empty sections hide their title and clear their grid so items from an earlier result do
		// not linger; soul stones use the inherited itemView.
		if (soulList.Count > 0) {
			soulTitle.SetActive(true);
			itemView.Init(soulList);
		} else {
			soulTitle.SetActive(false);
			itemView.ClearGridItems();
		}
		if (elementList.Count > 0) {
			elementTitle.SetActive(true);
			elementView.Init(elementList);
		} else {
			elementTitle.SetActive(false);
			elementView.ClearGridItems();
		}
		if (partList.Count > 0) {
			pieceTitle.SetActive(true);
			pieceView.Init(partList);
		} else {
			pieceTitle.SetActive(false);
			pieceView.ClearGridItems();
		}
		// With static widgets off, the table repositions before the scroll view resets, so the
		// reset measures the new layout.
		bool widgetsAreStatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		viewTable.Reposition();
		scrollView.ResetPosition();
		panel.widgetsAreStatic = widgetsAreStatic;
	}

} // end of UIExtractPopup class 
