/*
 * Builds and recycles the grid of coin cells for one unit or for every coin, and runs batch
 * actions over them: flipping, toggling use mode and confirming extraction. Cells are pooled in
 * gridItems. Clearing hides the cells and destroys their coin objects, and a rebuild reuses hidden
 * cells in order before adding new ones from the prefab. ConfirmUpgrade gathers each cell's
 * selectedCount for CoinManager, then refreshes counts and opens the result popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICoinGridView : MonoBehaviour {

	public Unit		unit;
	public UIScrollView	scrollView;
	public UIGrid		grid;
	public UIPanel		panel;

	public GameObject	prefCoinItem;

	/// <summary>
	/// These parent lookups replace any inspector values, and GetCoinItemList needs the panel they
	/// find.
	/// </summary>
	void Awake() {
		panel = NGUITools.FindInParents<UIPanel>(gameObject);
		scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnEnable() {
		if (unit != null)
			InitGridList(unit.no);
	}

	public List<UICoinGridItem> gridItems = new List<UICoinGridItem>();
	/// <summary>
	/// An empty unit number lists all coins; returns how many cells are shown.
	/// </summary>
	public int InitGridList(string unitNo = "") {
		ClearGridItems();
		return GetCoinItemList(unitNo);
	}

	private int GetCoinItemList(string unitNo) {
		// Static widgets are switched off while cells change, and the saved flag is restored at
		// the end.
		bool widgetsAreStatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		List<Coin> list;
		if (string.IsNullOrEmpty(unitNo))
			list = DataManager.instance.GetCoinAll();
		else {
			unit = DataManager.instance.GetUnit(unitNo);
			list = DataManager.instance.GetCoinsByUnit(unit);
		}
		int shownCount = 0;
		for (int i = 0; i < list.Count; i++) {
			// Only unit coins get cells. shownCount indexes the pool, so with 5 pooled cells and 7
			// unit coins, cells 0-4 are reused and 2 are added.
			if (list[i].kind == CoinKind.Unit) {
				UICoinGridItem item = null;
				UICoinBase coin = CoinManager.instance.CreateCoin(list[i], null, false, Team.Ally);
				if (gridItems.Count > shownCount) {
					item = gridItems[shownCount];
					item.gameObject.SetActive(true);
				} else {
					item = NGUITools.AddChild(gameObject, prefCoinItem).GetComponent<UICoinGridItem>();
					gridItems.Add(item);
				}
				item.coin = coin;
				// When filtering by unit, coins whose first side is that unit show tail up, and
				// all others head up.
				if (!string.IsNullOrEmpty(unitNo) && (coin.coinInfo.sides[0] as Unit).no == unitNo)
					coin.state = UICoinState.Tail;
				else
					coin.state = UICoinState.Head;
				shownCount++;
			}
		}

		if (scrollView != null) {
			scrollView.ResetPosition();
		}
		if (grid != null) {
			grid.Reposition();
		}
		panel.widgetsAreStatic = widgetsAreStatic;
		return shownCount;
	}

	public void ClearGridItems() {
		for (int i = 0; i < gridItems.Count; i++) {
			if (gridItems[i].coin != null) {
				Destroy(gridItems[i].coin.gameObject);
				gridItems[i].coin = null;
			}
			gridItems[i].gameObject.SetActive(false);
		}
	}

	public void TurnBackAllCoins() {
		for (int i = 0; i < gridItems.Count; i++) {
			if (gridItems[i].coin != null) {
				gridItems[i].TurnBackCoin();
			}
		}
	}

	public void SetUpgradeMode(bool mode) {
		for (int i = 0; i < gridItems.Count; i++) {
			if (gridItems[i].coin != null) {
				gridItems[i].SetUseMode(mode);
			}
		}
	}

	public void ConfirmUpgrade() {
		// Holds one entry per cell with a positive selection, keyed by its coin.
		Dictionary<Coin, int> list = new Dictionary<Coin, int>();
		for (int i = 0; i < gridItems.Count; i++) {
			if (gridItems[i].coin != null && gridItems[i].selectedCount > 0) {
				list.Add(gridItems[i].coin.coinInfo, gridItems[i].selectedCount);
			}
		}

		// Nothing is extracted or refreshed when no cell has a selection.
		if (list.Count > 0) {
			List<Item> extractedItems = CoinManager.instance.ExtractCoins(list);
			for (int i = 0; i < gridItems.Count; i++) {
				if (gridItems[i].coin != null) {
					gridItems[i].RefreshCount();
				}
			}
			MainUIManager.realInstance.unitList.RefreshAllUnits();
			UIMainMenu.instance.UpdateNewIcon(MainMenu.Unit);
			MainUIManager.realInstance.OpenExtractPopup(extractedItems);
		}
	}

} // end of UICoinGridView class 
