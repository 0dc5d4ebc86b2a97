/*
 * Shows which parts of a board the player holds and lets them be combined. SetBoard dims each held
 * part and shows the combine button unless some part item has a zero count. CombineBoard then
 * marks the board usable and saves it.
 */
using UnityEngine;
using System.Collections.Generic;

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
			// A part item is found by the board number and a 1-based part index; for example,
			// board 3's first part is "3,1".
			Item boardPart = ItemManager.instance.GetItem(ItemType.BoardPart, board.boardNo + "," + (i+1));
			if(boardPart != null){
				if(boardPart.currCount > 0){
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

	public void CombineBoard(){
		if(isCombinable){
			board.isUsable = true;
			DataManager.instance.UpdateBoard(board, false);
			combineBtn.SetActive(false);
			combineEffect.SetActive(true);
		}
	}
}
