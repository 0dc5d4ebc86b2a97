/*
 * Shows the details of one of the boards in the boards array and lets the player switch between
 * them with tabs. SetBoard finds the given or current board and calls the matching tab method.
 * That method may start the board part tutorial, clears the board's new mark, then shows only that
 * board. ShowBoard then refreshes the labels, the equip button and the new icons from the visible
 * board. EquipBoard makes the visible board the user's board and hands it to UIManager as the
 * board panel.
 */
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
	/// A null board means the user's current board; if no entry has its board number, the first
	/// board is returned.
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

		// The matching position picks the tab method: 0 stone, 1 crystal, 2 ancient. A board that
		// matches nothing leaves the shown board and its info unchanged.
		for(int i=0;i<boards.Length;i++){
			if(boards[i].boardNo == currBoard.boardNo){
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

		// While the main screens are replacing a coin in the deck, the tabs are locked so the
		// board cannot be switched.
		if(MainUIManager.realInstance.uiMode == MainUIMode.Normal){
			ActivateTabs(true);
		}
		else{
			ActivateTabs(false);
		}
	}

	public void ActivateTabs(bool activate){
		for(int i=0;i<boardTabs.Length;i++){
			// Only the UIButton component is turned off, so the tabs stay visible but ignore
			// clicks.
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
		// F1 keeps one decimal, so a recovery of 2 shows as 2.0.
		boardAttrs.text += "\n"+LocalizationManager.instance.GetText("ManaRegeneration")+": "+(board.manaRecovery.ToString("F1"));
		boardDesc.text = board.description;
		battleScore.text = LocalizationManager.instance.GetText("BattleScore") + ": " + board.GetBattleScore();
		// An unusable board hides both the button and the label. The board already equipped shows
		// the Equipped label without the button.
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
		// The new icons follow ItemManager for every board, not only the visible one, so
		// boardNewIcons is indexed like boards.
		for(int i=0;i<boards.Length;i++){
			if(ItemManager.instance.IsNew(boards[i].boardNo)) boardNewIcons[i].SetActive(true);
			else boardNewIcons[i].SetActive(false);
		}
	}

	public void SetStoneBoard(){
		// The icon still shows the last refresh here, since SetNew clears it only below. Opening a
		// board marked new starts the board part tutorial if it was never shown.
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
	/// visibleBoard changes only when idx is a valid position; the info always follows whatever
	/// board is visible.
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
			// The equipped board also becomes UIManager's board panel.
			UIManager.instance.boardPanel = visibleBoard;
		}
	}
	public void FlipCoins(){
		if(visibleBoard != null){
			visibleBoard.FlipAllCoins();
		}
	}
}
