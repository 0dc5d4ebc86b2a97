/*
 * Hover buttons for one coin slot: show details for a unit coin, empty the slot and redraw the
 * visible board, or hand the slot to the main UI for replacement.
 */
using UnityEngine;

public class UICoinButtons : UIHoverObject
{
    public UICoinSlot coinSlot;

    public void ShowCoinInfo()
    {
        if (coinSlot.isEmpty == false && coinSlot.GetCoinInfo().kind == CoinKind.Unit)
            MainUIManager.realInstance.OpenCoinInfoPopup(coinSlot.GetCoinInfo());
    }

    public void ReleaseCoin()
    {
        var visibleBoard = MainUIManager.realInstance.boardView.visibleBoard;
        // Writing null into this slot of the board on screen empties it, and Init then redraws
        // that board so the change shows at once.
        CoinManager.instance.ReplaceCoin(visibleBoard.currBoard, coinSlot.slotIndex, null);
        visibleBoard.Init(visibleBoard.currBoard, true);

        DestroyWindow();
        Destroy(gameObject);
    }

    public void ReplaceCoin()
    {
        MainUIManager.realInstance.SelectSlot(coinSlot);
        MainUIManager.realInstance.ShowMainMenu(MainMenu.Unit, MainUIMode.Replace);
    }
}
