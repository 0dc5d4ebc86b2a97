/*
 * Runs a PvP simulation stage whose stage and player data come from PvPManager. OnInit fills the
 * two userInfos panels and sets three timers: the play timer ending in DrawStage, the alert timer,
 * and a playable timer calling NonplayableBoard. The match ends through DefeatTeam or DrawStage,
 * which set isFinished and the result, then call PvPManager.FinishCurrentPvP with Finish as the
 * callback. Finish closes loading, sets the main menu start tab to PvP and opens the finish panel.
 * Only DefeatTeam adds and applies rewards.
 */
using UnityEngine;

public class StageSimulationManager : StageManager
{
	/// <summary>
	/// Public and static so other code can refer to the playable timer by this ID instead of
	/// repeating the literal.
	/// </summary>
	public static string StagePlayableTimerID = "PlayableTimer";

	#region Properties
	/// <summary>
	/// OnInit puts the local user at index 0 and the opponent at index 1.
	/// </summary>
	public UIPvPUserInfo[] userInfos;

	public override string startRegionName
	{
		get
		{
			// Falls back to the base name when PvPManager has no PvP info; startName below does
			// the same for the opponent.
			PvPInfo info = PvPManager.instance.GetPvPInfo();
			if (info != null)
                return info.user.nickName;
			
            return base.startRegionName;
		}
	}

	public override string startName
	{
		get
		{
			PvPInfo info = PvPManager.instance.GetPvPInfo();
			if (info != null)
                return info.opponentUser.nickName;
			
            return base.startName;
		}
	}

	public override Stage currStage
	{
		get
		{ 
			// Lazy setup: an empty or null stageNo makes the first read call InitStage before
			// returning the stage.
			if(string.IsNullOrEmpty(PvPManager.instance.currStage.stageNo))
                PvPManager.instance.InitStage();

            return PvPManager.instance.currStage;
		}
		set { PvPManager.instance.currStage = value; }
	}
	#endregion


	#region Implements of Abstract/Virtual Methods
	public override void OnInit(bool isFirst = false)
	{
		userInfos[0].user = PvPManager.instance.GetPvPInfo().user;
		userInfos[1].user = PvPManager.instance.GetPvPInfo().opponentUser;

		EnemyController.instance.InitStage(currStage);
		// Counts up to maxPlayTime; reaching it ends the match as a draw through DrawStage.
		TimeManager.instance.InitTimer("StagePlayTime", TimerType.GameTimeIncrease, currStage.maxPlayTime, new EventDelegate(DrawStage), StageUIManager.realInstance.playTimeLabel);
		TimeManager.instance.InitTimer("StageAlertTime", TimerType.GameTimeIncrease, currStage.maxPlayTime - 10, new EventDelegate(StageUIManager.realInstance.AlertTimeOver));
        // Counts up to one stage frame, then NonplayableBoard stops mana generation on both
        // boards.
        TimeManager.instance.InitTimer(StagePlayableTimerID, TimerType.GameTimeIncrease, currStage.maxStageFrame, new EventDelegate(NonplayableBoard));
        UnitManager.instance.InitUnits(currStage);
		EffectManager.instance.RemoveAllEffect();

		StageUIManager.realInstance.InitStageUI(true);

		if (!isFirst)
			ReadyStage();
	}

	protected override void OnReady()
	{
		StartCoroutine(StageUIManager.realInstance.Ready());
	}

	protected override void OnStart()
	{
		StoryManager.instance.DoStageStartStory(currStage.stageNo);
		
		CreateMission(true);
		StageUIManager.realInstance.ShowUnitLevelList();
		
		InputEventHandler.instance.StartMotionListener();
		
		TimeManager.instance.StartTimer("StagePlayTime");
		TimeManager.instance.StartTimer("StageAlertTime");
		
		EnemyController.instance.StartStage();
	}
	
	protected override void OnPause()
	{
		InputEventHandler.instance.StopMotionListener();
		EnemyController.instance.PauseStage();
		
		TimeManager.instance.PauseAll(true);
	}
	
	protected override void OnResume()
	{
		TimeManager.instance.ResumeAll();
		InputEventHandler.instance.StartMotionListener();
		
		EnemyController.instance.ResumeStage();
	}
	
	protected override void OnGiveUp()
	{
		InputEventHandler.instance.StopMotionListener();
		EnemyController.instance.ExitStage();
		StageUIManager.realInstance.CloseSettingPopup();
		this.DefeatTeam(Team.Ally);
	}

    protected override bool OnChange(Stage nextStage) // 'nextStage' can be the same with currStage
    {
        // Reports success without changing stage or state.
        return true;
    }
	
	protected override void OnExit()
	{
		TimeManager.instance.ResumeAll();
	}

	public void DrawStage()
	{
		// No reFinish override here, so a draw never replaces a result already set by DefeatTeam.
		if (!isFinished)
		{
			isFinished = true;

			PauseStage();

			currState = StageState.Draw;

			// save user instance (must invoke after resource update)
			UIManager.instance.StartLoading();
			// A draw skips AddStageRewards and ApplyStageRewards and goes straight to PvPManager.
			PvPManager.instance.FinishCurrentPvP(currState, Finish);
		}
	}

    public override void DefeatTeam(Team team, bool reFinish = false)
    {
        if (!isFinished || reFinish)
        {
            isFinished = true;

            PauseStage();

            if (team == Team.Ally)
                currState = StageState.Failure;
            else
                currState = StageState.Success;

            // reward 적용 (시뮬레이션의 경우에도 이긴 사람 적용)
            AddStageRewards(currState);
            ApplyStageRewards();

            // save user instance (must invoke after resource update)
            UIManager.instance.StartLoading();
			PvPManager.instance.FinishCurrentPvP(currState, Finish);
        }
    }
	
	public void Finish()
	{
		UIManager.instance.FinishLoading();
		GAMEManager.instance.startTab = MainMenu.PvP;
		StageUIManager.realInstance.OpenFinishPanel();
	}
	
	public override int AddStageRewards(StageState result)
	{
		// On success every reward is applied as it is, without the board-part filtering
		// StageNormalManager uses; the count is returned for any result.
		base.AddStageRewards(result);
		
		// if result is success, update user info (stage progress, game resource, etc.)
		if (result == StageState.Success)
		{
			// apply reward
			for (int i = 0; i < rewardList.Count; i++)
			{
				rewardList[i].ApplyItem();
			}
		}

        return rewardList.Count;
    }
	
	public override int ChangeTalkState(int currTalkState)
	{
		// note: 'IsTimeOver()' may not expected value cuz of latency of timer logic
		if (currTalkState == 0)
		{
			if (TimeManager.instance.GetRemainTime("StagePlayTime") <= 60)
				currTalkState++;
		}
		else if (currTalkState == 1)
		{
			if (TimeManager.instance.GetRemainTime("StagePlayTime") <= 30)
				currTalkState++;
		}
		else if (currTalkState == 2)
		{
			if (TimeManager.instance.GetRemainTime("StagePlayTime") <= 0)
				currTalkState++;
		}
		
		return currTalkState;
	}

    public void NonplayableBoard()
    {
        // Both the player's board and the enemy board lose mana generation, followed by a blue
        // alert with duration argument 2.
        UIBoard.instance.disableManaGen = true;
        BoardEnemyController.bInstance.enemyBoard.disableManaGen = true;
        UIBattleMap.instance.PlayAlertEffect(LocalizationManager.instance.GetText("FreezedMana"), 2f, Color.blue);
    }
	#endregion
}
