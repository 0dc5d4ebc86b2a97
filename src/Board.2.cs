using UnityEngine;
using System.Collections.Generic;

public class UIBoardInfoView : MonoBehaviour{
	public UILabel boardName;
	public UILabel boardAttrs;
	public UILabel boardDesc;
	public UILabel boardLevel;
	public UIExpBar boardExp;
	public UIToggle[] boardTabs;
	public GameObject[] boardNewIcons;
	public UIMainBoard[] boards;
	public GameObject useBtnObject;
	public GameObject useBtn;
	public UILabel useLabel;
	public UILabel battleScore;
	[HideInInspector]
	public UIMainBoard visibleBoard;

	/// <summary>
	/// Falls back to the equipped board when null, and to the first board if none matches.
	/// </summary>
	public UIBoard GetBoard(Board currBoard){
		if(currBoard == null)
			currBoard = Board.currBoard;

		for(int i=0;i<boards.Length;i++){
			if(boards[i].boardNo == currBoard.boardNo)
				return boards[i];
		}
		return boards[0];
	}

	
	public void SetBoard(Board currBoard){
		if(currBoard == null)
			currBoard = Board.currBoard;

		for(int i=0;i<boards.Length;i++){
			if(boards[i].boardNo == currBoard.boardNo){
				// Tab index maps to the board in boards: 0 stone, 1 crystal, 2 ancient.
				switch(i){
				case 0:
					SetStoneBoard();
					break;
				case 1:
					SetCrystalBoard();
					break;
				case 2:
					SetAncientBoard();
					break;
				}
				break;
			}
		}

		if(MainUIManager.realInstance.uiMode == MainUIMode.Normal){
			ActivateTabs(true);
		}
		else{
			ActivateTabs(false);
		}
	}

	public void ActivateTabs(bool activate){
		for(int i=0;i<boardTabs.Length;i++){
			UIButton btn = boardTabs[i].GetComponentInChildren<UIButton>();
			if(btn != null){
				btn.enabled = activate;
			}
		}
	}

	public void RefreshBoardInfo(Board board){
		boardName.text = board.boardName;
		boardLevel.text = "Lv." + board.level;
		boardExp.maxValue = board.maxExp;
		boardExp.currValue = board.currExp;
		boardAttrs.text = LocalizationManager.instance.GetText("MaxMana")+": "+board.maxMana;
		boardAttrs.text += "\n"+LocalizationManager.instance.GetText("StartMana")+": "+board.startMana;
		boardAttrs.text += "\n"+LocalizationManager.instance.GetText("ManaRegeneration")+": "+(board.manaRecovery.ToString("F1"));
		boardDesc.text = board.description;
		battleScore.text = LocalizationManager.instance.GetText("BattleScore") + ": " + board.GetBattleScore();
		if(!board.isUsable){
			useBtnObject.SetActive(false);
		}
		else{
			useBtnObject.SetActive(true);
			if(board.boardNo == Board.currBoard.boardNo){
				useBtn.SetActive(false);
				useLabel.text = LocalizationManager.instance.GetText("Equipped");
			}
			else{
				useBtn.SetActive(true);
				useLabel.text = LocalizationManager.instance.GetText("Equip");
			}
		}
		for(int i=0;i<boards.Length;i++){
			if(ItemManager.instance.IsNew(boards[i].boardNo)) boardNewIcons[i].SetActive(true);
			else boardNewIcons[i].SetActive(false);
		}
	}

	public void SetStoneBoard(){
		// The new icon must be checked before SetNew clears it, or the board-part tutorial never
		// starts.
		if(boardNewIcons[0].activeSelf && !TutorialManager.instance.CheckTutorialShown(Tutorial.GetBoardPart)){
			TutorialManager.instance.InitTutorial(Tutorial.GetBoardPart);
			TutorialManager.instance.StartTutorial();
		}
		boardTabs[0].value = true;
		ItemManager.instance.SetNew(boards[0].boardNo, false);
		ShowBoard(0);
	}
	public void SetCrystalBoard(){
		if(boardNewIcons[1].activeSelf && !TutorialManager.instance.CheckTutorialShown(Tutorial.GetBoardPart)){
			TutorialManager.instance.InitTutorial(Tutorial.GetBoardPart);
			TutorialManager.instance.StartTutorial();
		}
		boardTabs[1].value = true;
		ItemManager.instance.SetNew(boards[1].boardNo, false);
		ShowBoard(1);
	}
	public void SetAncientBoard(){
		if(boardNewIcons[2].activeSelf && !TutorialManager.instance.CheckTutorialShown(Tutorial.GetBoardPart)){
			TutorialManager.instance.InitTutorial(Tutorial.GetBoardPart);
			TutorialManager.instance.StartTutorial();
		}
		boardTabs[2].value = true;
		ItemManager.instance.SetNew(boards[2].boardNo, false);
		ShowBoard(2);
	}

	/// <summary>
	/// Only the board at idx stays active; the info panel then shows that board.
	/// </summary>
	void ShowBoard(int idx){
		for(int i=0;i<boards.Length;i++){
			if(i == idx){
				boards[i].SetVisible(true);
				visibleBoard = boards[i];
			}
			else{
				boards[i].SetVisible(false);
			}
		}
		if(visibleBoard != null){
			RefreshBoardInfo(visibleBoard.currBoard);
		}
	}
	public void EquipBoard(){
		if(visibleBoard != null){
			User.instance.SetBoard(visibleBoard.currBoard);
			RefreshBoardInfo(visibleBoard.currBoard);
			UIManager.instance.boardPanel = visibleBoard;
		}
	}
	public void FlipCoins(){
		if(visibleBoard != null){
			visibleBoard.FlipAllCoins();
		}
	}
}

public class UIBoardPartView : MonoBehaviour{
	public UISprite[] boardParts;
	public GameObject combineBtn;
	public GameObject combineEffect;
	Board board;
	bool isCombinable;
	public void SetBoard(Board b){
		board = b;
		isCombinable = true;
		for(int i=0;i<boardParts.Length;i++){
			// Board part ids are "boardNo,partIndex" with partIndex starting at 1.
			Item boardPart = ItemManager.instance.GetItem(ItemType.BoardPart, board.boardNo + "," + (i+1));
			if(boardPart != null){
				if(boardPart.currCount > 0){
					// Owned parts are dimmed; any missing part blocks combining. Parts with no
					// item record don't affect combinability.
					boardParts[i].alpha = 0.2f;
				}
				else{
					isCombinable = false;
					boardParts[i].alpha = 1;
				}
			}
		}
		combineBtn.SetActive(isCombinable);

	}

	/// <summary>
	/// Marks the board usable and saves it; the combine button is hidden so it cannot fire twice.
	/// </summary>
	public void CombineBoard(){
		if(isCombinable){
			board.isUsable = true;
			DataManager.instance.UpdateBoard(board, false);
			combineBtn.SetActive(false);
			combineEffect.SetActive(true);
		}
	}
}


public class UIMainBoard : UIBoard{
	public string boardNo;
	public UIBoardPartView boardPartView;
	public bool isVisible;
	public bool isHead = true;

	public void SetVisible(bool visible){
		isVisible = visible;
		gameObject.SetActive(visible);
		if(visible){
			Init(CoinManager.instance.GetBoard(boardNo), true);
		}
	}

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

		// The legend gauge is full only when the board allows every unit coin slot.
		if(currBoard.availableCoin >= Board.maxTotalUnitCoinCount){
			InitLegendGauge(1, 1);
		}
		else{
			InitLegendGauge(0, 0);
		}

		manaBar.Init(currBoard.maxMana, currBoard.maxMana, 0, false);

		InitMagics(CoinManager.instance.GetLegendCoin(currBoard), isHead);
		Coin[] deck = CoinManager.instance.GetDeckUnitCoins(currBoard);

		for(int i=0;i<unitSlots.Length;i++){
			unitSlots[i].slotIndex = i;
			// Slot i opens only when availableCoin is at least i+1, e.g. 3 available coins unlock
			// slots 0 to 2.
			if(currBoard.availableCoin < i+1){
				unitSlots[i].isLocked = true;
			}
			else{
				unitSlots[i].isLocked = false;

				// The existing coin is removed before creating a new one so slots never hold two
				// coins after re-init.
				if(!unitSlots[i].isEmpty) unitSlots[i].RemoveCoin();

				if(isHead){
					unitSlots[i].InitSlot(this, CoinManager.instance.CreateCoin(deck[i], unitSlots[i], false, Team.Ally), CoinSlotState.Undefined);
				}
				else{
					unitSlots[i].InitSlot(this, CoinManager.instance.CreateCoin(deck[i], unitSlots[i], false, Team.Ally), CoinSlotState.Tail);
				}
			}
			
			// While placing a legend coin, all unit slots are locked so only the legend slot
			// accepts it.
			if(MainUIManager.realInstance.uiMode == MainUIMode.Replace && 
				MainUIManager.realInstance.selectedCoin != null && 
				MainUIManager.realInstance.selectedCoin.rank == CoinRank.Legend){
				unitSlots[i].isLocked = true;
			}		
		}

		// The legend slot index sits right after the unit slots.
		legendSlot.slotIndex = Board.maxUnitCoinCount;
		// The legend slot opens only when availableCoin exceeds the unit slot count.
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
		// While placing a non-legend coin, the legend slot is locked.
		if(MainUIManager.realInstance.uiMode == MainUIMode.Replace && 
			MainUIManager.realInstance.selectedCoin != null && 
			MainUIManager.realInstance.selectedCoin.rank != CoinRank.Legend){
			legendSlot.isLocked = true;
		}
		
		MainUIManager.realInstance.mainUI.UpdateNewIcon(MainMenu.Board);

		if(boardPartView != null){
			boardPartView.gameObject.SetActive(!board.isUsable);
			if(!board.isUsable){
				boardPartView.SetBoard(currBoard);
			}
		}
	}

	void SetLegendMagics(string unitNo){
		List<Magic> magics = DataManager.instance.GetMagics(unitNo);
		for(int i=0;i<magicSlots.Length;i++){
			// Magics[0] is skipped; extra magic i is shown only when availableCoin exceeds
			// maxTotalUnitCoinCount + i.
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
		// A legend coin with an empty coinNo clears every magic slot.
		if(string.IsNullOrEmpty(legendCoin.coinNo)){
			for(int i=0;i<magicSlots.Length;i++){
				RemoveLegendMagic(i);
			}
			return;
		}
		// Head uses side 0 and tail side 1 of the legend coin.
		if(isHead)
			SetLegendMagics(legendCoin.sides[0].no);
		else
			SetLegendMagics(legendCoin.sides[1].no);
	}

	public override void FlipAllCoins(){
		isHead = !isHead;
		InitMagics(CoinManager.instance.GetLegendCoin(currBoard), isHead);
		for(int i=0;i<unitSlots.Length;i++){
			unitSlots[i].FlipCoin();
		}
		legendSlot.FlipCoin();
	}
}

public class UIMainCoinSlot : UICoinSlot{
	public GameObject prefDesc;
	public override bool isLocked{
		get{return base.isLocked;}
		set{
			// SetEnable runs only on a real change, so repeated sets don't redo the visual update.
			if(value != _isLocked){
				SetEnable(value);
			}
			base.isLocked = value;
		}
	}

	protected override UICoinBase coin{
		get{return _coin;}
		set{
			_coin = value;
			if(_coin != null){
				// Assigning a coin also points it back at this slot.
				_coin.slot = this;
			}
		}
	}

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

		// Boards other than the equipped one only show info; editing is limited to the equipped
		// board.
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
					MainUIManager.realInstance.SelectSlot(this);
					// Replace mode places the selected coin into this slot, returns to Normal mode
					// and rebuilds the equipped board.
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
				MainUIManager.realInstance.SelectSlot(this);
				if(MainUIManager.realInstance.uiMode == MainUIMode.Replace){
					CoinManager.instance.ReplaceCoin(UIManager.instance.boardPanel.currBoard, MainUIManager.realInstance.selectedSlotIndex, MainUIManager.realInstance.selectedCoin);
					MainUIManager.realInstance.uiMode = MainUIMode.Normal;
					UIBoard.instance.Init(Board.currBoard, true);
				}
				else{
					// An empty slot outside replace mode opens the unit menu in Replace mode so a
					// coin can be picked.
					MainUIManager.realInstance.ShowMainMenu(MainMenu.Unit, MainUIMode.Replace);
				}
			}
		}
	}
}
