/*
 * Builds the weekly raid ranking from the response that NetworkManager stored for
 * GetWeekRaidRanking. When the response has a "data" array, each row becomes a ranking item in the
 * grid, except the current player's row, which instead updates User.instance and myRanking.
 * Otherwise single ranking fields update only the player. Any exception while reading shows a
 * server failure message.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// 레이드 랭킹.
/// </summary>
public class UIRaidRanking : UIBase {

	public UIScrollView scrollView;
	public UIGrid grid;
	public UIRaidRankingItem myRanking;	// 내 랭킹
	public GameObject prefRanking;		// 유저 랭킹
	public UILabel rankingUpdateDesc;
	
	protected override void OnOpen ()
	{
		base.OnOpen();

		#region 서버 완료 시 방식
		try{
			var data = string.Empty;
			DateTime updateDateTime = System.DateTime.MinValue;
			
			// Two response shapes are handled: a "data" list of rows, or the player's own fields
			// at the top level.
			if(NetworkManager.instance.receiveData.ContainsKey("data"))
			{
				data = NetworkManager.instance.receiveData["data"];
				
				bool isMyScoreUpdated = false;
				
				if(!string.IsNullOrEmpty(data))
				{
					var jsonData = JsonMapper.ToObject(data);
					// Static widgets would not be updated, so the flag is off while rows are added
					// and is restored afterward.
					bool isStatic = scrollView.panel.widgetsAreStatic;
					scrollView.panel.widgetsAreStatic = false;
					
					NGUITools.DestroyChildren(grid.transform);
					// Detaching the old rows right away keeps them out of Reposition.
					grid.transform.DetachChildren();
					
					for(int i = 0; i < jsonData.Count; i++)
					{
						// Only the first row matching the player fills myRanking and is kept out
						// of the grid. A later row with the same id is added as a normal entry.
						if(jsonData[i]["internaluserid"].ToString() == User.instance.userId && isMyScoreUpdated == false)
						{
							// 내 랭킹 정보만
							User.instance.raidWeekRanking = int.Parse(jsonData[i]["ranking"].ToString());
							User.instance.raidWeekScore = long.Parse(jsonData[i]["score"].ToString());
							User.instance.raidWeekClass = int.Parse(jsonData[i]["raidclassid"].ToString());
							// The update time shown comes from the first row read.
							if(updateDateTime == DateTime.MinValue)
								updateDateTime = DateTime.Parse(jsonData[i]["updatedatetime"].ToString());

							myRanking.isNotUpdated = false;
							myRanking.user = User.instance;
							isMyScoreUpdated = true;
						}
						else
						{
							UIRaidRankingItem item = NGUITools.AddChild(grid.gameObject, prefRanking).GetComponent<UIRaidRankingItem>();
							User user = new User();
							user.userId = jsonData[i]["internaluserid"].ToString();
							user.raidWeekRanking = int.Parse(jsonData[i]["ranking"].ToString());
							user.raidWeekScore = long.Parse(jsonData[i]["score"].ToString());
							user.raidWeekClass = int.Parse(jsonData[i]["raidclassid"].ToString());
							if(updateDateTime == DateTime.MinValue)
								updateDateTime = DateTime.Parse(jsonData[i]["updatedatetime"].ToString());
							
							user.nickName = jsonData[i]["nickname"].ToString();
							user.userTotalScore = int.Parse(jsonData[i]["userscore"].ToString());
							user.level = int.Parse(jsonData[i]["userlevel"].ToString());
							item.user = user;
						}
					}
					
					scrollView.ResetPosition();
					grid.Reposition();
					scrollView.panel.widgetsAreStatic = isStatic;

					//랭킹 갱신시간 수정
					rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": " + updateDateTime.ToString("yyyy/MM/dd HH:mm");

				}
				else // 등록된 랭킹이 없을 때
				{
					rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": -";
				}
				// If the player is not in the list, myRanking shows dashes instead of a rank and
				// score.
				if(isMyScoreUpdated == false)
				{
					myRanking.isNotUpdated = true;
					myRanking.user = User.instance;
				}
			}
			else
			{
				// This shape gives no score, so raidWeekScore is left as it was, and the update
				// time is parsed but not shown.
				User.instance.raidWeekRanking = int.Parse(NetworkManager.instance.receiveData["ranking"].ToString());
				User.instance.raidWeekClass = int.Parse(NetworkManager.instance.receiveData["raidclassid"].ToString());
				if(updateDateTime == DateTime.MinValue)
					updateDateTime = DateTime.Parse(NetworkManager.instance.receiveData["updatedatetime"].ToString());
				
				myRanking.isNotUpdated = false;
				myRanking.user = User.instance;
			}
			
			UIManager.instance.FinishLoading();
		}catch{FailNetwork();}
		#endregion

	}
	
	public void FailNetwork()
	{
		UIManager.instance.FinishLoading ();
		UIMessagePopup popup = UIManager.instance.OpenMessagePopup (LocalizationManager.instance.GetText ("ServerFailure"));
		// OK closes the enclosing raid popup, which must be an ancestor of this view.
		popup.SetOnOK (new EventDelegate.Callback (GetComponentInParent<UIRaidPopup>().Close));
	}
}
