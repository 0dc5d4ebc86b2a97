/*
 * Raid reward tab. On open it fills the grid with one row for each weekly reward class from
 * PvPManager. It shows the reward count for the player's raid class, or a dash when the player has
 * no weekly score.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRaidReward : UIBase {

	public GameObject prefRankReward;	// 보상 랭킹아이템 프리펩
	public UIScrollView scrollView;
	public UIGrid grid;
	public UILabel myReward; // 보상 확인

	private bool isInit = false;
	
	protected override void OnOpen ()
	{
		base.OnOpen ();
		
		if (isInit == false)
		{
			var pvpRewardList = PvPManager.instance.GetWeeklyRewardList ();
			SetRewardGrid (pvpRewardList);
		}
		// A weekly score of zero or below shows "-" instead of a reward count.
		if (User.instance.raidWeekScore > 0) {
			myReward.text = PvPManager.instance.GetRewardCount(User.instance.raidWeekClass).ToString();
		} else {
			myReward.text = "-";
		}
	}
	
	private void SetRewardGrid(List<PvPClass> rewardList)
	{
		NGUITools.DestroyChildren (grid.transform);
		grid.transform.DetachChildren ();
		// The panel's static flag is read here and written back after the grid is rebuilt.
		var isStatic = scrollView.panel.widgetsAreStatic;
		
		for(int i = 0; i < rewardList.Count; i ++)
		{
			var rewardItem = NGUITools.AddChild (grid.gameObject, prefRankReward).GetComponent<UIPvPRewardItem> ();
			rewardItem.pvpRewardClass = rewardList[i];
		}

		grid.Reposition ();
		scrollView.ResetPosition ();
		scrollView.panel.widgetsAreStatic = isStatic;
	}
}
