using UnityEngine;

/// <summary>
/// Controller for the regular stage: the play timer counts up with no expiry callback, so play ends
/// only through DefeatTeam.
/// </summary>
public class StageNormalManager : StageManager
{
	private Stage cachedStage;

	#region Properties
	public override string startRegionName
	{
		get
		{
			// Regions below difficulty 3 use the base name; higher ones append the clear
			// description.
			if (currStage.region.difficulty < 3)
				return base.startRegionName;
			else
				return currStage.region.name + " " + currStage.clearDescription;
		}
	}
	#endregion


	#region Implements of Abstract/Virtual Methods
	public override void OnInit(bool isFirst = false)
	{
		EnemyController.instance.InitStage(currStage);
		TimeManager.instance.InitTimer("StagePlayTime", TimerType.GameTimeIncrease, currStage.maxPlayTime, null, StageUIManager.realInstance.playTimeLabel);
		// Alert fires 10 seconds before the limit, e.g. at 170 for a 180 second stage.
		TimeManager.instance.InitTimer("StageAlertTime", TimerType.GameTimeIncrease, currStage.maxPlayTime - 10, new EventDelegate(StageUIManager.realInstance.AlertTimeOver));
		UnitManager.instance.InitUnits(currStage);
		EffectManager.instance.RemoveAllEffect();

		StageUIManager.realInstance.InitStageUI(true);

		// On the first init the caller starts the ready sequence itself.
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
		this.DefeatTeam(Team.Ally);

		// is not finished, go to result with result failure
		StageUIManager.realInstance.OpenFinishPanel();
	}

	protected override bool OnChange(Stage nextStage) // 'nextStage' can be the same with currStage
	{
		// if you have no chest slot, don't enable change
		if (ItemManager.instance.GetEmptyChestSlot() == null)
		{
			// Kept so the OK popup callback can finish the change once the player acknowledges.
			cachedStage = nextStage;
			UIMessagePopup popup = UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("NoChestSlot"), delegate() { this.OnForcedChange(); });
			return false;
		}
		// if prev leveled stage, remove mission and do change stage
		else if (nextStage.stageOrder - currStage.stageOrder == 1 || currStage.stageOrder - nextStage.stageOrder == 1)
		{
			UIMission.RemoveMission();
			UIBoard.instance.StopBoard();
			EffectManager.instance.RemoveAllEffect();
			PauseStage();
			currStage = nextStage;
			StartCoroutine(StageUIManager.realInstance.ChangeMap(nextStage.bgObjectName, nextStage.bgOffset));
		}
		// if change same stage or not adjacent level
		else
		{
			ReopenStage(nextStage);
		}

		return true;
	}

	private void OnForcedChange()
	{
		currState = StageState.Change;
		// if prev leveled stage, remove mission and do change stage
		if (cachedStage.stageOrder - currStage.stageOrder == 1 || currStage.stageOrder - cachedStage.stageOrder == 1)
		{
			UIMission.RemoveMission();
			UIBoard.instance.StopBoard();
			EffectManager.instance.RemoveAllEffect();
			PauseStage();
			currStage = cachedStage;
			StartCoroutine(StageUIManager.realInstance.ChangeMap(cachedStage.bgObjectName, cachedStage.bgOffset));
		}
		// if change same stage or not adjacent level
		else
		{
			ReopenStage(cachedStage);
		}

		// Cleared so a later forced change cannot reuse a stale target.
		cachedStage = default(Stage);
		StageUIManager.realInstance.CloseFinishPanel();
	}

	protected override void OnExit()
	{
		TimeManager.instance.ResumeAll();
	}

	public override void DefeatTeam(Team team, bool reFinish = false)
	{
		// reFinish lets a second finish run even after isFinished is set.
		if (!isFinished || reFinish)
		{
			isFinished = true;

			PauseStage();

			if (team == Team.Ally)
				currState = StageState.Failure;
			else
			{
				currState = StageState.Success;

				// A clear story takes over here; quests, rewards and the finish panel are skipped
				// for this call.
				if (StoryManager.instance.DoStageClearStory(currStage.stageNo))
					return;
			}

			QuestManager.instance.AchieveStageQuest(currStage, currState, killedMonsterList);

			AddStageRewards(currState);
			// Must follow AddStageRewards so the saved data includes the applied items.
			ApplyStageRewards(); // invoke save user and board data. if disconnected, goto offline mode

			StageUIManager.realInstance.OpenFinishPanel();
		}
	}

	public override int AddStageRewards(StageState result)
	{
		base.AddStageRewards(result);

		// if result is success, update user info (stage progress, game resource, etc.)
		if (result == StageState.Success)
		{
			// first, save user own info (current progress)
			User.instance.SetClearStage(currStage.region.regionNo, currStage.stageOrder, string.Empty, true);

			bool boardReward = false;
			for (int i = 0; i < rewardList.Count; i++)
			{
				if (rewardList[i].itemType == ItemType.BoardPart)
				{
					// Only the first board part is kept; later ones are removed.
					if (boardReward)
					{
						rewardList.RemoveAt(i);
						// Step back after RemoveAt so the shifted next entry is not skipped.
						i--;
						continue;
					}

					Item item = ItemManager.instance.GetItem(rewardList[i].itemType, rewardList[i].typeKey);
					// A board part the user already owns is dropped rather than granted twice.
					if (item != null && item.currCount > 0)
					{
						rewardList.RemoveAt(i);
						i--;
						continue;
					}

					boardReward = true;
				}
				else
				{
					// Board parts are not applied here, only left in the list.
					rewardList[i].ApplyItem();
				}
			}

			// save user info (game resource) to network is seperated at ApplyStageRewards()
		}

		// The count reflects the list after duplicates and owned board parts are removed.
		return rewardList.Count;
	}

	public override int ChangeTalkState(int currTalkState)
	{
		// note: 'IsTimeOver()' may not expected value cuz of latency of timer logic
		if (currTalkState == 0)
		{
			// Each call advances at most one state: 60, then 30, then 0 seconds remaining.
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
	#endregion
}
