/*
 * Lists the daily and weekly reward tiers from PvPManager in two scroll grids and shows the
 * player's own reward count. While isInit is unset, each OnEnable rebuilds both grids through
 * SetRewardGrid, which clears a grid, adds one UIPvPRewardItem per PvPClass and lays it out again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPvPRewards : UIBase {
	public GameObject prefWinningReward;
	public GameObject prefRankReward;
	public UIScrollView winningScroll;
	public UIGrid winningGrid;
	public UIScrollView rankScroll;
	public UIGrid rankGrid;
	public UILabel myReward;

	private bool isInit;

	private void OnEnable() {
		if(!isInit) {
			List<PvPClass> winningList = PvPManager.instance.GetDailyRewardList();
			SetRewardGrid(winningScroll, winningGrid, winningList, prefWinningReward);
			List<PvPClass> rankList = PvPManager.instance.GetWeeklyRewardList();
			SetRewardGrid(rankScroll, rankGrid, rankList, prefRankReward);
		}
		// With no PvP games this week the label shows "-" instead of the reward count for the
		// player's weekly class.
		if(PvPManager.instance.GetPvPInfo().user.pvpWeekGameCount > 0) {
			myReward.text = PvPManager.instance.GetRewardCount(User.instance.pvpWeekClass).ToString();
		} else {
			myReward.text = "-";
		}
	}

	private void SetRewardGrid(UIScrollView scrollView, UIGrid grid, List<PvPClass> rewardList, GameObject prefab) {
		NGUITools.DestroyChildren(grid.transform);
		grid.transform.DetachChildren();
		bool isStatic = scrollView.panel.widgetsAreStatic;
		scrollView.panel.widgetsAreStatic = false;
		for(int i = 0; i < rewardList.Count; i++) {
			UIPvPRewardItem item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<UIPvPRewardItem>();
			item.pvpRewardClass = rewardList[i];
		}
		grid.Reposition();
		scrollView.ResetPosition();
		scrollView.panel.widgetsAreStatic = isStatic;
	}
}
