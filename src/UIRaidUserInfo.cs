/*
 * Detail popup for another user's raid profile. Assigning user fills in the level, name, weekly
 * score and rank. If the user has a raid board, that is passed to board, whose setter shows the
 * board name and image, rebuilds the deck as one coin slot per entry and shows the battle score.
 * FlipCoinsAll turns every slot's coin.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 유저 상세보기(기타 유저).
/// </summary>
public class UIRaidUserInfo : UIBase {
	
	public GameObject prefEmptyCoin;

	public UISprite userIconBorder;
	public UISprite userIcon;
	public UILabel userLevel;
	public UILabel userName;
	public UILabel userWeekRaidScore;
	public UIGrid deckInfoView; // 보드
	
	public UILabel boardName;
	public UILabel battlePoint;
	public UISprite boardImg;

	public UILabel userWeekRaidRanking;
	
	/// <summary>
	/// Holds the spawned deck slots, so they can be cleared on the next board and flipped by
	/// FlipCoinsAll.
	/// </summary>
	List<GameObject> deckCoins = new List<GameObject> (); // 상세보기 overall 시 동전 덱 초기화 임무
	
	public User user
	{
		set
		{
			if (userIconBorder != null)
			{
				userIconBorder.spriteName = Commons.GetUserBorderName (value.userClass);
			}
			if(userLevel != null)
				userLevel.text = "Lv." + value.level.ToString ();
			userName.text = value.nickName;
			if(userWeekRaidScore != null)
				userWeekRaidScore.text = value.raidWeekScore.ToString () + LocalizationManager.instance.GetText ("Point");
			if(userWeekRaidRanking != null)
				userWeekRaidRanking.text = value.raidWeekRanking.ToString () + LocalizationManager.instance.GetText ("Rank.");

			// When the user has no raid board, the board display keeps whatever was shown before.
			if (value.raidBoard != null)
				board = value.raidBoard;
		}
	} // 유저 프로필 보기

	public Board board
	{
		set
		{
			if(boardName != null)
				boardName.text = "Lv." + value.level + " " + value.boardName ;
			if(boardImg != null)
				boardImg.spriteName = Commons.GetPvPBoardSpriteName (value.boardNo);
			if(deckInfoView != null) // 보이지 않는 코인(유닛) 배치 임무
			{
				// Removes the previous user's slots before the new deck is built.
				if(deckCoins.Count > 0)
				{
					NGUITools.DestroyChildren(deckInfoView.transform);
					deckCoins.Clear();
				}
				for(int i = 0; i < value.unitDeck.Length; i ++)
				{
					// Every deck entry gets a slot; an entry with an empty coinNo gets a slot with
					// a null coin.
					var isEmpty = NGUITools.AddChild (deckInfoView.gameObject, prefEmptyCoin);
					deckCoins.Add(isEmpty);
					if(!string.IsNullOrEmpty(value.unitDeck[i].coinNo))
					{
						isEmpty.GetComponent<UICoinGridItem>().coin = ObjectManager.instance.CreateUnitCoinObject(value.unitDeck[i], null).GetComponent<UICoinBase>();
					}
					else
					{
						isEmpty.GetComponent<UICoinGridItem>().coin = null;
					}
				}
				deckInfoView.Reposition();
			}
			if (battlePoint != null)
				battlePoint.text = LocalizationManager.instance.GetText ("BattleScore") + " [01E81A]" + value.GetBattleScore ().ToString () + "[-]";
		}
	}

	#region Deck Coin 동작
	public void FlipCoinsAll()
	{
		// Slots without a UICoinGridItem are skipped.
		for (int i = 0; i < deckCoins.Count; i ++)
		{
			UICoinGridItem gridItem = deckCoins[i].GetComponent<UICoinGridItem>();
			if(gridItem != null)
				gridItem.TurnBackCoin();
		}
	}
	#endregion
	
}
