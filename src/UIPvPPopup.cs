/*
 * Drives the PvP main window. On open it reads the shared PvPInfo from PvPManager and starts a
 * loading indicator. It calls UpdateMyDeck when deckIsDirty is true and then InitUI; otherwise it
 * calls InitUI directly, which shows the main view and selects the first tab. SelectTab requests
 * that tab's data from NetworkManager, and RefreshUI, the success callback, fills the tab view,
 * starts a one-second timer and ends the loading. Network failures and ranking parse errors go to
 * FailNetwork, which closes the window on OK; UIPvPZone calls InitUI on close to bring the main
 * view back.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;

public class UIPvPPopup : UIPopupWindow {
	public UILabel pvpCoinLabel;
	public UIPvPZone pvpZone;
	public UIPvPUserInfo userView;
	public UILabel remainTimeLabel;
	public UIButton[] tabBtns;
	public UIBase[] tabViews;

	public UILabel weeklyResult;
	public UILabel weeklyPoint;

	public UIPvPRankingItem myRanking;
	public GameObject prefRankingItem;
	public UIScrollView rankingScrollView;
	public UIGrid rankingGrid;
	public UIPvPUserInfo rankingInfoPopup;

	public GameObject mainView;
	public GameObject pvpCoin;
	public UILabel remainPvPCoinTime;
	public UILabel rankingUpdateDesc;

	private PvPInfo pvpInfo;
	private bool _deckIsDirty = false;
	private DateTime deckUpDate;
	private bool deckIsDirty {
		get {
			string deckUploadDate = PlayerPrefs.GetString("DeckUploadDate", string.Empty);
			if(DateTime.TryParseExact(deckUploadDate, "yyyy/MM/dd HH:mm:ss", null, DateTimeStyles.None, out deckUpDate)) {
				if(deckUpDate < DateTime.Today) {
					_deckIsDirty = true;
				} else {
					_deckIsDirty = false;
				}
			}
			_deckIsDirty = true;
			return _deckIsDirty;
		}
		set {
			_deckIsDirty = value;
		}
	}
	/// <summary>
	/// Handle of the running RemainTimer coroutine; null means none runs, so RefreshUI starts at
	/// most one and OnClose stops and clears it.
	/// </summary>
	private IEnumerator remainTimer;
	/// <summary>
	/// Index into tabBtns and tabViews; -1 means no tab view is opened, only the shared header is
	/// refreshed.
	/// </summary>
	private int activeTabIdx;

	/// <summary>
	/// Starts true so the first OnOpen can decide: it stays true only with a current win streak,
	/// and the first tab-0 refresh then clears it and opens the match window. Once false, nothing
	/// in this class sets it true again.
	/// </summary>
	private bool skipMain = true;
	protected override void OnOpen() {
		base.OnOpen();
		pvpInfo = PvPManager.instance.GetPvPInfo();
		if(skipMain == true) {
			if(pvpInfo.currWinCount > 0) {
				skipMain = true;
			} else {
				skipMain = false;
			}
		}
		UIManager.instance.StartLoading();
		if(deckIsDirty) {
			pvpInfo.UpdatePvPCoin();
			NetworkManager.instance.UpdateMyDeck(InitUI, null);
		} else {
			InitUI();
		}
	}

	public void InitUI() {
		mainView.SetActive(true);
		activeTabIdx = 0;
		SelectTab(tabBtns[activeTabIdx]);
	}

	protected override void OnClose() {
		base.OnClose();
		if(remainTimer != null) {
			StopCoroutine(remainTimer);
			remainTimer = null;
		}
	}

	public void FailNetwork() {
		UIManager.instance.FinishLoading();
		UIMessagePopup popup = UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ServerFailure"));
		popup.SetOnOK(Close);
	}

	/// <summary>
	/// With no argument it refreshes only the shared parts, synchronously. A button not found in
	/// tabBtns leaves activeTabIdx unchanged.
	/// </summary>
	public void SelectTab(UIButton tab = null) {
		if(tab == null) {
			activeTabIdx = -1;
			RefreshUI();
		} else {
			for(int i = 0; i < tabBtns.Length; i++) {
				if(tabBtns[i] == tab) {
					activeTabIdx = i;
				}
			}
			switch(activeTabIdx) {
				case 0:
					NetworkManager.instance.GetPvPUserInfo(User.instance, RefreshUI, FailNetwork);
					break;
				case 1:
					NetworkManager.instance.GetWeeklyPvPRanking(User.instance, RefreshUI, FailNetwork);
					break;
				case 2:
					RefreshUI();
					break;
			}
		}
	}

	public void RefreshUI() {
		if(remainTimer == null) {
			remainTimer = RemainTimer();
			StartCoroutine(remainTimer);
		}

		pvpCoinLabel.text = pvpInfo.currPvPCoinCount.ToString() + "/" + pvpInfo.maxPvPCoinCount;
		switch(activeTabIdx) {
			case 0:
				tabViews[0].Open();
				userView.user = User.instance;
				weeklyResult.text = User.instance.pvpWeekWin.ToString() + LocalizationManager.instance.GetText("win")
					+ " " + User.instance.pvpWeekLose.ToString() + LocalizationManager.instance.GetText("lose");
				weeklyPoint.text = User.instance.pvpWeekScore.ToString() + LocalizationManager.instance.GetText("Point");

				if(skipMain) {
					skipMain = false;
					OpenPvPMatchPopup();
				}
				break;
			case 1:
				tabViews[1].Open();
				// Reads the response GetWeeklyPvPRanking stored in receiveData, so this case is
				// only valid as that request's callback.
				RefreshRanking(NetworkManager.instance.receiveData["data"]);
				break;
			case 2:
				tabViews[2].Open();
				break;
		}
		UIManager.instance.FinishLoading();
	}

	/// <summary>
	/// The first JSON entry matching the current user's id updates User.instance's weekly rank,
	/// score and class and feeds the pinned myRanking row; every other entry, duplicates included,
	/// becomes a grid row. The time shown comes from the first entry processed. Empty or null JSON
	/// leaves the grid untouched and shows "-".
	/// </summary>
	public void RefreshRanking(string rankingJson) {
		try {
			bool isFind = false;
			DateTime updateTime = DateTime.MinValue;
			if(!string.IsNullOrEmpty(rankingJson)) {
				LitJson.JsonData ranking = LitJson.JsonMapper.ToObject(rankingJson);
				bool isStatic = rankingScrollView.panel.widgetsAreStatic;
				rankingScrollView.panel.widgetsAreStatic = false;
				NGUITools.DestroyChildren(rankingGrid.transform);
				// Unity destroys objects at the end of the frame, so old rows are detached now to
				// keep them out of this frame's Reposition.
				rankingGrid.transform.DetachChildren();
				for(int i = 0; i < ranking.Count; i++) {
					if(ranking[i]["internaluserid"].ToString() == User.instance.userId && !isFind) {
						User.instance.pvpWeekRanking = int.Parse(ranking[i]["ranking"].ToString());
						User.instance.pvpWeekScore = int.Parse(ranking[i]["score"].ToString());
						User.instance.pvpWeekClass = int.Parse(ranking[i]["pvpclassid"].ToString());
						if(updateTime == DateTime.MinValue) {
							updateTime = DateTime.Parse(ranking[i]["updatedatetime"].ToString());
						}
						// isNotUpdated is set before user because the user setter reads it to
						// choose placeholders or real values.
						myRanking.isNotUpdated = false;
						myRanking.user = User.instance;
						isFind = true;
					} else {
						UIPvPRankingItem item = NGUITools.AddChild(rankingGrid.gameObject, prefRankingItem).GetComponent<UIPvPRankingItem>();
						User user = new User();
						user.userId = ranking[i]["internaluserid"].ToString();
						user.pvpWeekRanking = int.Parse(ranking[i]["ranking"].ToString());
						user.pvpWeekScore = int.Parse(ranking[i]["score"].ToString());
						user.pvpWeekClass = int.Parse(ranking[i]["pvpclassid"].ToString());
						if(updateTime == DateTime.MinValue) {
							updateTime = DateTime.Parse(ranking[i]["updatedatetime"].ToString());
						}
						user.nickName = ranking[i]["nickname"].ToString();
						user.userTotalScore = int.Parse(ranking[i]["userscore"].ToString());
						user.level = int.Parse(ranking[i]["userlevel"].ToString());
						item.user = user;
					}
				}
				rankingScrollView.ResetPosition();
				rankingGrid.Reposition();
				rankingScrollView.panel.widgetsAreStatic = isStatic;
				rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": " + updateTime.ToString("yyyy/MM/dd HH:mm");
			} else {
				rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": -";
			}
			if(!isFind) {
				myRanking.isNotUpdated = true;
				myRanking.user = User.instance;
			}
		} catch {
			FailNetwork();
		}
	}

	/// <summary>
	/// Each second it shows time left in the season, or blanks the label once the end has passed,
	/// and while a coin is in use swaps the coin icon for a countdown.
	/// </summary>
	private IEnumerator RemainTimer() {
		while(true) {
			DateTime pvpNow = PvPManager.instance.GetPvPTime();
			if(User.instance.pvpSeasonEndTime > pvpNow) {
				TimeSpan remainTime = User.instance.pvpSeasonEndTime - pvpNow;
				remainTimeLabel.text = LocalizationManager.instance.GetText("PvPEndTime") + " [FF6767]" + Commons.GetDateViewString(remainTime) + "[-]";
			} else {
				remainTimeLabel.text = string.Empty;
			}
			if(pvpInfo.isUsing) {
				if(pvpCoin.activeSelf) {
					pvpCoin.SetActive(false);
					remainPvPCoinTime.gameObject.SetActive(true);
				}
				TimeSpan remainTime = pvpInfo.remainTime;
				// Minutes and seconds as two digits each: 4 min 5 s gives "(04:05)".
				remainPvPCoinTime.text = "(" + remainTime.Minutes.ToString("D2") + ":" + remainTime.Seconds.ToString("D2") + ")";
			} else if(!pvpCoin.activeSelf) {
				pvpCoin.SetActive(true);
				remainPvPCoinTime.gameObject.SetActive(false);
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// A coin already in use opens the match window without spending another; otherwise one coin is
	/// spent, and a negative result means not enough coins.
	/// </summary>
	public void EnterPvPZone() {
		if(pvpInfo.isUsing) {
			OpenPvPMatchPopup();
		} else if(pvpInfo.UsePvPCoin(1) >= 0) {
			OpenPvPMatchPopup();
		} else {
			UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NeedPvPCoin"));
		}
	}

	public void OpenPvPMatchPopup() {
		SelectTab();
		pvpZone.Open();
	}

	/// <summary>
	/// isMyDeck is set before user because the UIPvPUserInfo user setter uses it to pick currBoard
	/// or pvpBoard.
	/// </summary>
	public void OpenRankingInfo(User user) {
		if(user.userId == User.instance.userId) {
			rankingInfoPopup.isMyDeck = true;
		} else {
			rankingInfoPopup.isMyDeck = false;
		}
		rankingInfoPopup.Open();
		rankingInfoPopup.user = user;
	}
}
