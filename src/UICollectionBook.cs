/*
 * Rebuilds its coin grid with every coin each time the collection popup opens.
 */
using UnityEngine;

public class UICollectionBook : UIPopupWindow {
	
	public UICoinGridView		coinGrid;

	protected override void OnOpen() {
		base.OnOpen();
		coinGrid.InitGridList();
	}	

}
