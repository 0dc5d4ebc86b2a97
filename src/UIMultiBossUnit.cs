/*
 * A raid boss made of a body plus part units that act as one: state changes and attacks are passed
 * on to each living part, and parts are re-placed at their offsets. A broken part puts the body in
 * Damaged for 3 s, then the skin changes by which of the first two parts are dead; with both dead
 * the body can't be attacked. Direct hits on the body add up in bodyDamage. Once that reaches
 * nextPhaseDamage, the body casts its first active magic to enter phase 1. ChangeNextPhase raises
 * levels, revives the parts and resets the skin.
 */
using UnityEngine;
using System.Collections;

public class UIMultiBossUnit : UIBossUnit
{
	[SerializeField]
	private string[] subUnitNos;
	public UIPartUnit[] subUnits;
	public Vector3[] subUnitOffset;

	public string skinName;
	public string skinPrefix;
	public string skinSuffix;
	public long bodyDamage;
	private int _currPhaseNo;

	public long nextPhaseDamage = 50000;

	public bool isBodyDamage = true;

	public int currPhaseNo
	{
		get { return _currPhaseNo; }
		set
		{
			_currPhaseNo = value;
			// The animator's Phase float always matches the phase number.
			anim.SetFloat("Phase", value);
		}
	}

	public override Unit unitInfo
	{
		get
		{
			return base.unitInfo;
		}

		set
		{
			base.unitInfo = value;
			if (value == null)
				return;

			// The phase threshold is the boss's max life at level 1.
			nextPhaseDamage = value.GetMaxLife(1);
			for (int i = 0; i < subUnits.Length; i++)
			{
				// subUnitNos is read in step with subUnits. Each part gets the boss's element
				// type, level 1, the boss's team and full life.
				Unit subUnit = DataManager.instance.GetUnit(subUnitNos[i]);
				subUnit.type = value.type;
				subUnits[i].unitInfo = subUnit;
				subUnits[i].level = 1;
				subUnits[i].team = team;
				subUnits[i].UpdateLife(true);
			}
			// Skin names are built as prefix + skinName + suffix, for example "lev_" + skinName +
			// "0" after the next phase.
			SetSkinName(skinPrefix + skinName + skinSuffix);
		}
	}

	public override bool isFinalBoss
	{
		set
		{
			_isFinalBoss = value;
		}
	}

	public override Vector2 direction
	{
		get { return base.direction; }
		set
		{
			_direction = value;
		}
	}

	public override void ChangeState(UnitState uState)
	{
		base.ChangeState(uState);
		// 지렁이는 자신을 포함한 모든 부위(본체, 팔)가 하나의 유닛으로 역할을 해야하므로 every part를 state에 맞춰 변경한다
		for (int i = 0; i < subUnits.Length; i++)
		{
			if (subUnits[i] == null || subUnits[i].state == UnitState.Dead)
				continue;
			// Stop and Walk snap each part back to its offset, so its position and grid location
			// follow the body.
			if (uState == UnitState.Stop || uState == UnitState.Walk)
			{
				subUnits[i].currPosition = currPosition + subUnitOffset[i];
				subUnits[i].thisTransform.localPosition = subUnitOffset[i];
				subUnits[i].currLocation = Location.ConvertToLocation(subUnits[i].currPosition);
			}
			// Attack and Cast aren't passed on; parts attack through DoAttack instead.
			if (uState != UnitState.Attack && uState != UnitState.Cast)
				subUnits[i].ChangeState(uState);
		}
	}

	public override void DoAttack(bool playSound)
	{
		base.DoAttack(playSound);
		// 지렁이는 자신을 포함한 모든 부위(본체, 팔)가 하나의 유닛으로 역할을 해야하므로 every part를 공격시킨다
		for (int i = 0; i < subUnits.Length; i++)
		{
			if (subUnits[i] != null && subUnits[i].state != UnitState.Dead)
				subUnits[i].DoAttack(true);
		}
	}

	public void SetBreakPart(UIPartUnit partUnit)
	{
		SoundManager.instance.Play(unitAudio, "RaidBossArmBreak");
		for (int i = 0; i < subUnits.Length; i++)
		{
			if (subUnits[i] == partUnit)
			{
				// PartState is set to the index of the broken part in subUnits.
				anim.SetFloat("PartState", i);
				break;
			}
		}
		ChangeState(UnitState.Damaged);
	}

	protected override IEnumerator Damaged()
	{
		yield return new WaitForSeconds(3f);
		DiePartUnit();
		ChangeState(UnitState.Idle);
	}

	public void DiePartUnit()
	{
		// Only subUnits[0] and [1] are checked: suffix 0 means both alive, 1 means the second is
		// dead, 2 means the first is dead, and 3 means both are dead.
		if (subUnits[0].state != UnitState.Dead && subUnits[1].state != UnitState.Dead)
			skinSuffix = "0";
		else if (subUnits[0].state != UnitState.Dead && subUnits[1].state == UnitState.Dead)
			skinSuffix = "1";
		else if (subUnits[0].state == UnitState.Dead && subUnits[1].state != UnitState.Dead)
			skinSuffix = "2";
		else
		{
			skinSuffix = "3";
			isAttackable = false;
		}
		SetSkinName(skinPrefix + skinName + skinSuffix);
	}

	public override long SetDamage(UIUnit atkUnit, long damage, ElementType dmgType = ElementType.None, float atkElementRate = 0, bool withEffect = true)
	{
		long realDamage = base.SetDamage(atkUnit, damage, dmgType, atkElementRate, withEffect);
		// 라이프 이벤트는 지렁이 본체에만 적용되고 있으나 팔 파괴와 2페이즈에 도달하면 몸체를 무적상태로 만들어야 하므로 몸체 피격/이벤트 처리를 2단계로 나눔
		if (isBodyDamage)
		{
			// Damage passed on from a part comes in with isBodyDamage false, so only direct body
			// hits count toward the phase change.
			bodyDamage += realDamage;
		}

		CheckNextPhase();
		StageRaidManager stageR = StageManager.instance as StageRaidManager;
		// The raid score is set from totalDamage on every hit, including damage passed on from
		// parts.
		stageR.SetScore((int)totalDamage);
		return realDamage;
	}

	public void CheckNextPhase()
	{
		// 2단계 이후엔 이 이벤트 체크 필요없음
		if (currPhaseNo > 0)
			return;
		// For example, with 50000 max life at level 1, phase 1 starts once bodyDamage reaches
		// 50000. From then on the check returns early.
		if (bodyDamage >= nextPhaseDamage)
		{
			// case order : EventTransfer MultiBoss --> change anim state --> show cutscene --> case end --> Board.FixedReward
			currPhaseNo = 1;
			ChangeState(UnitState.Idle);
			anim.Play("Cast", 0, 0);	// for event, this animation change time must before Magic EventStart (for example, after MagicRuntimeInfo.execute)
			activedMagics[0].CastMagic();
		}
	}

	public void ChangeNextPhase()
	{
		skinPrefix = "lev_";
		level = 2;
		for (int i = 0; i < subUnits.Length; i++)
		{
			subUnits[i].level = 2;
			// Each part is healed to full before a dead one is revived.
			subUnits[i].currLife = subUnits[i].maxLife;
			if (subUnits[i].state == UnitState.Dead)
				subUnits[i].Revive();
		}
		isAttackable = true;
		attackCount = 2;
		skinSuffix = "0";
		SetSkinName(skinPrefix + skinName + skinSuffix);
	}
}
