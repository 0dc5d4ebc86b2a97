/*
 * Profile popup for the current user. Opening it shows a loading indicator, recalculates the score
 * and passes User.instance to NetworkManager.SetFlipperInfo. On success RefreshUI fills the labels
 * from User.instance and the server reply; on failure FailNetwork reports the error and closes the
 * popup. Renaming is a chain of callbacks: ConfirmRename validates locally and asks the server to
 * check the name, and SetNickNameResult branches on the rename cost. Rename then spends gems,
 * stores the name locally and sends it, ending in FinishRename.
 */
using UnityEngine;


public class UIUserProfile : UIPopupWindow {

	public UILabel userName;
	public UIInput userNameInput;
	public UILabel userLevel;
	public UISprite userBorder;
	public UISprite userIcon;
	public UIExpBar expBar;
	public UILabel currLevelPortalHealth;
	public UILabel currLevelEnableRank;

	public GameObject nextLevelDesc;
	public UILabel nextLevelPortalHealth;
	public UILabel nextLevelEnableRank;

	public UILabel userScore;
	public UILabel pvpWeekScore;
	public UILabel bestWeekRanking;
	public UILabel bestWeekScore;
	public UILabel raidWeekScore;
	public UILabel raidBestWeekRanking;
	public UILabel raidBestWeekScore;
	public UILabel currBoardScore;

	public UIPopupWindow gradePanel;
	public UIRankingPopup rankingPanel;


	protected override void OnOpen() {
		base.OnOpen();

		// The input is seeded with the current nickname and selects all text on focus, so typing
		// replaces it.
		userNameInput.Set(User.instance.nickName);
		userNameInput.selectAllTextOnFocus = true;

		// Loading stays up until RefreshUI or FailNetwork calls FinishLoading.
		UIManager.instance.StartLoading();
		User.instance.CalculateScore();
		NetworkManager.instance.SetFlipperInfo(User.instance, RefreshUI, FailNetwork);
	}

	protected override void OnClose() {
		// The null check skips an input that is missing or already destroyed when the window
		// closes.
		if(userNameInput != null) {
			userNameInput.RemoveFocus();
		}
		base.OnClose();
	}

	public void RefreshUI() {
		userName.text = User.instance.nickName;
		int level = User.instance.level;
		userBorder.spriteName = Commons.GetUserBorderName(User.instance.userClass);
		userLevel.text = "Lv." + level;
		expBar.maxValue = User.instance.maxExp;
		expBar.currValue = User.instance.experience;
		Unit portal = DataManager.instance.GetUnit("Unit000");
		currLevelPortalHealth.text = portal.GetMaxLife(level).ToString();
		currLevelEnableRank.text = User.instance.maxUnitRank.ToString();
		// At level 20 the next-level block is hidden; any other level fills it from the data for
		// level+1, e.g. level 7 shows portal health and enabled rank for level 8.
		if(level == 20) {
			nextLevelDesc.SetActive(false);
		}
		else {
			nextLevelPortalHealth.text = portal.GetMaxLife(level+1).ToString();
			nextLevelEnableRank.text = DataManager.instance.GetUserEnableRank(level+1).ToString();
		}
		currBoardScore.text = Board.currBoard.GetBattleScore().ToString();

		// Any exception while reading the server reply is handled as a network failure;
		// FailNetwork ends loading, so the FinishLoading below is skipped and later labels keep
		// their old text.
		try {
			int score;
			// A parsed total score is stored on the user; otherwise the label falls back to the
			// local userScore rather than a dash.
			if(int.TryParse(NetworkManager.instance.receiveData["flipperscore"], out score)) {
				User.instance.userTotalScore = score;
				userScore.text = User.instance.userTotalScore.ToString();
			} else {
				userScore.text = User.instance.userScore.ToString();
			}

			// Each remaining field follows one pattern: a parsed value overwrites the User field
			// and is shown, while an unparsable one shows "-" and leaves the stored value as it
			// was.
			if(int.TryParse(NetworkManager.instance.receiveData["weekscore"], out score)) {
				User.instance.pvpWeekScore = score;
				pvpWeekScore.text = User.instance.pvpWeekScore.ToString();
			} else {
				pvpWeekScore.text = "-";
			}

			if(int.TryParse(NetworkManager.instance.receiveData["weekrecordranking"], out score)) {
				User.instance.pvpBestWeekRanking = score;
				bestWeekRanking.text = User.instance.pvpBestWeekRanking.ToString();
			} else {
				bestWeekRanking.text = "-";
			}

			if(int.TryParse(NetworkManager.instance.receiveData["weekrecordscore"], out score)) {
				User.instance.pvpBestWeekScore = score;
				bestWeekScore.text = User.instance.pvpBestWeekScore.ToString();
			} else {
				bestWeekScore.text = "-";
			}

			if(int.TryParse(NetworkManager.instance.receiveData["raidweekscore"], out score)) {
				User.instance.raidWeekScore = score;
				raidWeekScore.text = User.instance.raidWeekScore.ToString();
			} else {
				raidWeekScore.text = "-";
			}

			if(int.TryParse(NetworkManager.instance.receiveData["raidweekrecordranking"], out score)) {
				User.instance.raidBestRanking = score;
				raidBestWeekRanking.text = User.instance.raidBestRanking.ToString();
			} else {
				raidBestWeekRanking.text = "-";
			}

			if(int.TryParse(NetworkManager.instance.receiveData["raidweekrecordscore"], out score)) {
				User.instance.raidBestScore = score;
				raidBestWeekScore.text = User.instance.raidBestScore.ToString();
			} else {
				raidBestWeekScore.text = "-";
			}
		}
		catch {
			FailNetwork();
			return;
		}

		UIManager.instance.FinishLoading();
	}

	public void FailNetwork() {
		UIManager.instance.FinishLoading();
		// OK on the error popup closes this profile window.
		UIMessagePopup popup = UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ServerFailure"));
		popup.SetOnOK(Close);
	}

	public void ConfirmRename() {
		// Reads the label, not the input. An unchanged name only shows an alert and an invalid one
		// a message, both without a server call; a valid name goes to the server check, whose
		// success continues in SetNickNameResult.
		string nickName = userName.text;
		if(nickName == User.instance.nickName) {
			UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotModifiedName"));
			return;
		}

		if(CheckNickNameValidation(nickName)) {
			NetworkManager.instance.CheckNickName(nickName, SetNickNameResult, SetNickNameFailure);
		}
		else {
			UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("InvalidateName"));
		}
	}

	/// <summary>
	/// Reached directly for a free rename or from the confirmation popup, so gems are checked again
	/// here. Gems are spent only when the cost is positive. The name is stored, the count raised,
	/// user info saved and the main UI refreshed before the server call, whose callback
	/// FinishRename ends loading and reports success.
	/// </summary>
	public void Rename() {
		int renameCost = User.instance.renameCost;
		if(Money.pinkGem.value < renameCost) {
			UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
			return;
		}

		if(renameCost > 0) {
			Money.pinkGem.Use("UserRename", renameCost);
		}
		User.instance.nickName = userName.text;
		User.instance.renameCount++;
		DataManager.instance.SetUserInfo(User.instance);
		MainUIManager.realInstance.RefreshNickName();
		NetworkManager.instance.SetNickName(User.instance.nickName, FinishRename);
	}

	private void FinishRename() {
		UIManager.instance.FinishLoading();
		UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("RenameSuccess"));
	}

	/// <summary>
	/// Accepts only a–z, A–Z, 0–9 and characters from 44032 to 55215, which count twice toward the
	/// limit of 20. e.g. 8 such characters plus 4 letters weigh 8+12 = 20 and pass, while one more
	/// letter makes 21 and fails; names shorter than 2 characters are rejected.
	/// </summary>
	private bool CheckNickNameValidation(string nickName) {
		if(string.IsNullOrEmpty(nickName)) return false;
		int korLength = 0;
		for(int i = 0; i < nickName.Length; i++) {
			if(nickName[i] >= 'a' && nickName[i] <= 'z') continue;
			if(nickName[i] >= 'A' && nickName[i] <= 'Z') continue;
			if(nickName[i] >= 44032 && nickName[i] <= 55215) {
				korLength++;
				continue;
			}
			if(nickName[i] >= '0' && nickName[i] <= '9') continue;
			return false;
		}
		if(nickName.Length < 2) return false;
		if(korLength + nickName.Length > 20) return false;
		return true;
	}

	private void SetNickNameResult() {
		// A negative cost only shows the limit message, zero renames at once, and a positive cost
		// asks for confirmation, showing the cost, before Rename runs.
		int renameCost = User.instance.renameCost;
		if(renameCost < 0) {
			UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("LimitRenameMsg"));
		}
		else if(renameCost == 0) {
			Rename();
		}
		else {
			UIManager.instance.OpenOKPopup(User.instance.renameCost.ToString() + " " + LocalizationManager.instance.GetText("ConfirmRenameMsg"), Rename);
		}
	}

	private void SetNickNameFailure() {
		UIManager.instance.FinishLoading();
		// The server's error key is localized, and no popup opens when the lookup returns null or
		// empty.
		string errorMessage = LocalizationManager.instance.GetText(NetworkManager.instance.errorMessage);
		if(!string.IsNullOrEmpty(errorMessage)) {
			UIManager.instance.OpenMessagePopup(errorMessage);
		}
	}

	public void OpenGradePopup() {
		gradePanel.Open();
	}

	public void OpenRankingPopup() {
		rankingPanel.Open();
	}
}
