/*
 * Runs a raid dungeon where the player places an allied portal on the battle map and may move it
 * again after a cooldown. OnStart launches SetPortalLocation, which pauses timers for the first
 * placement, enables map selection and repeats a prompt until OnLocatePortal sets relocateDelay.
 * OnLocatePortal creates or revives the portal at the chosen spot and starts RelocateDelay, which
 * counts down relocateCooltime, clears relocateDelay and reopens selection without pausing.
 * DefeatTeam waits for NetworkManager.FinishRaid before Finish opens the finish panel; the play
 * timer reaches it through FinishStage and FinishPhase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageRaidManager : StageManager
{
	/// <summary>
	/// Non-null while the relocation cooldown runs; SetPortalLocation's loop keeps prompting only
	/// while it is null.
	/// </summary>
	private IEnumerator relocateDelay;
	public UILabel relocateLabel;
	public UILabel scoreLabel;
	public UITweener scoreEffect;
	/// <summary>
	/// Seconds, compared against Time.time differences in RelocateDelay.
	/// </summary>
	public float relocateCooltime = 30;

	#region Properties
	public override string startRegionName
	{
		get
		{
			return string.Empty;
		}
	}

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
		StartCoroutine(SetPortalLocation(false));
		CreateMission(true);
		StageUIManager.realInstance.ShowUnitLevelList();

		InputEventHandler.instance.StartMotionListener();

		TimeManager.instance.StartTimer("StagePlayTime");
		TimeManager.instance.StartTimer("StageAlertTime");

		EnemyController.instance.StartStage();
	}

	private IEnumerator SetPortalLocation(bool playTime)
	{
		// Clears the countdown text RelocateDelay left behind.
		relocateLabel.text = string.Empty;
		if (playTime == false)
			TimeManager.instance.PauseAll(true);
		// The delegate finds OnLocatePortal by its name string, so renaming that method breaks
		// portal selection.
		UIBattleMap.instance.SetOnSelection(new EventDelegate(this, "OnLocatePortal"));
		UIBattleMap.instance.EnableSelection(true);
		// Each pass waits 0.5 s and i wraps at 20, so the prompt repeats every 20 ticks, about
		// every 10 real seconds, until a location is picked.
		for (int i = 0; relocateDelay == null; i++)
		{
			if (i == 20)
				i = 0;
			if (i == 0)
				UIBoard.instance.bug.Talk(LocalizationManager.instance.GetText("DoLocatePortal"));
			// Real-time wait, so the prompt keeps cycling regardless of Time.timeScale.
			yield return new WaitForSecondsRealtime(0.5f);
		}
		if (playTime == false)
			TimeManager.instance.ResumeAll();
	}

	public void OnLocatePortal(Location selectLocation)
	{
		// The first pick creates the portal as Unit000 at the ally boss location with the user's
		// level; later picks re-enter and refill the existing one.
		UIUnit portal = UnitManager.instance.GetBossUnit(Team.Ally);
		if (portal == null)
		{
			portal = UnitManager.instance.CreateUnit("Unit000", StageUIManager.realInstance.GetBossLocation(Team.Ally), Team.Ally);
			portal.level = User.instance.level;
		}
		else
		{
			portal.ChangeState(UnitState.Enter);
			portal.currLife = portal.maxLife;
		}
		// Row is forced to 1 whichever row was tapped, before the location is converted to a
		// position.
		selectLocation.y = 1;
		Vector3 pos = Location.ConvertToPosition(selectLocation);
		portal.thisTransform.localPosition = pos;
		portal.currPosition = pos;
		portal.currLocation = selectLocation;

		// Stops any running countdown so only one RelocateDelay ever runs.
		if (relocateDelay != null)
			StopCoroutine(relocateDelay);
		relocateDelay = RelocateDelay();
		StartCoroutine(relocateDelay);
	}

	private IEnumerator RelocateDelay()
	{
		float startTime = Time.time;
		float dt = 0;
		while (dt < relocateCooltime)
		{
			// Shows whole seconds left: with cooltime 30, after the first 1 s wait dt is about 1
			// and the label reads 29.
			relocateLabel.text = (relocateCooltime - dt).ToString("N0");
			yield return new WaitForSeconds(1);
			dt = Time.time - startTime;
		}
		// Must be cleared before SetPortalLocation starts, since its loop exits at once while
		// relocateDelay is set.
		relocateDelay = null;
		StartCoroutine(SetPortalLocation(true));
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
		// Giving up goes through the Enemy branch, so it records Success.
		this.DefeatTeam(Team.Enemy);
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

	public override void DefeatTeam(Team team, bool reFinish = false)
	{
		if (!isFinished || reFinish)
		{
			isFinished = true;
			
			TimeManager.instance.RemoveTimer("StagePlayTime");
			TimeManager.instance.RemoveTimer("StageAlertTime");
			PauseStage();
			
			if (team == Team.Ally)
				currState = StageState.Failure;
			else
			{
				currState = StageState.Success;

				if (StoryManager.instance.DoStageClearStory(currStage.stageNo))
					return;
			}
			
			QuestManager.instance.AchieveStageQuest(currStage, currState, killedMonsterList);

			// AddStageRewards is overridden to return 0 without touching rewardList, so only
			// rewards already in the list are applied.
			AddStageRewards(currState);
			ApplyStageRewards();

			// save user info (game resource) and open finish popup after finish raid
			UIManager.instance.StartLoading();
			// The finish panel opens only from this callback, which also closes the loading screen
			// started above.
			NetworkManager.instance.FinishRaid(User.instance, delegate () { Finish(); });
		}
	}

	public void FinishStage()
	{
		if (isFinished == false)
		{
			isFinished = true;
			
			StartCoroutine(FinishPhase());
		}
	}

	private IEnumerator FinishPhase()
	{
		TimeManager.instance.ModifyTimeScale(0.3f);
		yield return new WaitForSeconds(1.0f);
		StageUIManager.realInstance.ZoomOutMap(0.5f, UIBattleMap.instance.minZoom);
		yield return new WaitForSecondsRealtime(0.5f);
		TimeManager.instance.RestoreTimeScale();
		DefeatTeam(Team.Enemy, true);
	}

	public void Finish()
	{
		UIManager.instance.FinishLoading();
		StageUIManager.realInstance.OpenFinishPanel();
	}

	/// <summary>
	/// Raid talk state never advances.
	/// </summary>
	public override int ChangeTalkState(int currTalkState)
	{
		return currTalkState;
	}

	public override int AddStageRewards(StageState result)
	{
		return 0;
	}

	public void SetScore(int score)
	{
		User.instance.raidLastScore = score;
		scoreLabel.text = score.ToString();
		// Resetting before PlayForward replays the score effect from the start on every update,
		// even mid-tween.
		scoreEffect.ResetToBeginning();
		scoreEffect.enabled = true;
		scoreEffect.PlayForward();
	}
	#endregion
}
