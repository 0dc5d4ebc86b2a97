/*
 * Raid popup. OnOpen shows loading and requests raid info. On success, InitUI picks the boss stage
 * from Region2100 for the current raid type, starts the season countdown and calls ShowMain, which
 * fills the boss panel and ends loading. On failure, FailNetwork shows an error whose OK closes
 * the popup. The ranking and start actions follow the same loading-then-callback pattern.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Ui raid popup.
/// </summary>
public class UIRaidPopup : UIPopupWindow {

	public UIBase mainView;
	public UIBase rankingView;
	public UIBase rewardView;

	public ElementType currRaidType;	// 최신 종족 돌려줌
	public Stage raidStage;				// 최신 스테이지 돌려줌

	public UILabel remainTimeLabel;		// 남은 시간
	public UILabel raidName;			// 레이드 보스 이름
	public UILabel raidDesc;			// 레이드 보스 설명
	public UISprite raidElement;		// 보스 속성 아이콘
	public UILabel elemTypeName;		// 속성 타입
	public UISprite elemType;			// 속성 타입 아이콘
	public UILabel trialCount;			// 도전 횟수
	public UILabel raidWeekScore;		// 주간 순위 포인트

	public UIRaidUserInfo rankingInfoPopup;	// 상세 보기(기타 유저)

	private IEnumerator remainTimer;	// 레이드 잔여 시간
	
	protected override void OnOpen ()
	{
		base.OnOpen ();
		UIManager.instance.StartLoading ();
		NetworkManager.instance.GetRaidInfo (User.instance, new EventDelegate.Callback (InitUI), new EventDelegate.Callback (FailNetwork));
		// 레이드 서버에서 받은 정보 초기화
	}
	
	// 초기화 진행
	private void InitUI()
	{

		currRaidType = PvPManager.instance.currRaidType;

		var region2100 = GAMEManager.instance.GetRegion ("Region2100");
		// Raid types start at 1 while stage indexes start at 0, so type 1 maps to stages[0]. If
		// the index is out of range, raidStage keeps its earlier value.
		int raidType = ((int)currRaidType - 1);

		if(raidType < region2100.stageCount)
			raidStage = DataManager.instance.GetStage (region2100.stages [raidType]);
		
		User.instance.InitDungeonCount ("Region2100");
		
		// Only one countdown runs at a time; OnClose stops it and clears the field, so reopening
		// starts a new one.
		if (remainTimer == null)
		{
			remainTimer = RemainTimer ();
			StartCoroutine (remainTimer);
		}

		ShowMain ();
	}
	
	protected override void OnClose ()
	{
		base.OnClose ();
		if (remainTimer != null)
		{
			StopCoroutine (remainTimer);
			remainTimer = null;
		}
	}
	
	// 레이드 몬스터 정보
	public void ShowMain()
	{
		
		// Ends the loading screen that OnOpen started.
		mainView.Open ();
		// 보스 정보 초기화
		Unit boss = DataManager.instance.GetUnit (raidStage.bossNo);
		
		raidName.text = raidStage.stageName; // 보스명
		raidDesc.text = boss.description; // 보스 설명
		raidElement.spriteName = Commons.GetElementTypeSpriteName(boss.type); // 보스 종족 체크
		
		ElementType _type = Commons.GetAdvantageElementType (boss.type);
		elemTypeName.text = LocalizationManager.instance.GetText (_type.ToString());
		elemType.spriteName = Commons.GetElementTypeSpriteName (_type);
		// 보스 우위종족 체크
		trialCount.text = "(" + (PvPManager.instance.maxRaidCount - PvPManager.instance.currRaidCount) + " / " + PvPManager.instance.maxRaidCount + ")";
		raidWeekScore.text = User.instance.raidWeekScore.ToString ();
		UIManager.instance.FinishLoading();
	}
	
	// [랭킹]
	public void ShowRanking()
	{
		UIManager.instance.StartLoading ();
		// The ranking view is opened only after the server responds, because its OnOpen reads the
		// received data.
		NetworkManager.instance.GetWeekRaidRanking (User.instance, new EventDelegate.Callback (rankingView.Open), new EventDelegate.Callback (FailNetwork));
	}
	
	// [보상]
	public void ShowRewards()
	{
		rewardView.Open ();
	}
	
	private IEnumerator RemainTimer()
	{
		while(true)
		{
			DateTime raidNow = PvPManager.instance.GetRaidTime();
			// Once the season end time has passed, the label is blank.
			if(User.instance.raidSeasonEndTime > raidNow)
			{
				TimeSpan remainTime = User.instance.raidSeasonEndTime - raidNow;
				remainTimeLabel.text = LocalizationManager.instance.GetText("RaidEndTime") + " [FF6767]" + Commons.GetDateViewString(remainTime) + "[-]";
			}
			else
			{
				remainTimeLabel.text = string.Empty;
			}

			yield return new WaitForSeconds(1);
		}
	}
	
	public void StartRaid()
	{
		// raidStage must already be set by InitUI. The try count is checked before any network
		// call is made.
		if(!string.IsNullOrEmpty(raidStage.stageNo))
		{
			if (PvPManager.instance.currRaidCount < PvPManager.instance.maxRaidCount) {
				GAMEManager.instance.currDungeon = raidStage;
				UIManager.instance.StartLoading ();
				NetworkManager.instance.StartRaid (User.instance, new EventDelegate.Callback (GAMEManager.instance.OnStartRaid), new EventDelegate.Callback (FailNetwork));
			} else {
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ExceedTrialCount"));
			}
		}
	}
	
	public void OpenRankingInfo(User user)
	{
		rankingInfoPopup.Open ();
		// The user is assigned after Open.
		rankingInfoPopup.user = user;
	}
	
	public void FailNetwork()
	{
		UIManager.instance.FinishLoading ();
		UIMessagePopup popup = UIManager.instance.OpenMessagePopup (LocalizationManager.instance.GetText ("ServerFailure"));
		// OK closes the whole raid popup, not just the message.
		popup.SetOnOK (new EventDelegate.Callback (Close));
	}
}
