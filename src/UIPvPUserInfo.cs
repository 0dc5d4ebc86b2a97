/*
 * Shows a player's PvP profile and deck. Assigning user fills whichever labels this view has, then
 * assigns board, using currBoard when isMyDeck is set and pvpBoard otherwise. The board setter
 * draws the board and rebuilds one coin slot per deck entry, which FlipCoinsAll can later turn
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPvPUserInfo : UIBase {
	public GameObject prefEmptyCoin;
	public UISprite userIconBorder;
	public UISprite userIcon;
	public UILabel userLevel;
	public UILabel userName;
	public UILabel userTotalPvPHistory;
	public UILabel userWeekPvPHistory;
	public UILabel userWeekPvPScore;
	public UISprite userPvPIcon;
	public UIGrid deckInfoView;
	public UILabel boardName;
	public UILabel battlePoint;
	public UISprite boardImg;
	public UILabel userWeekPvPRanking;

	public bool isMyDeck;

	/// <summary>
	/// Coin slots spawned by the board setter; FlipCoinsAll walks them, and the next board
	/// assignment destroys and clears them.
	/// </summary>
	private List<GameObject> deckCoins = new List<GameObject>();
	public User user {
		set {
			if(userIconBorder != null) {
				userIconBorder.spriteName = Commons.GetUserBorderName(value.userClass);
			}
			if(userLevel != null) {
				userLevel.text = "Lv." + value.level.ToString();
			}
			userName.text = value.nickName;
			if(userTotalPvPHistory != null) {
				userTotalPvPHistory.text = value.pvpTotalWin.ToString() + LocalizationManager.instance.GetText("win")
					 + " " + value.pvpTotalLose.ToString() + LocalizationManager.instance.GetText("lose");
			}
			if(userWeekPvPHistory != null) {
				userWeekPvPHistory.text = value.pvpWeekWin.ToString() + LocalizationManager.instance.GetText("win")
					+ " " + value.pvpWeekLose.ToString() + LocalizationManager.instance.GetText("lose");
			}
			if(userWeekPvPScore != null) {
				userWeekPvPScore.text = value.pvpWeekScore.ToString() + LocalizationManager.instance.GetText("Point");
			}
			if(userPvPIcon != null) {
				userPvPIcon.spriteName = PvPManager.instance.GetPvPClassIcon(value.pvpWeekClass);
			}
			if(userWeekPvPRanking != null) {
				userWeekPvPRanking.text = value.pvpWeekRanking.ToString() + LocalizationManager.instance.GetText("Rank.");
			}
			// isMyDeck must be set before user. A null board leaves the previously drawn board in
			// place.
			if(isMyDeck) {
				if(value.currBoard != null) board = value.currBoard;
			} else {
				if(value.pvpBoard != null) board = value.pvpBoard;
			}
		}
	}

	public Board board {
		set {
			if(boardName != null) {
				boardName.text = "Lv." + value.level + " " + value.boardName;
			}
			if(boardImg != null) {
				boardImg.spriteName = Commons.GetPvPBoardSpriteName(value.boardNo);
			}
			if(deckInfoView != null) {
				if(deckCoins.Count > 0) {
					NGUITools.DestroyChildren(deckInfoView.transform);
					deckCoins.Clear();
				}
				// Entries with an empty coinNo get an empty slot, so the slot count matches
				// unitDeck.Length.
				for(int i = 0; i < value.unitDeck.Length; i++) {
					GameObject coinBlock = NGUITools.AddChild(deckInfoView.gameObject, prefEmptyCoin);
					deckCoins.Add(coinBlock);
					if(!string.IsNullOrEmpty(value.unitDeck[i].coinNo)) {
						coinBlock.GetComponent<UICoinGridItem>().coin = ObjectManager.instance.CreateUnitCoinObject(value.unitDeck[i], null).GetComponent<UICoinBase>();
					} else {
						coinBlock.GetComponent<UICoinGridItem>().coin = null;
					}
				}
				deckInfoView.Reposition();
			}
			if(battlePoint != null) {
				// The score is wrapped in an NGUI colour tag, closed by "[-]".
				battlePoint.text = LocalizationManager.instance.GetText("BattleScore")
					+ " [01E81A]" + value.GetBattleScore() + "[-]";
			}
		}
	}

	public void FlipCoinsAll() {
		for(int i = 0; i < deckCoins.Count; i++) {
			UICoinGridItem coin = deckCoins[i].GetComponent<UICoinGridItem>();
			if(coin != null) {
				coin.TurnBackCoin();
			}
		}
	}
}
