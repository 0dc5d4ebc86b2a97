/*
 * Quest popup with two tabs: daily quests (tab 0) and achievements (tab 1). Opening the popup or
 * switching tabs rebuilds questGrid for the current tabNo. SetNew shows the main new-mark and
 * lights each tab's mark only when QuestManager reports completable entries for that tab.
 */
using UnityEngine;

/// <summary>
/// Ui quest popup.
/// 퀘스트 팝업 베이스 클래스
/// </summary>

public class UIQuestPopup : UIPopupWindow {

	public GameObject questNewMark;
	public UIQuestGrid questGrid;
	public UIToggle[] tabButtons;
	public GameObject[] tabNewMarks;
	public int tabNo = 0;	// 0 : 일간퀘스트, 1 : 업적


	protected override void OnOpen ()
	{
		base.OnOpen ();
		InitQuestList ();
	}

	// 퀘스트 초기화 呼び出すのは番号のみ

	public void InitQuestList()	// MainUIManager.cs
	{
		questGrid.InitGridList (tabNo);
	}

	//一般ミッション / 業積 トグル　スプライト 

	public void SetDailyQuest()
	{
		// The toggle, tabNo and the rebuild stay in step, so the grid matches the selected tab.
		tabButtons [0].value = true;
		tabNo = 0;
		InitQuestList ();
	}

	public void SetAchievement()
	{
		tabButtons [1].value = true;
		tabNo = 1;
		InitQuestList ();
	}

	public void SetNew (bool isNew)
	{
		questNewMark.SetActive (isNew);

		if (isNew)
		{
			// Tab 0 counts only the daily interval.
			if (QuestManager.instance.GetCompletableQuestCount (TimeInterval.Day) > 0)
				tabNewMarks [0].SetActive (true);
			else
				tabNewMarks[0].SetActive (false);
			
			if (QuestManager.instance.GetCompletableAchievementCount () > 0)
				tabNewMarks [1].SetActive (true);
			else
				tabNewMarks [1].SetActive (false);
		}
		else
		{
			for (int i = 0; i < tabNewMarks.Length; i++)
			{
				tabNewMarks [i].SetActive (false);
			}
		}
	}
}
