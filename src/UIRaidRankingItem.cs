/*
 * One row in the raid ranking. Assigning user redraws the whole row: the own-ranking layer, gold
 * highlighting and a hidden details button for the current player, rank and score text or dashes,
 * border, level and name. myRanking and isNotUpdated have to be set before user, because the
 * setter reads them. ShowDetails fetches the user's raid deck and then opens the detail popup in
 * the parent raid popup.
 */
using UnityEngine;

/// <summary>
/// Ui raid ranking item.
/// </summary>

public class UIRaidRankingItem : MonoBehaviour {
	
	private User _user;
	public User user
	{
		// The getter is private; ShowDetails and OpenDetailPopup read it.
		private get
		{
			return _user;
		}
		set
		{
			_user = value;
			if (myRanking)
			{
				myRankingLayer.SetActive (true);
			}
			else
			{
				myRankingLayer.SetActive (false);
			}
			
			// The current player's row is tinted gold, and its details button is hidden.
			if (User.instance.userId == value.userId)
			{
				// Rank and score labels may be left unassigned and are checked for null;
				// userLevel, userName and userBorder must be assigned.
				if(raidWeekRanking != null)
					raidWeekRanking.color = new Color32 (251, 191, 62, 255);
				if(raidTotalRanking != null)
					raidTotalRanking.color = new Color32 (251, 191, 62, 255);

				userLevel.color = new Color32 (251, 191, 62, 255);
				userName.color = new Color32 (251, 191, 62, 255);
				if(raidWeekScore != null)
					raidWeekScore.color = new Color32 (251, 191, 62, 255);
				if(raidTotalScore != null)
					raidTotalScore.color = new Color32 (251, 191, 62, 255);

				if(detailsBtn != null)
					detailsBtn.SetActive(false);
			}
			else
			{
				if(detailsBtn != null)
					detailsBtn.SetActive(true);
			}
			// When isNotUpdated is set, every rank and score label shows a dash plus its unit
			// instead of a number.
			if (isNotUpdated)
			{
				if(raidWeekRanking != null)
					raidWeekRanking.text = "-" + LocalizationManager.instance.GetText ("Rank.");
				if(raidTotalRanking != null)
					raidTotalRanking.text = "-" + LocalizationManager.instance.GetText ("Rank.");
				
				if(raidWeekScore != null)
					raidWeekScore.text = "-" + LocalizationManager.instance.GetText ("Point");
				if(raidTotalScore != null)
					raidTotalScore.text = "-" + LocalizationManager.instance.GetText ("Point");
			}
			else
			{
				if(raidWeekRanking != null)
					raidWeekRanking.text = value.raidWeekRanking.ToString () + LocalizationManager.instance.GetText ("Rank.");
				if(raidTotalRanking != null)
					raidTotalRanking.text = value.raidTotalRanking.ToString () + LocalizationManager.instance.GetText ("Rank.");

				if(raidWeekScore != null)
					raidWeekScore.text = value.raidWeekScore.ToString () + LocalizationManager.instance.GetText ("Point");
				if(raidTotalScore != null)
					raidTotalScore.text = value.raidTotalScore.ToString () + LocalizationManager.instance.GetText ("Point");
			}
			
			userBorder.spriteName = Commons.GetUserBorderName (value.userClass);
			userLevel.text = "Lv." + value.level.ToString ();
			userName.text = value.nickName;
		}
	}
	
	public GameObject myRankingLayer;	// 내 랭킹임을 표시
	public UISprite userBorder;			// 유저 프로필 시트
	public UILabel userLevel;			// 유저 레벨
	public UILabel userName;			// 유저 이름
	public UILabel raidTotalRanking;		// 유저 랭킹
	public UILabel raidWeekRanking;		// 유저 랭킹
	public UILabel raidTotalScore;		// 유저 점수
	public UILabel raidWeekScore;		// 유저 점수
	public GameObject detailsBtn;		// 상세보기 버튼
	public bool myRanking = false;
	public bool isNotUpdated = false;
	
	public void ShowDetails()
	{
		UIManager.instance.StartLoading ();
		// After the deck info arrives, OpenDetailPopup runs; a failure goes to GAMEManager's
		// handler.
		NetworkManager.instance.GetRaidDeckInfo (user, new EventDelegate.Callback (OpenDetailPopup), new EventDelegate.Callback (GAMEManager.instance.FailureServer));
	}
	
	public void OpenDetailPopup()
	{
		// Requires a UIRaidPopup ancestor; it ends the loading that ShowDetails started.
		GetComponentInParent<UIRaidPopup> ().OpenRankingInfo (user);
		UIManager.instance.FinishLoading ();
	}
}
