/*
 * Displays one cell of a coin grid. The cell takes a coin display object, parents it under itself,
 * and mirrors the coin's owned count through an active layer, a count label and a used marker. In
 * use mode, taps raise and lower selectedCount within haveCount, and RefreshCount redraws the
 * label; leaving use mode resets the count to zero. SelectCoin routes a tap by main UI state: slot
 * replacement on a board, a PvP info popup, selection for extraction, or a plain info popup. The
 * grid view reads selectedCount from every cell to total what is picked.
 */
using UnityEngine;

public class UICoinGridItem : MonoBehaviour {

	public UILabel	coinCountLabel;
	public GameObject	activeLayer;
	public GameObject	selectedLayer;
	public GameObject	usedLayer;
	public float scaleRate = 1f;

	protected UICoinBase	_coin;
	/// <summary>
	/// Setting a coin scales it (legend coins to 85% first, then every coin by scaleRate),
	/// reparents it keeping its local values, and pushes it 100 units back in local z. A null value
	/// only clears the field and leaves the layers as they were.
	/// </summary>
	virtual public UICoinBase coin {
		get { return _coin; }
		set {
			_coin = value;
			if (_coin == null) return;
			if (_coin.coinInfo.rank == CoinRank.Legend)
				_coin.transform.localScale *= 0.85f; 
			_coin.transform.localScale *= scaleRate;
			if (_coin.coinInfo.haveCount == 0)
				Activate(false);
			else
				Activate(true);
			// Cells with a count label start outside use mode, which also zeroes selectedCount
			// through RefreshCount.
			if (coinCountLabel != null) {
				SetUseMode(false);
			}
			if (usedLayer != null) {
				// The marker checks the board chosen in the main UI if any, else the current
				// board: white when the coin sits on that board, gray when it sits on some other
				// board (null asks about any board), hidden otherwise.
				Board board = Board.currBoard;
				if (MainUIManager.realInstance.selectedBoard != null)
					board = MainUIManager.realInstance.selectedBoard;
				if (CoinManager.instance.IsLocated(_coin.coinInfo, board)) {
					usedLayer.SetActive(true);
					usedLayer.GetComponent<UISprite>().color = Color.white;
				} 
				else if (CoinManager.instance.IsLocated(_coin.coinInfo, null)) {
					usedLayer.SetActive(true);
					usedLayer.GetComponent<UISprite>().color = Color.gray;
				}
				else {
					usedLayer.SetActive(false);
				}
			}
			_coin.transform.SetParent(transform, false);
			_coin.transform.localPosition += Vector3.back * 100f;
		}
	}

	private int _selectedCount;
	public int selectedCount {
		get { return _selectedCount; }
		// The selected layer shows whenever at least one copy is picked.
		set {
			_selectedCount = value;
			if (_selectedCount > 0)
				selectedLayer.SetActive(true);
			else
				selectedLayer.SetActive(false);
		}
	}
		
	bool useMode = false;
	public GameObject subBtn;

	private bool isActivated;
	/// <summary>
	/// activeLayer is shown when the cell is inactive, so it acts as the overlay for unowned coins.
	/// </summary>
	public void Activate(bool active) {
		isActivated = active;
		if (activeLayer != null)
			activeLayer.SetActive(!active);
	}

	public void TurnBackCoin() {
		if (coin != null) { 
			coin.Flip(Vector2.right);
		}
	}

	/// <summary>
	/// subBtn must be assigned. Cells without a count label have no text to refresh, so only their
	/// selection is cleared when use mode ends.
	/// </summary>
	virtual public void SetUseMode(bool mode) {
		useMode = mode;
		subBtn.SetActive(mode);
		if (coinCountLabel != null) {
			RefreshCount();
		} else {
			if (!mode)
				selectedCount = 0;
		}
	}

	public void RefreshCount() {
		if (_coin.coinInfo.haveCount == 0)
			Activate(false);
		else
			Activate(true);
		// NGUI color markup wraps the picked count, e.g. 2 picked of 5 owned reads 2/5 with the 2
		// colored.
		if (useMode) {
			coinCountLabel.text = 
				"[00FF00]" + selectedCount + "[-]/" + coin.coinInfo.haveCount;
		} else {
			selectedCount = 0;
			if (_coin.coinInfo.haveCount > 0)
				coinCountLabel.text = _coin.coinInfo.haveCount.ToString();
			else
				coinCountLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Replace mode ignores unowned coins and rejects a coin already on the selected board before
	/// checking slot rules.
	/// </summary>
	public void SelectCoin() {
		if (MainUIManager.realInstance == null) return;
		if (MainUIManager.realInstance.uiMode == MainUIMode.Replace) {
			if (coin.coinInfo.haveCount == 0)
				return;
			if (CoinManager.instance.IsLocated(coin.coinInfo, MainUIManager.realInstance.selectedBoard)) {
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("AlreadyLocated"));
			} else if (coin.coinInfo.rank == CoinRank.Legend &&
				 	MainUIManager.realInstance.selectedSlotIndex < Board.maxUnitCoinCount) {
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("LegendCoinMsg"));
			} else if (coin.coinInfo.rank != CoinRank.Legend &&
				 	MainUIManager.realInstance.selectedSlotIndex == Board.maxUnitCoinCount) {
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotLegendCoinMsg"));
			} else {
				CoinManager.instance.ReplaceCoin(MainUIManager.realInstance.selectedBoard,
					                             MainUIManager.realInstance.selectedSlotIndex, coin.coinInfo);
				MainUIManager.realInstance.ShowMainMenu(MainMenu.Board, MainUIMode.Normal);
			}
		} else if (MainUIManager.realInstance.pvpPanel.isOpened) {
			MainUIManager.realInstance.OpenPvPCoinInfoPopup(coin.coinInfo);
		} else if (useMode) {
			// Picks stop at haveCount; the extra checks run only when this tap would pick the last
			// owned copy.
			if (isActivated && selectedCount < coin.coinInfo.haveCount) {
				if (coin.coinInfo.haveCount == selectedCount + 1) {
					// Picking the last copy of a coin that sits on any board is refused outright.
					if (CoinManager.instance.IsLocated(coin.coinInfo, null)) {
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("CoinAlertMessage2"));
						return;
					}
					// Sums unpicked copies across the unit list's coin grid; a total of 1 means
					// this tap takes the last one, so the alert shows but the pick still goes
					// ahead.
					var coins = MainUIManager.realInstance.unitList.coinView.gridItems;
					int totalCoinCount = 0;
					for (int i = 0; i < coins.Count; i++) {
						if (coins[i].coin != null)
							totalCoinCount += coins[i].coin.coinInfo.haveCount - coins[i].selectedCount;
					}
					if (totalCoinCount == 1) {
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("CoinAlertMessage3"));
					}
					Unit opposite = null; // 선택된 코인이 나머지 유닛을 가지고 있는지 체크 
					// Takes the side that does not match the unit shown in UIUnitView.
					if (UIUnitView.instance.unit.no == coin.coinInfo.sides[0].no) {
						opposite = coin.coinInfo.sides[1] as Unit;
					} else {
						opposite = coin.coinInfo.sides[0] as Unit;
					}
					// Totals every copy of coins carrying that other unit; if it equals this
					// cell's count after the pick, e.g. 3 copies and this is the 3rd pick, the
					// alert shows and the pick still proceeds.
					var coinsInBag = DataManager.instance.GetCoinsByUnit(opposite);
					totalCoinCount = 0;
					for (int i = 0; i < coinsInBag.Count; i++)
						totalCoinCount += coinsInBag[i].haveCount;
					if (totalCoinCount == selectedCount + 1) {
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("CoinAlertMessage3"));
					}
				}
				selectedCount++;
				RefreshCount();
			}
		} else {
			MainUIManager.realInstance.OpenCoinInfoPopup(coin.coinInfo);
		}
	}

	/// <summary>
	/// Same routing as SelectCoin without the replace checks or alerts: replace mode only opens the
	/// info popup, and use mode increments within haveCount.
	/// </summary>
	public void ForceSelectCoin() {
		if (MainUIManager.realInstance.uiMode == MainUIMode.Replace) {
			MainUIManager.realInstance.OpenCoinInfoPopup(coin.coinInfo);
		} else if (useMode) {
			if (isActivated && selectedCount < coin.coinInfo.haveCount) {
				selectedCount++;
				RefreshCount();
			}
		} else {
			MainUIManager.realInstance.OpenCoinInfoPopup(coin.coinInfo);
		}
	}

	/// <summary>
	/// Decrements never go below zero and do nothing outside use mode.
	/// </summary>
	public void DeselectCoin() {
		if (useMode) {
			if (selectedCount > 0) {
				selectedCount--;
				RefreshCount();
			}
		}
	}

}
