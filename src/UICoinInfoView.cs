/*
 * Shows one coin's name and its two side units, and lets the player open a unit's details or start
 * placing the coin on the board.
 */
using UnityEngine;

public class UICoinInfoView : UIPopupWindow {

	public UILabel		coinNameLabel;
	public Coin			coin;
	public UIUnitView[]	coinUnitViews;
	public UIButton		replaceBtn;

	protected override void OnOpen() {
		base.OnOpen();
		if (coin != null) {
			coinNameLabel.text = coin.coinName;
			coinUnitViews[0].unit = coin.sides[0] as Unit;
			coinUnitViews[1].unit = coin.sides[1] as Unit;
			// Replace is enabled only for an owned coin that is not already on the current board.
			if (replaceBtn != null) {
				if (CoinManager.instance.IsLocated(coin, Board.currBoard) || coin.haveCount == 0)
					replaceBtn.isEnabled = false;
				else
					replaceBtn.isEnabled = true;
			}
		} else {
			// With no coin, the popup clears its labels and unit views and disables replace.
			coinNameLabel.text = string.Empty;
			coinUnitViews[0].unit = null;
			coinUnitViews[1].unit = null;
			if (replaceBtn != null)
				replaceBtn.isEnabled = false;
		}
	}

	/// <summary>
	/// Closes first, then selects the unit; on the Board menu only the unit grid is rebuilt,
	/// otherwise the Unit menu opens.
	/// </summary>
	public void ShowUnitDetails(Unit unit) {
		Close();
		MainUIManager.realInstance.SelectUnit(unit);
		if (UIMainMenu.instance.selectedMenu == MainMenu.Board) {
			UIUnitGridView.instance.InitGridList();
		} else {
			MainUIManager.realInstance.ShowMainMenu(MainMenu.Unit, MainUIMode.Normal);
		}
	}

	public void LocateCoin() {
		// Legend coins need a board that allows them. Otherwise the main UI switches to replace
		// mode on the board with this coin selected.
		if (coin.rank == CoinRank.Legend && !Board.currBoard.isUsableLegendCoin) {
			UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotEnoughBoardLevel"));
			return;
		}
		Close();
		MainUIManager.realInstance.SelectCoin(coin);
		MainUIManager.realInstance.ShowMainMenu(MainMenu.Board, MainUIMode.Replace);
	}

} // end of UICoinInfoView class 
