/*
 * Result popup opened when a stage ends. It pauses time, picks the success, failure or draw title,
 * gives the stage's total experience to the current board, lists the rewards and sets the restart
 * and next buttons. Opening during Play counts as giving up. Closing clears StageManager's reward
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFinishStage : UIPopupWindow {
	public GameObject[] finishTitle;
	public GameObject restartBtn;
	public GameObject nextBtn;

	public GameObject reward;
	public GameObject prefRewardItem;
	public UIGrid rewardGrid;
	public UIScrollView rewardScroll;
	public List<Transform> rewardItems;
	protected List<GameObject> showedRewards = new List<GameObject>();

	public GameObject tipMessage;

	public UILabel finalExp;
	public UILabel boardName;
	public UILabel boardLevel;
	public UIExpBar boardExp;
	public GameObject levelUpMsg;
	public GameObject failureMsg;

	public GameObject prefLevelUpPanel;

	private bool isLastStage;

	protected override void OnOpen () {
		base.OnOpen();
		TimeManager.instance.PauseAll(true);
		for(int i = 0; i < finishTitle.Length; i++) {
			finishTitle[i].SetActive(false);
		}
		if(StageManager.instance.currState == StageState.Success) {
			finishTitle[0].SetActive(true);
			ShowRewards(StageState.Success);

			// 1-based position of the stage within its region: with startStageOrder 11, stageOrder
			// 15 and stageCount 5, (4 % 5) + 1 = 5, the last stage.
			int ordinal = (StageManager.instance.currStage.stageOrder - StageManager.instance.currStage.region.startStageOrder) % StageManager.instance.currStage.region.stageCount + 1;
			isLastStage = (ordinal == StageManager.instance.currStage.region.stageCount);

			if(isLastStage) {
				if(restartBtn != null) restartBtn.SetActive(true);
				if(nextBtn != null) nextBtn.SetActive(false);
			}
			else {
				if(restartBtn != null) restartBtn.SetActive(true);
				if(nextBtn != null) nextBtn.SetActive(true);
			}
		
			SoundManager.instance.PlayBGSound("StageClearBackground");
		}
		else {
			finishTitle[1].SetActive(true);
			// Reaching here while still in Play switches the state to GiveUp and hides the failure
			// message.
			if(StageManager.instance.currState == StageState.Play) {
				StageManager.instance.currState = StageState.GiveUp;
				failureMsg.SetActive(false);
			}
			else if(StageManager.instance.currState == StageState.Draw) {
				finishTitle[1].SetActive(false);
				finishTitle[2].SetActive(true);
			}
			else {
				failureMsg.SetActive(true);
			}
			ShowRewards(StageManager.instance.currState);

			if(restartBtn != null) restartBtn.SetActive(true);
			if(nextBtn != null) nextBtn.SetActive(false);

			SoundManager.instance.PlayBGSound("StageFailBackground");
		}

		// Difficulty 3 stages never offer a restart.
		if(StageManager.instance.currStage.difficulty == 3) {
			if(restartBtn != null) restartBtn.SetActive(false);
		}

		StoryManager.instance.DoStageFinishStory(StageManager.instance.currState);
	}
	protected override void OnClose() {
		base.OnClose();
		StageManager.instance.rewardList.Clear();
	}
	protected virtual void ShowRewards(StageState state) {
		if(state == StageState.Success) {
			reward.SetActive(true);
			rewardScroll.gameObject.SetActive(true);
			tipMessage.SetActive(false);
		}
		else {
			reward.SetActive(false);
			rewardScroll.gameObject.SetActive(false);
			tipMessage.SetActive(true);
		}
		finalExp.text = StageManager.instance.totalExp.ToString("F0");
		// Level and slot count are captured before AddExp so the gain can be shown.
		int preLv = Board.currBoard.level;
		int preSlot = Board.currBoard.availableCoin;
		Board.currBoard.AddExp(StageManager.instance.totalExp);
		boardName.text = Board.currBoard.boardName;
		boardLevel.text = "Lv." + Board.currBoard.level;
		boardExp.Init(Board.currBoard.maxExp, Board.currBoard.currExp, 0);

		if(preLv < Board.currBoard.level) {
			levelUpMsg.SetActive(true);
			UIBoardLevelPopup popup = Instantiate(prefLevelUpPanel, transform, false).GetComponent<UIBoardLevelPopup>();
			popup.board = Board.currBoard;
			// Slots gained by this level-up, such as 4 - 3 = 1.
			popup.addSlot = Board.currBoard.availableCoin - preSlot;
			popup.Open();
		}
		else {
			levelUpMsg.SetActive(false);
		}
		// Drops the rewards shown last time and trims the holders back to the first 8.
		for(int i = 0; i < showedRewards.Count; i++) {
			Destroy(showedRewards[i]);
		}
		for(int i = rewardItems.Count - 1; i >= 8; i--) {
			Destroy(rewardItems[i].gameObject);
			rewardItems.RemoveAt(i);
		}

		List<Item> items = StageManager.instance.rewardList;
		int cnt = 0;
		for(int i = 0; i < items.Count; i++) {
			// Each applied item gets a holder, and new holders are created past the existing ones;
			// each unapplied item opens a chest message popup instead.
			if(items[i].isApplied) {
				if(cnt >= rewardItems.Count) {
					GameObject newItem = Instantiate(prefRewardItem, rewardGrid.transform);
					rewardItems.Add(newItem.transform);
				}

				UIItem ui = items[i].Show(Vector3.zero, rewardItems[cnt], 0.75f);
				ui.showName = false;
				showedRewards.Add(ui.gameObject);
				cnt++;
			}
			else {
				UIMessagePopup mp = UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("ChestMessage2"), GoToInventory);
				mp.buttonLabels[0].text = LocalizationManager.instance.GetText("ChestList");
				mp.buttonLabels[1].text = LocalizationManager.instance.GetText("Close");
			}
		}
		rewardScroll.enabled = true;
		rewardGrid.Reposition();
		rewardScroll.ResetPosition();

		// Scrolling stays enabled only with more than 8 rewards.
		if(cnt <= 8) {
			rewardScroll.enabled = false;
		}
	}
	public void GoToNextStage() {
		if(StageManager.instance.ChangeNextStage()) {
			Close();
		}
	}
	public void GoToInventory() {
		GAMEManager.instance.startTab = MainMenu.Inven;
		StageManager.instance.ExitStage();
	}
	public virtual void RestartStage() {
		if(StageManager.instance.ChangeStage(StageManager.instance.currStage.stageNo)) {
			Close();
		}
	}
	public void ExitStage() {
		// After a difficulty 3 success that is not the region's last stage, leaving needs a
		// confirmation first.
		if(StageManager.instance.currStage.difficulty == 3 && StageManager.instance.currState == StageState.Success && !isLastStage) {
			UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("ConfirmExitStage"), ForcedExitStage);
		}
		else {
			StageManager.instance.ExitStage();
		}
	}
	public void ForcedExitStage() {
		StageManager.instance.ExitStage();
	}
}
