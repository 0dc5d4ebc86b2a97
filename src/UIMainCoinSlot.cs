/*
 * A coin slot on the main board screen that reacts to taps. On a board other than the one the user
 * has equipped, taps only show information. On the equipped board, a tap either places the coin
 * chosen in Replace mode into this slot, opens coin buttons, or opens the unit menu to choose a
 * coin.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainCoinSlot : UICoinSlot{
	public GameObject prefDesc;
	public override bool isLocked{
		get{return base.isLocked;}
		set{
			// SetEnable runs only when the lock state actually changes, and before the base setter
			// stores the new value.
			if(value != _isLocked){
				SetEnable(value);
			}
			base.isLocked = value;
		}
	}

	protected override UICoinBase coin{
		get{return _coin;}
		set{
			// Each coin assigned here is pointed back at this slot, which UICoinBase.coinLoc
			// reads.
			_coin = value;
			if(_coin != null){
				_coin.slot = this;
			}
		}
	}

	/// <summary>
	/// Only a coin of kind Magic whose first side is a Magic opens the description. The description
	/// is made from prefDesc as a child of the slot and moved 100 along the negative z axis.
	/// </summary>
	public void ShowCoinInfo(){
		if(coin != null && coin.coinInfo.kind == CoinKind.Magic){
			Magic mg = coin.coinInfo.sides[0] as Magic;
			if(mg != null){
				UIMagicDescription desc = Instantiate(prefDesc, transform).GetComponent<UIMagicDescription>();
				desc.magic = mg;
				desc.transform.localPosition += Vector3.back * 100;
			}
		}
	}

	public void ShowSelectButtons(){
		if(isLocked)
			return;

		// A board that is not equipped is only viewed: a unit coin opens its info popup, an empty
		// slot gives a warning, and a magic coin does nothing.
		if(MainUIManager.realInstance.boardView.visibleBoard.boardNo != User.instance.currBoard.boardNo){
			// show boardinfo with user's currboard
			if(coin != null && coin.coinInfo.kind == CoinKind.Unit){
				MainUIManager.realInstance.OpenCoinInfoPopup(coin.coinInfo);
			}
			else if(coin == null){
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotEquippedBoard"));
			}
		}
		else{	// visible board is user's curr board
			if(coin != null && coin.coinInfo.kind == CoinKind.Unit){
				if(MainUIManager.realInstance.uiMode == MainUIMode.Replace){
					// The slot is selected first, so selectedSlotIndex names this slot when
					// ReplaceCoin runs. The board is then rebuilt so it shows the new coin.
					MainUIManager.realInstance.SelectSlot(this);
					CoinManager.instance.ReplaceCoin(UIManager.instance.boardPanel.currBoard, MainUIManager.realInstance.selectedSlotIndex, MainUIManager.realInstance.selectedCoin);
					MainUIManager.realInstance.uiMode = MainUIMode.Normal;
					UIBoard.instance.Init(Board.currBoard, true);
				}
				else{
					UICoinButtons buttons = Instantiate(prefDesc, transform).GetComponent<UICoinButtons>();
					buttons.coinSlot = this;
					buttons.transform.localPosition += Vector3.back * 100;
				}
			}	
			else if(coin == null){
				// An empty slot outside Replace mode opens the unit menu in Replace mode, so the
				// unit picked there is placed in this slot.
				MainUIManager.realInstance.SelectSlot(this);
				if(MainUIManager.realInstance.uiMode == MainUIMode.Replace){
					CoinManager.instance.ReplaceCoin(UIManager.instance.boardPanel.currBoard, MainUIManager.realInstance.selectedSlotIndex, MainUIManager.realInstance.selectedCoin);
					MainUIManager.realInstance.uiMode = MainUIMode.Normal;
					UIBoard.instance.Init(Board.currBoard, true);
				}
				else{
					MainUIManager.realInstance.ShowMainMenu(MainMenu.Unit, MainUIMode.Replace);
				}
			}
		}
	}
}
