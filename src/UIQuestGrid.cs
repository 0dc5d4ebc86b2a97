/*
 * Fills a scrollable grid with quest items: InitGridList clears the grid, then loads daily quests
 * for tab 0 or achievements for tab 1, and leaves it empty for other tabs. Each list is ordered by
 * state, Deactive entries are skipped, and scrolling is enabled only when more than five items are
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuestGrid : MonoBehaviour {
	private UIGrid grid;
	private UIPanel panel;
	private UIScrollView scrollView;

	public GameObject prefItem;

	private void Awake() {
		grid = gameObject.GetComponent<UIGrid>();
		panel = NGUITools.FindInParents<UIPanel>(gameObject);
		scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	public void InitGridList(int tabNo) {
		ClearGridItems();
		if(tabNo == 0) {
			GetDailyQuestList();
		} else if(tabNo == 1) {
			GetAchievementList();
		}
	}

	public void GetDailyQuestList() {
		bool isSatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		List<Quest> questList = QuestManager.instance.GetQuestList(TimeInterval.Day);
		questList = SortQuests(questList);
		int count = 0;
		for(int i = 0; i < questList.Count; i++) {
			if(questList[i].currState == QuestState.Deactive) continue;
			UIQuestItem item = NGUITools.AddChild(gameObject, prefItem).GetComponent<UIQuestItem>();
			item.quest = questList[i];
			count++;
		}
		grid.Reposition();
		scrollView.ResetPosition();
		// Five items keep scrolling off; six turn it on.
		if(count > 5) scrollView.enabled = true;
		else scrollView.enabled = false;
		panel.widgetsAreStatic = isSatic;
	}

	public void GetAchievementList() {
		bool isSatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		List<Achievement> achvList = QuestManager.instance.GetAchievementList();
		achvList = SortAchievements(achvList);
		int count = 0;
		for(int i = 0; i < achvList.Count; i++) {
			if(achvList[i].currState == QuestState.Deactive) continue;
			UIQuestItem item = NGUITools.AddChild(gameObject, prefItem).GetComponent<UIQuestItem>();
			item.quest = achvList[i];
			count++;
		}
		grid.Reposition();
		scrollView.ResetPosition();
		if(count > 5) scrollView.enabled = true;
		else scrollView.enabled = false;
		panel.widgetsAreStatic = isSatic;
	}

	public void ClearGridItems() {
		// Components are cached here too, so clearing works if it runs before Awake.
		if(grid == null) {
			grid = gameObject.GetComponent<UIGrid>();
			panel = NGUITools.FindInParents<UIPanel>(gameObject);
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		}
		NGUITools.DestroyChildren(grid.transform);
		grid.transform.DetachChildren();
	}

	/// <summary>
	/// Groups entries by currState in enum order from Deactive to Lock, keeping input order within
	/// each state; a state outside that range drops the entry.
	/// </summary>
	private List<Achievement> SortAchievements(List<Achievement> achvList) {
		List<Achievement> sortList = new List<Achievement>();
		for(QuestState state = QuestState.Deactive; state <= QuestState.Lock; state++) {
			for(int i = 0; i < achvList.Count; i++) {
				if(achvList[i].currState == state) sortList.Add(achvList[i]);
			}
		}
		return sortList;
	}

	/// <summary>
	/// Same ordering as SortAchievements, applied to daily quests.
	/// </summary>
	private List<Quest> SortQuests(List<Quest> questList) {
		List<Quest> sortList = new List<Quest>();
		for(QuestState state = QuestState.Deactive; state <= QuestState.Lock; state++) {
			for(int i = 0; i < questList.Count; i++) {
				if(questList[i].currState == state) sortList.Add(questList[i]);
			}
		}
		return sortList;
	}
}
