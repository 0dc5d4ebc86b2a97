/*
 * Runs the match window: on open it hides the PvP main view, shows the player's card and loads an
 * opponent, either a fresh MatchDeck match or the stored opponentUserId, with ShowOpponentUser as
 * callback. A per-second coroutine shows the coin time left and closes the window once
 * pvpInfo.isUsing turns false; closing calls the main view's InitUI to restore it. Rematch draws a
 * new opponent while changes remain.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIPvPZone : UIPopupWindow {
	public UIPvPPopup pvpMainView;
	public UIPvPUserInfo myUserView;
	public UIPvPUserInfo opponentUserView;

	public UILabel winningCount;
	public UILabel remainCoinTime;
	public UILabel rematchCount;

	private bool isRematch;

	private PvPInfo pvpInfo;

	private IEnumerator pvpCoinTimer;

	protected override void OnOpen() {
		base.OnOpen();
		pvpInfo = PvPManager.instance.GetPvPInfo();
		pvpMainView.mainView.SetActive(false);
		myUserView.user = User.instance;
		UIManager.instance.StartLoading();
		isRematch = false;
		if(string.IsNullOrEmpty(pvpInfo.opponentUserId)) {
			NetworkManager.instance.MatchDeck(pvpInfo, ShowOpponentUser, FailNetwork);
		} else {
			User opponentUser = new User();
			opponentUser.userId = pvpInfo.opponentUserId;
			pvpInfo.opponentUser = opponentUser;
			NetworkManager.instance.GetPvPUserInfo(opponentUser, ShowOpponentUser, FailNetwork);
		}
		if(pvpInfo.currWinCount > 0) {
			winningCount.text = pvpInfo.currWinCount.ToString() + LocalizationManager.instance.GetText("Winning");
		} else {
			winningCount.text = string.Empty;
		}
		// Stopping an earlier timer keeps one countdown per open.
		if(pvpCoinTimer != null) StopCoroutine(pvpCoinTimer);
		pvpCoinTimer = PvPCoinTimer();
		StartCoroutine(pvpCoinTimer);
	}

	protected override void OnClose() {
		base.OnClose();
		pvpMainView.InitUI();
	}

	private IEnumerator PvPCoinTimer() {
		while(pvpInfo.isUsing) {
			TimeSpan remain = pvpInfo.remainTime;
			remainCoinTime.text = LocalizationManager.instance.GetText("PvPRemainTime")
				+ "\n" + remain.Minutes.ToString("D2") + ":" + remain.Seconds.ToString("D2");
			yield return new WaitForSeconds(1.0f);
		}
		Close();
	}

	public void ShowOpponentUser() {
		// An empty id means the opponent came from MatchDeck, and SetOpponentUser runs before
		// display.
		if(string.IsNullOrEmpty(pvpInfo.opponentUserId)) {
			pvpInfo.SetOpponentUser();
		}
		opponentUserView.user = pvpInfo.opponentUser;
		// SetChangeOpponent runs only for rematches, before the count is drawn as current/max.
		if(isRematch) {
			pvpInfo.SetChangeOpponent();
		}
		rematchCount.text = pvpInfo.currChangeCount.ToString() + "/" + pvpInfo.maxChangeCount;
		UIManager.instance.FinishLoading();
	}

	public void StartPvP() {
		// With no empty chest slot the player is warned, and OK starts the battle anyway.
		if(ItemManager.instance.GetEmptyChestSlot() == null) {
			UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("NoChestSlot"), ForceStartPvP);
		} else {
			PvPManager.instance.StartCurrentPvP();
		}
	}

	private void ForceStartPvP() {
		PvPManager.instance.StartCurrentPvP();
	}

	public void Rematch() {
		if(pvpInfo.currChangeCount > 0) {
			UIManager.instance.StartLoading();
			isRematch = true;
			NetworkManager.instance.MatchDeck(pvpInfo,ShowOpponentUser, FailNetwork);
		} else {
			UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotEnoughChange"));
		}
	}

	public void FailNetwork() {
		UIManager.instance.FinishLoading();
		UIMessagePopup popup = UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ServerFailure"));
		popup.SetOnOK(Close);
	}
}
