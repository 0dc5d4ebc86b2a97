/*
 * Draws one of the player's boards on the main screen. Init rebuilds the board from the Board
 * data: the legend gauge, the mana bar, the legend magics, and one coin per unlocked slot, shown
 * head or tail by isHead. The slots are locked by the board's available coin count and by a
 * pending Replace selection. FlipAllCoins toggles isHead, reloads the magics for the other face
 * and flips every slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainBoard : UIBoard{
	public string boardNo;
	public UIBoardPartView boardPartView;
	public bool isVisible;
	public bool isHead = true;

	/// <summary>
	/// The board is loaded by boardNo only when the board is shown, so a hidden board keeps its old
	/// data.
	/// </summary>
	public void SetVisible(bool visible){
		isVisible = visible;
		gameObject.SetActive(visible);
		if(visible){
			Init(CoinManager.instance.GetBoard(boardNo), true);
		}
	}

	/// <summary>
	/// The GetNewBoard tutorial starts only the first time a board becomes usable.
	/// </summary>
	public void SetUsable(){
		UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("CombineBoard"));
		Init(currBoard, true);
		if(!TutorialManager.instance.CheckTutorialShown(Tutorial.GetNewBoard)){
			TutorialManager.instance.InitTutorial(Tutorial.GetNewBoard);
			TutorialManager.instance.StartTutorial();
		}
	}

	public override void Init(Board board, bool coinReset = true){
		currBoard = board;

		// The legend gauge is drawn either full or empty, with nothing in between.
		if(currBoard.availableCoin >= Board.maxTotalUnitCoinCount){
			InitLegendGauge(1, 1);
		}
		else{
			InitLegendGauge(0, 0);
		}

		manaBar.Init(currBoard.maxMana, currBoard.maxMana, 0, false);

		InitMagics(CoinManager.instance.GetLegendCoin(currBoard), isHead);
		Coin[] deck = CoinManager.instance.GetDeckUnitCoins(currBoard);

		// Unit slot i is unlocked only when availableCoin is at least i+1. For example, with
		// availableCoin 3, slots 0 to 2 get coins and the later slots are locked.
		for(int i=0;i<unitSlots.Length;i++){
			unitSlots[i].slotIndex = i;
			if(currBoard.availableCoin < i+1){
				unitSlots[i].isLocked = true;
			}
			else{
				unitSlots[i].isLocked = false;

				// The old coin is removed before a new one is created, so a slot never holds two
				// coins.
				if(!unitSlots[i].isEmpty) unitSlots[i].RemoveCoin();

				if(isHead){
					unitSlots[i].InitSlot(this, CoinManager.instance.CreateCoin(deck[i], unitSlots[i], false, Team.Ally), CoinSlotState.Undefined);
				}
				else{
					unitSlots[i].InitSlot(this, CoinManager.instance.CreateCoin(deck[i], unitSlots[i], false, Team.Ally), CoinSlotState.Tail);
				}
			}
			
			// While a legend coin waits to be placed, every unit slot is locked, so only the
			// legend slot can take it.
			if(MainUIManager.realInstance.uiMode == MainUIMode.Replace && 
				MainUIManager.realInstance.selectedCoin != null && 
				MainUIManager.realInstance.selectedCoin.rank == CoinRank.Legend){
				unitSlots[i].isLocked = true;
			}		
		}

		legendSlot.slotIndex = Board.maxUnitCoinCount;
		// The legend slot opens only when the board has more available coins than it has unit
		// slots.
		if(currBoard.availableCoin <= unitSlots.Length){
			legendSlot.isLocked = true;
		}
		else{
			legendSlot.isLocked = false;

			if(!legendSlot.isEmpty) legendSlot.RemoveCoin();

			if(isHead){
				legendSlot.InitSlot(this, CoinManager.instance.CreateCoin(CoinManager.instance.GetLegendCoin(currBoard), legendSlot, false, Team.Ally), CoinSlotState.Undefined);
			}
			else{
				legendSlot.InitSlot(this, CoinManager.instance.CreateCoin(CoinManager.instance.GetLegendCoin(currBoard), legendSlot, false, Team.Ally), CoinSlotState.Tail);
			}
		}
		// A unit coin waiting to be placed locks the legend slot, the reverse of the unit slot
		// rule above.
		if(MainUIManager.realInstance.uiMode == MainUIMode.Replace && 
			MainUIManager.realInstance.selectedCoin != null && 
			MainUIManager.realInstance.selectedCoin.rank != CoinRank.Legend){
			legendSlot.isLocked = true;
		}
		
		MainUIManager.realInstance.mainUI.UpdateNewIcon(MainMenu.Board);

		if(boardPartView != null){
			// The parts view is shown only while the board is not yet usable.
			boardPartView.gameObject.SetActive(!board.isUsable);
			if(!board.isUsable){
				boardPartView.SetBoard(currBoard);
			}
		}
	}

	/// <summary>
	/// magics[0] is skipped, so magic slot i takes magics[i+1]. Each slot needs one more available
	/// coin than the last: slot i is set only when maxTotalUnitCoinCount + i is below
	/// availableCoin, and is cleared otherwise. Slots with no matching magic are left as they were.
	/// </summary>
	void SetLegendMagics(string unitNo){
		List<Magic> magics = DataManager.instance.GetMagics(unitNo);
		for(int i=0;i<magicSlots.Length;i++){
			if(magics.Count > i+1){
				if(Board.maxTotalUnitCoinCount + i < currBoard.availableCoin){
					SetLegendMagic(null, magics[i+1], i, false);
				}
				else{
					RemoveLegendMagic(i);
				}
			}
		}
	}

	void InitMagics(Coin legendCoin, bool isHead){
		// A board with no legend coin clears every magic slot.
		if(string.IsNullOrEmpty(legendCoin.coinNo)){
			for(int i=0;i<magicSlots.Length;i++){
				RemoveLegendMagic(i);
			}
			return;
		}
		// Side 0 of the legend coin gives the head magics and side 1 the tail magics.
		if(isHead)
			SetLegendMagics(legendCoin.sides[0].no);
		else
			SetLegendMagics(legendCoin.sides[1].no);
	}

	public override void FlipAllCoins(){
		// isHead has to change before InitMagics runs, so the magics come from the face that is
		// about to show.
		isHead = !isHead;
		InitMagics(CoinManager.instance.GetLegendCoin(currBoard), isHead);
		for(int i=0;i<unitSlots.Length;i++){
			unitSlots[i].FlipCoin();
		}
		legendSlot.FlipCoin();
	}
}
