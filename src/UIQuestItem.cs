/*
 * Shows one quest row. Setting quest restarts a coroutine that fills in the type label,
 * description and reward icons once. It then redraws the progress and state every half second.
 * Complete finishes the quest, rebuilds the quest list and opens the reward popup.
 */
using UnityEngine;
using System.Collections;

public class UIQuestItem : MonoBehaviour {

	private Quest _quest;
	public Quest quest
	{
		set
		{
			_quest = value;
			// Every assignment redraws the row, even when the same quest is assigned again.
			RefreshQuest();
		}
		get
		{
			return _quest;
		}
	}

	public UISprite bgImage;				// 미션 배경색
	public UILabel type;					// 미션 종류
	public UILabel desc;					// 미션 목표
	public UILabel currStateLabel;			// 미션 상태(숫자)
	public UISprite currStateImg;			// 미션 상태(체크표시)

	public GameObject completeLayer;		// 완료된 미션 레이어
	public GameObject completeBtn;			// 완료하기 버튼

	public GameObject[] rewardViews;		// 보상 목록

	private IEnumerator refresher;


	// 미션 완료
	public void Complete()
	{
		MainUIManager.realInstance.WaitPopup(2f);
		// The rewards are read before SetComplete changes the quest's state.
		var rewardList = quest.GetRewardList();

		var unlockedList = quest.SetComplete(); // 완료된 미션 리스트 받아옴

		MainUIManager.realInstance.questPanel.InitQuestList(); // 퀘스트 리스트 초기화
		MainUIManager.realInstance.OpenQuestResultPopup(rewardList, 0.5f); // 보상 출력
		MainUIManager.realInstance.InitMainView();
	}

	public void RefreshQuest()
	{
		// Stops the running loop first, so that two loops never write to the same widgets.
		if(refresher != null)
			StopCoroutine(refresher);

		refresher = QuestRefresh();
		StartCoroutine(refresher);
	}

	void OnDestroy()
	{
		// Stops the endless refresh loop when the row is destroyed.
		if(refresher != null)
			StopCoroutine(refresher);
	}

	IEnumerator QuestRefresh()
	{
		if(quest is Achievement)
		{
			type.text = LocalizationManager.instance.GetText("Achievement");
		}
		else if(quest.interval == TimeInterval.Day)
		{
			type.text = LocalizationManager.instance.GetText("Daily");
		}
		else if(quest.interval == TimeInterval.Week)
		{
			type.text = LocalizationManager.instance.GetText("Weekly");
		}
		else if(quest.interval == TimeInterval.Month)
		{
			type.text = LocalizationManager.instance.GetText("Monthly");
		}

		desc.text = quest.name;

		// quest.rewards needs at least as many entries as rewardViews; a null entry hides that
		// reward slot.
		for(int i = 0; i < rewardViews.Length; i++)
		{
			if(quest.rewards[i] != null)
			{
				rewardViews[i].SetActive(true);
				// The old icon is removed before a new one is added, so refreshing again does not
				// stack icons.
				NGUITools.DestroyChildren(rewardViews[i].transform);
				UIItem _uiitem = quest.rewards[i].Show(Vector3.zero, rewardViews[i].transform, 0.66f, 1f);
				_uiitem.showName = false;
			}
			else
			{
				rewardViews[i].SetActive(false);
			}
		}
		// The loop has no exit; it ends only through StopCoroutine or when the object is
		// destroyed.
		while(true)
		{
			currStateLabel.text = quest.currClearedCount.ToString() + "/" + quest.clearCount.ToString();

			if (quest.currState == QuestState.Active) // 모험중
			{
				bgImage.spriteName = "mission_ing_back";
				currStateImg.color = Color.white;
				completeLayer.SetActive(false);
				completeBtn.SetActive(false);
			}
			else if (quest.currState == QuestState.Completable) // 미션완료
			{
				bgImage.spriteName = "mission_clear_back";
				completeLayer.SetActive(false);
				completeBtn.SetActive(true);
			}
			else if(quest.currState == QuestState.Complete) // 완료함
			{
				bgImage.spriteName = "mission_done_back";
				currStateImg.color = new Color32(19, 32, 40, 255);
				completeLayer.SetActive(true);
				completeBtn.SetActive(false);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
