/*
 * Drives enemy spawning for a stage. InitStage stores the stage level, mode and frame list;
 * StartStage and ResumeStage start the RespawnMonsters coroutine, and PauseStage and ExitStage
 * stop it. The coroutine polls the "StagePlayTime" timer every frame and spawns each frame's units
 * line by line when its time arrives. It also activates the boss at startBossTime and, once
 * maxPlayTime passes, gives the time-over effect to every enemy and to every later spawn. respawn
 * holds the running coroutine, which keeps it from being started twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyController : MonoBehaviour
{
	public EnemyMode mode;
	public bool isLoop;
	public bool bossIsActivate;

	int monsterLevel;
	IEnumerator respawn;
	/// <summary>
	/// One switch per line. All three are true after InitStage and all false after ExitStage, so
	/// nothing spawns until InitStage runs again.
	/// </summary>
	bool[] enableLine;
	List<StageFrame> respawnFrames;
	protected bool timeIsOver = false;

	/// <summary>
	/// Added to the stage level for the boss in every mode except Raid.
	/// </summary>
	const int bossAdvantageLevel = 3;

	public static EnemyController instance
	{
		get { return StageManager.instance.enemyCtrlr; }
	}

	public virtual void InitStage(Stage stageInfo, int availableUnitCount = 0)
	{
		monsterLevel = stageInfo.stageLevel;
		mode = stageInfo.enemyMode;
		enableLine = new bool[]{true, true, true};

		respawnFrames = stageInfo.unitFrameList;
		bossIsActivate = false;
		timeIsOver = false;
	}

	public virtual void StartStage()
	{
		// The null check stops a second coroutine from starting while one is running.
		if (respawn == null)
		{
			respawn = RespawnMonsters();
			StartCoroutine(respawn);
		}
	}

	/// <summary>
	/// Marks each line with a ground effect at x 30, using the first id of that line in the first
	/// frame.
	/// </summary>
	public virtual void CreateMapEffect()
	{
		if (respawnFrames != null
			&& respawnFrames.Count > 0)
		{
			if (respawnFrames[0].firstLineUnitIds.Count > 0)
			{
				EffectManager.instance.CreateGroundEffect(respawnFrames[0].firstLineUnitIds[0], new Location(30, 0));
			}
			if (respawnFrames[0].secondLineUnitIds.Count > 0)
			{
				EffectManager.instance.CreateGroundEffect(respawnFrames[0].secondLineUnitIds[0], new Location(30, 1));
			}
			if (respawnFrames[0].thirdLineUnitIds.Count > 0)
			{
				EffectManager.instance.CreateGroundEffect(respawnFrames[0].thirdLineUnitIds[0], new Location(30, 2));
			}
		}
	}

	IEnumerator RespawnMonsters()
	{
		if (respawnFrames == null)
		{
			respawn = null;
			yield break;
		}

		// frameTime starts at the current play time, so after a resume the frame due now spawns at
		// once, and GetNextFrameTime advances to the next ones.
		float playTime = TimeManager.instance.GetPassedTime("StagePlayTime");
		float frameTime = playTime;

		while (true)
		{
			if (frameTime <= playTime)
			{
				int frameIdx = StageManager.instance.GetFrameIndex(frameTime);

				int summonCount = 1;
				int i = 0;

				// Each pass spawns index i from all three lines and stops after the first pass
				// that summons nothing. After time over, i = idx/2 makes every id run twice: idx 0
				// and 1 both use i 0, idx 2 and 3 use i 1.
				for (int idx = 0; summonCount > 0 && frameIdx >= 0; idx++)
				{
					if (!timeIsOver)
						i = idx;
					else
						i = idx / 2;
					
					summonCount = 0;
					StageFrame frame = respawnFrames[frameIdx];

					if (enableLine[0] && frame.firstLineUnitIds.Count > i
						&& !string.IsNullOrEmpty(frame.firstLineUnitIds[i]))
					{
						// If the unit cannot be created, a ground effect at x 30 is tried instead,
						// except for the first id of the first frame. Either success counts as a
						// summon.
						if (CreateMonsterUnit(frame.firstLineUnitIds[i], new Location(0, 0)))
						{
							summonCount++;
						}
                        else if (i > 0 || frameIdx > 0)
						{
							if (EffectManager.instance.CreateGroundEffect(frame.firstLineUnitIds[i], new Location(30, 0)) != null)
							{
								summonCount++;
							}
						}
					}
					if (enableLine[1] && frame.secondLineUnitIds.Count > i
						&& !string.IsNullOrEmpty(frame.secondLineUnitIds[i]))
					{
						if (CreateMonsterUnit(frame.secondLineUnitIds[i], new Location(0, 1)))
						{
							summonCount++;
						}
						else if (i > 0 || frameIdx > 0)
						{
							if (EffectManager.instance.CreateGroundEffect(frame.secondLineUnitIds[i], new Location(30, 1)) != null)
							{
								summonCount++;
							}
						}
					}
					if (enableLine[2] && frame.thirdLineUnitIds.Count > i
						&& !string.IsNullOrEmpty(frame.thirdLineUnitIds[i]))
					{
						if (CreateMonsterUnit(frame.thirdLineUnitIds[i], new Location(0, 2)))
						{
							summonCount++;
						}
						else if (i > 0 || frameIdx > 0)
						{
							if (EffectManager.instance.CreateGroundEffect(frame.thirdLineUnitIds[i], new Location(30, 2)) != null)
							{
								summonCount++;
							}
						}
					}
					// In time-over mode, waits 0.2 s after each even pass that summoned something.
					if (timeIsOver && summonCount > 0 && idx % 2 == 0)
						yield return new WaitForSeconds(0.2f);
				}
				frameTime = StageManager.instance.GetNextFrameTime(frameTime);
			}
			yield return null;
			playTime = TimeManager.instance.GetPassedTime("StagePlayTime");
			if (!bossIsActivate)
			{
				if (playTime >= StageManager.instance.currStage.startBossTime)
				{
					SetBossActivate();
				}
			}

			if (!isLoop)
			{
				if (playTime >= StageManager.instance.currStage.maxStageFrame)
				{
					break;
				}
			}

			// Runs once. The boss is handled first, then every enemy, and then the flag makes
			// CreateMonsterUnit and SetBossActivate give the effect to later units.
			if (!timeIsOver)
			{
				// 클리어 시간을 넘기면 모든 몬스터들에게 효과 부여
				if (playTime > StageManager.instance.currStage.maxPlayTime)
				{
					UIUnit boss = UnitManager.instance.GetBossUnit(Team.Enemy);
					if (boss != null)
					{
						SetTimeOverUnit(boss);
					}
					List<UIUnit> enemies = UnitManager.instance.GetUnitList(new Team[] { Team.Enemy });
					for (int i = 0; i < enemies.Count; i++)
					{
						SetTimeOverUnit(enemies[i]);
					}
					timeIsOver = true;
				}
			}
		}
		// Cleared when a non-looping stage ends, so ResumeStage can start a new coroutine.
		respawn = null;
	}

	public virtual void PauseStage()
	{
		if (respawn != null)
		{
			StopCoroutine(respawn);
			respawn = null;
		}
	}

	public virtual void ResumeStage()
	{
		if (respawn == null)
		{
			respawn = RespawnMonsters();
			StartCoroutine(respawn);
		}
	}

	public virtual void ExitStage()
	{
		PauseStage();

		monsterLevel = 1;
		enableLine = new bool[3];

		respawnFrames = null;
		bossIsActivate = false;
	}

	public float GetLastFrameTime()
	{
		// Needs respawnFrames from InitStage, since it is null after ExitStage. An empty list
		// gives 0.
		if (respawnFrames.Count > 0)
			return respawnFrames[respawnFrames.Count-1].frameTime;
		return 0;
	}

	public UIUnit SetBossActivate(bool enterMotion = true)
	{
		UIUnit bossUnit = null;
		// In Neutral mode the boss joins the Neutral team; in every other mode it joins the Enemy
		// team. Both use the enemy-side boss location.
		if (mode == EnemyMode.Neutral)
		{
			bossUnit = UnitManager.instance.CreateUnit(StageManager.instance.currStage.bossNo,
				StageUIManager.realInstance.GetBossLocation(Team.Enemy), Team.Neutral, false, enterMotion);
		}
		else
		{
			bossUnit = UnitManager.instance.CreateUnit(StageManager.instance.currStage.bossNo,
				StageUIManager.realInstance.GetBossLocation(Team.Enemy), Team.Enemy, false, enterMotion);
		}
		if (bossUnit != null)
		{
			if (mode != EnemyMode.Raid)
			{
				bossUnit.level = (StageManager.instance.currStage.stageLevel + bossAdvantageLevel);
			}
			else    //무한던전에서는 보스레벨 1로 설정
			{
				bossUnit.level = 1;
			}
			(bossUnit as UIBossUnit).isFinalBoss = true;
            
			bossIsActivate = true;

			UIBoard.instance.PlayBugTalk(4);
			// A boss that arrives after time over gets the effect as well.
			if (timeIsOver)
				SetTimeOverUnit(bossUnit);
		}
		return bossUnit;
	}

	bool CreateMonsterUnit(string monsterNo, Location lineLoc)
	{
		if (mode == EnemyMode.Normal)
		{
			Location loc = UIBattleMap.instance.GetLocationByCoinLocation(lineLoc, Team.Enemy);

			UIUnit unit = UnitManager.instance.CreateUnit(monsterNo, loc, Team.Enemy);
			if (unit != null)
			{
				unit.unitInfo.level = monsterLevel;
				if (timeIsOver)
					SetTimeOverUnit(unit);
				return true;
			}
		}
		else if (mode == EnemyMode.Random)
		{
			Location loc = UIBattleMap.instance.GetLocationByCoinLocation(lineLoc, Team.Enemy);
			Location realLoc = loc;
			// Random mode picks an x between 0 and the line's spawn x. A boss is then moved back
			// to the line's spawn location.
			realLoc.x = UnityEngine.Random.Range(0, loc.x);

			UIUnit unit = UnitManager.instance.CreateUnit(monsterNo, realLoc, Team.Enemy);
			if (unit != null)
			{
				if (unit is UIBossUnit)
				{
					unit.currLocation = loc;
					unit.transform.localPosition = loc.ConvertToPosition();
				}

				unit.unitInfo.level = monsterLevel;
				if (timeIsOver)
					SetTimeOverUnit(unit);
				return true;
			}
		}
		else if (mode == EnemyMode.Neutral)
		{
			Location loc = UIBattleMap.instance.GetLocationByCoinLocation(lineLoc, Team.Enemy);

			UIUnit unit = UnitManager.instance.CreateUnit(monsterNo, loc, Team.Neutral);
			if (unit != null)
			{
				unit.unitInfo.level = monsterLevel;
				if (timeIsOver)
					SetTimeOverUnit(unit);
				return true;
			}
		}
		// Only a failed spawn ends up here. The caller then falls back to the ground effect.
		return false;
	}
	void SetTimeOverUnit(UIUnit unit)
	{
		// The unit is passed as both attacker and target of the time-over effect.
		EffectManager.instance.CreateTargetEffect("TimeOverBuffEffect", unit, unit);
	}
}
