/*
 * Draws one ranking row from a User. The user setter does all the drawing and reads the myRanking
 * and isNotUpdated flags, so those must be set before a user is assigned. ShowDetails fetches the
 * stored user's PvP info and, on success, OpenDetailPopup asks the enclosing UIPvPPopup to show
 * it.
 */
using UnityEngine;

public class UIPvPRankingItem : MonoBehaviour {
	private User _user;
	public GameObject myRankingLayer;
	public UILabel userRanking;
	public UILabel userScore;
	public UISprite pvpWeekClass;
	public UILabel pvpTotalRanking;
	public UILabel pvpWeekRanking;
	public UISprite userBorder;
	public UILabel userLevel;
	public UILabel userName;
	public UILabel pvpWeekScore;
	public UILabel pvpTotalScore;
	public GameObject detailsBtn;
	public bool myRanking;
	/// <summary>
	/// When set, rank, score and class are drawn as "-" placeholders instead of the user's values.
	/// </summary>
	public bool isNotUpdated;

	public User user
	{
		// Private getter: only ShowDetails and OpenDetailPopup read the user back.
		private get
		{
			return _user;
		}
		set {
			_user = value;
			if(myRanking) {
				myRankingLayer.SetActive(true);
			} else {
				myRankingLayer.SetActive(false);
			}
			// The current player's row gets a fixed highlight colour and no details button; other
			// rows show the button.
			if(User.instance.userId == value.userId) {
				// Null checks let one setter serve row prefabs lacking some labels; userBorder,
				// userLevel and userName are used unchecked and must be assigned.
				if(pvpWeekRanking != null) pvpWeekRanking.color = new Color32(251, 191, 62, 255);
				if(pvpTotalRanking != null) pvpTotalRanking.color = new Color32(251, 191, 62, 255);
				userLevel.color = new Color32(251, 191, 62, 255);
				userName.color = new Color32(251, 191, 62, 255);
				if(pvpWeekScore != null) pvpWeekScore.color = new Color32(251, 191, 62, 255);
				if(pvpTotalScore != null) pvpTotalScore.color = new Color32(251, 191, 62, 255);

				if(detailsBtn != null) detailsBtn.SetActive(false);
			} else {
				if(detailsBtn != null) detailsBtn.SetActive(true);
			}
			if(isNotUpdated) {
				if(pvpWeekClass != null) pvpWeekClass.spriteName = "common_Empty_Image";
				if(pvpWeekRanking != null) pvpWeekRanking.text = "-" + LocalizationManager.instance.GetText("Rank.");
				if(pvpTotalRanking != null) pvpTotalRanking.text = "-" + LocalizationManager.instance.GetText("Rank.");
				if(userRanking != null) userRanking.text = "-" + LocalizationManager.instance.GetText("Rank.");
				if(pvpWeekScore != null) pvpWeekScore.text = "-" + LocalizationManager.instance.GetText("Point");
				if(pvpTotalScore != null) pvpTotalScore.text = "-" + LocalizationManager.instance.GetText("Point");
				// Placeholder rows still show value.userScore, while full rows use userTotalScore.
				if(userScore != null) userScore.text = value.userScore.ToString() + LocalizationManager.instance.GetText("Point");
			} else {
				if(pvpWeekClass != null) pvpWeekClass.spriteName = PvPManager.instance.GetPvPClassIcon(value.pvpWeekClass);
				if(pvpWeekRanking != null) pvpWeekRanking.text = value.pvpWeekRanking.ToString() + LocalizationManager.instance.GetText("Rank.");
				if(pvpTotalRanking != null) pvpTotalRanking.text = value.pvpTotalRanking.ToString() + LocalizationManager.instance.GetText("Rank.");
				if(userRanking != null) userRanking.text = value.userRanking.ToString() + LocalizationManager.instance.GetText("Rank.");
				if(pvpWeekScore != null) pvpWeekScore.text = value.pvpWeekScore.ToString() + LocalizationManager.instance.GetText("Point");
				if(pvpTotalScore != null) pvpTotalScore.text = value.pvpTotalScore.ToString() + LocalizationManager.instance.GetText("Point");
				if(userScore != null) userScore.text = value.userTotalScore.ToString() + LocalizationManager.instance.GetText("Point");
			}
			userBorder.spriteName = Commons.GetUserBorderName(value.userClass);
			userLevel.text = "Lv." + value.level.ToString();
			userName.text = value.nickName;
		}
	}

	public int userRankingScore {
		set {
			if(userScore != null) userScore.text = value.ToString() + LocalizationManager.instance.GetText("Point");
		}
	}

	public void ShowDetails() {
		UIManager.instance.StartLoading();
		// Loading stays up until OpenDetailPopup ends it; on failure GAMEManager's FailureServer
		// runs instead.
		NetworkManager.instance.GetPvPUserInfo(user, OpenDetailPopup, GAMEManager.instance.FailureServer);
	}

	public void OpenDetailPopup() {
		// Found by walking up the hierarchy, so the row must sit under a UIPvPPopup.
		GetComponentInParent<UIPvPPopup>().OpenRankingInfo(user);
		UIManager.instance.FinishLoading();
	}
}
