/*
 * Runs a timed dungeon stage whose data lives in GAMEManager's currDungeon. OnInit sets a
 * decreasing play timer that calls FinishStage when it runs out. OnStart also starts CheckFinish,
 * which polls and calls FinishStage early once the last enemy frame has passed and no enemy units
 * remain. FinishStage marks the stage finished and runs FinishPhase, a slow-motion zoom-out that
 * ends in DefeatTeam with reFin true. DefeatTeam records Success whatever team it is given,
 * including from give-up, then handles quests, rewards and the finish panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StagePiggyManager : StageManager
{
	/// <summary>
	/// Holds the running CheckFinish coroutine so a repeated OnStart can stop it before starting a
	/// new one, leaving at most one poller.
	/// </summary>
	private IEnumerator finishChecker;
	/// <summary>
	/// Mirrors DefeatTeam's reFin argument during that call and is reset to false after the guarded
	/// block.
	/// </summary>
	private bool refinish;

	#region Properties
	/// <summary>
	/// Reads and writes GAMEManager.instance.currDungeon, so OnChange's assignment replaces the
	/// dungeon there too.
	/// </summary>
	public override Stage currStage
	{
		get { return GAMEManager.instance.currDungeon; }
		set { GAMEManager.instance.currDungeon = value; }
	}
	#endregion


	#region Implements of Abstract/Virtual Methods
	public override void OnInit(bool isFirst = false)
	{
		EnemyController.instance.InitStage(currStage);
		TimeManager.instance.InitTimer("StagePlayTime", TimerType.GameTimeDecrease, currStage.maxPlayTime, new EventDelegate(FinishStage), StageUIManager.realInstance.playTimeLabel);
		TimeManager.instance.InitTimer("StageAlertTime", TimerType.GameTimeIncrease, currStage.maxPlayTime - 10, new EventDelegate(StageUIManager.realInstance.AlertTimeOver));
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

		// add enemy checker coroutine
		if (finishChecker != null)
			StopCoroutine(finishChecker);
		finishChecker = CheckFinish();
		StartCoroutine(finishChecker);
	}

	private IEnumerator CheckFinish()
	{
		// The loop ends by itself once any state other than Play or Pause is set.
		while (currState == StageState.Play || currState == StageState.Pause)
		{
			float playTime = TimeManager.instance.GetPassedTime("StagePlayTime");
			// Checks only in the last stretch, when remaining time is under one stage frame:
			// maxPlayTime 180, maxStageFrame 60, 130 passed gives 50 left, which passes.
			if (currStage.maxPlayTime - playTime < currStage.maxStageFrame)
			{
				// Position inside the current frame cycle: 130 % 60 = 10, which must exceed
				// GetLastFrameTime's value before the enemy count is checked.
				playTime = playTime % currStage.maxStageFrame;
				float lastEnemyTime = EnemyController.instance.GetLastFrameTime();
				if (playTime > lastEnemyTime && UnitManager.instance.GetUnitList(new Team[1] { Team.Enemy }).Count == 0)
				{
					FinishStage();
					yield break;
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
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
		this.DefeatTeam(Team.Ally);
	}

	protected override bool OnChange(Stage nextStage)
	{
		currState = StageState.Change;

		// remove mission and do change stage
		UIMission.RemoveMission();
		UIBoard.instance.StopBoard();
		EffectManager.instance.RemoveAllEffect();
		PauseStage();
		currStage = nextStage;
		StartCoroutine(StageUIManager.realInstance.ChangeMap(nextStage.bgObjectName, nextStage.bgOffset));
		return true;
	}

	protected override void OnExit()
	{
		TimeManager.instance.ResumeAll();
	}

	public override void DefeatTeam(Team team, bool reFin = false)
	{
		refinish = reFin;
		if (!isFinished || refinish)
		{
			isFinished = true;

			TimeManager.instance.RemoveTimer("StagePlayTime");
			TimeManager.instance.RemoveTimer("StageAlertTime");
			StageUIManager.realInstance.CloseSettingPopup();
			PauseStage();

			currState = StageState.Success;

			if (StoryManager.instance.DoStageClearStory(currStage.stageNo))
				return;
			
			QuestManager.instance.AchieveStageQuest(currStage, currState, killedMonsterList);

			// No AddStageRewards call here; the accumulated rewardList is only passed through
			// SoftSimplifyItems before being applied.
			rewardList = ItemManager.instance.SoftSimplifyItems(rewardList, true);
			ApplyStageRewards(); // invoke save user and board data. if disconnected, goto offline mode
			
			StageUIManager.realInstance.OpenFinishPanel();
		}
		refinish = false;
	}

	public void FinishStage()
	{
		if (isFinished == false)
		{
			// Set before FinishPhase starts, so FinishPhase must pass reFin true or DefeatTeam
			// would skip everything.
			isFinished = true;

			StartCoroutine(FinishPhase());
		}
	}

	private IEnumerator FinishPhase()
	{
		TimeManager.instance.ModifyTimeScale(0.3f);
		yield return new WaitForSeconds(1.0f);
		StageUIManager.realInstance.ZoomOutMap(0.5f, UIBattleMap.instance.minZoom);
		// Real-time wait, so it lasts 0.5 s whatever the time scale is at this point.
		yield return new WaitForSecondsRealtime(0.5f);
		TimeManager.instance.RestoreTimeScale();
		DefeatTeam(Team.Enemy, true);
	}

	public override int ChangeTalkState(int currTalkState)
	{
		// note: 'IsTimeOver()' may not expected value cuz of latency of timer logic
		if (currTalkState == 0 && TimeManager.instance.GetRemainTime("StagePlayTime") <= 20)
				currTalkState++;
		return currTalkState;
	}
	#endregion
}
