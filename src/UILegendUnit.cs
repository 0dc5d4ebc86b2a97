/*
 * A legend unit turns toward the enemy boss side on entry, loads its magic list, and registers up
 * to two more magics on its team's board, depending on coin. It then casts magicSkills[0] as its
 * entrance. Cast plays the magic partway through castTime; for the first magic under a global time
 * stop it waits in real time, zooms the map and resumes time. The unit can't be targeted while
 * casting that first magic, and Die takes its board magics back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILegendUnit : UIUnit
{
	public UIBoard magicBoard;

	public float zoomDelay = 0.5f;
	public float zoomTime = 0.25f;

	public override bool isTargettable
	{
		get
		{
			if (base.isTargettable)
			{
				// The unit can't be targeted only during the Cast state for magicSkills[0].
				if (magicSkills.Count > 0 && state == UnitState.Cast && castMagic.magicInfo.no == magicSkills[0].no)
					return false;
				else
					return true;
			}
			return false;
		}
	}

	protected override IEnumerator Enter()
	{
		Team enemyTeam = UnitManager.GetOpponentTeam(team);
		int drctOrg = UIBattleMap.instance.GetBossSidePosition(enemyTeam, currLocation);
		// A positive result turns the unit left, a negative one right, and zero falls back to the
		// team's default.
		if (drctOrg > 0)
			direction = Vector2.left;
		else if (drctOrg < 0)
			direction = Vector2.right;
		else
		{
			if (team == Team.Ally)
				direction = Vector2.right;
			else if (team == Team.Enemy)
				direction = Vector2.left;
		}

		// In VirtualBoard and Raid the board's autoUseCoin is passed and no skill cut is shown.
		// Otherwise a skill cut is shown and the magics are registered as not auto.
		if (EnemyController.instance.mode == EnemyMode.VirtualBoard || EnemyController.instance.mode == EnemyMode.Raid)
		{
			magicSkills = DataManager.instance.GetMagics(unitInfo.no);
			if (team == Team.Ally)
				magicBoard = UIBoard.instance;
			else
				magicBoard = BoardEnemyController.bInstance.enemyBoard;

			// The first extra slot needs coin above maxTotalUnitCoinCount, the second one above it
			// plus 1. With a maximum of 10, 11 coins enable slot 0 and 12 enable both.
			if (magicBoard.currBoard.availableCoin > Board.maxTotalUnitCoinCount)
				EnableFirstMagic(true, magicBoard.autoUseCoin);
			if (magicBoard.currBoard.availableCoin > Board.maxTotalUnitCoinCount + 1)
				EnableSecondMagic(true, magicBoard.autoUseCoin);

			if (magicSkills.Count >= 1)
			{
				UIMagic magic = MagicManager.instance.CreateMagic(magicSkills[0], this);
				SoundManager.instance.Play(unitAudio, "LegendPortal");
				magic.CastMagic();
				// The entrance magic replaces base.Enter, which only runs when the unit has no
				// magic.
				yield break;
			}
			else
				yield return StartCoroutine(base.Enter());
		}
		else
		{
			StageUIManager.realInstance.ShowSkillCut(this);
			// Unscaled time keeps the animator playing during a time stop; Cast sets it back to
			// Normal afterward.
			anim.updateMode = AnimatorUpdateMode.UnscaledTime;
			magicSkills = DataManager.instance.GetMagics(unitInfo.no);
			if (team == Team.Ally)
				magicBoard = UIBoard.instance;
			else
				magicBoard = BoardEnemyController.bInstance.enemyBoard;

			if (magicBoard.currBoard.availableCoin > Board.maxTotalUnitCoinCount)
				EnableFirstMagic(true, false);
			if (magicBoard.currBoard.availableCoin > Board.maxTotalUnitCoinCount + 1)
				EnableSecondMagic(true, false);

			if (magicSkills.Count >= 1)
			{
				UIMagic magic = MagicManager.instance.CreateMagic(magicSkills[0], this);
				SoundManager.instance.Play(unitAudio, "LegendPortal");
				magic.CastMagic();
				yield break;
			}
			else
				yield return StartCoroutine(base.Enter());
		}
	}

	protected override IEnumerator Die()
	{
		EnableFirstMagic(false);
		EnableSecondMagic(false);
		yield return StartCoroutine(base.Die());
	}

	protected void EnableFirstMagic(bool enable, bool isAuto = false)
	{
		// magicSkills[1] fills board slot 0 and magicSkills[2] fills slot 1. If the skill is
		// missing or the slot is disabled, the slot is removed.
		if (enable && magicSkills.Count >= 2)
			magicBoard.SetLegendMagic(this, magicSkills[1], 0, isAuto);
		else
			magicBoard.RemoveLegendMagic(0);
	}

	protected void EnableSecondMagic(bool enable, bool isAuto = false)
	{
		if (enable && magicSkills.Count >= 3)
			magicBoard.SetLegendMagic(this, magicSkills[2], 1, isAuto);
		else
			magicBoard.RemoveLegendMagic(1);
	}

	protected override IEnumerator Cast()
	{
		if (inUI)
		{
			// Inside the UI it only waits out the cast time and then returns to Idle.
			yield return new WaitForSeconds(castMagic.magicInfo.castTime);
			ChangeState(UnitState.Idle);
			yield break;
		}

		float castTime = castMagic.magicInfo.castTime;
		// castDelay is a fraction of castTime: a 2 s cast with 0.4 plays the magic at 0.8 s and
		// returns to Idle 1.2 s later.
		float castDelay = castTime * castMagic.castDelay;
		
		// Under a global stop scaled waits wouldn't advance, so this branch waits in real time.
		// Time resumes only while the stage is in Play.
		if (TimeManager.instance.IsStopAll(true) && castMagic.magicInfo == magicSkills[0])	// first magic
		{
			StartCoroutine(Zoom());
			yield return new WaitForSecondsRealtime(castDelay);
			castMagic.PlayMagic();
			if(StageManager.instance.currState == StageState.Play)
				TimeManager.instance.ResumeAll();
			yield return new WaitForSeconds(castTime - castDelay);
			anim.updateMode = AnimatorUpdateMode.Normal;
		}
		else
		{
			yield return new WaitForSeconds(castDelay);
			castMagic.PlayMagic();
			yield return new WaitForSeconds(castTime - castDelay);
		}

		castMagic = null;
		ChangeState(UnitState.Idle);
	}

	IEnumerator Zoom()
	{
		float castTime = castMagic.magicInfo.castTime;
		float castDelay = castTime * castMagic.castDelay;

		// The zoom starts at zoomDelay of castTime and lasts zoomTime of it: a 2 s cast gives 1 s
		// real delay and 0.5 s zoom.
		float delay = castTime * zoomDelay;
		float duration = castTime * zoomTime;
		yield return new WaitForSecondsRealtime(delay);
		StageUIManager.realInstance.ZoomInMap(duration, UIBattleMap.instance.presetZoom, currPosition);
	}
}
