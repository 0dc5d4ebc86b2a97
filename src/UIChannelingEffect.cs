/*
 * Binds a channeled attack to the attacking unit and hits whatever stands in that unit's attack
 * area in effectCount evenly spaced ticks. It stops early if the unit is gone or has left the
 * state it was in when the channel began.
 */
using UnityEngine;
using System.Collections;

public class UIChannelingEffect : UITargetEffect
{
	public AreaType effectAreaType;
	public float effectSpeed = 1;
	public int effectCount = 1;

	// 공격 시작 시 유닛의 행동 상태
	protected UnitState channelingState = UnitState.Attack;

	public override void SetAttackingUnit(UIUnit atkUnit)
	{
		base.SetAttackingUnit(atkUnit);

		target = atkUnit;
		transform.SetParent(target.thisTransform, false);
		effectSpeed = atkUnit.attackSpeed;
		if(effectSpeed < atkUnit.minAttackMotionSpeed)
			effectSpeed = atkUnit.minAttackMotionSpeed;

		var anim =  GetComponent<UI2DSpriteAnimation>();
		if(anim != null) anim.framesPerSecond = (int) (anim.framesPerSecond * effectSpeed);

		// A faster attacker shortens the channel, e.g. durationTime 2 with effectSpeed 1.25 gives
		// 1.6 seconds; effectSpeed is raised to minAttackMotionSpeed when lower.
		durationTime /= effectSpeed;
		channelingState = target.state;
	}

	protected override IEnumerator AffectTarget()
	{
		if(direction.x > 0)
		{
			var vec = transform.localPosition;
			vec.x *= -1;
			transform.localPosition = vec;
		}

		// Damage is split across the ticks: 30 damage with effectCount 3 gives 10 per tick, one
		// tick every durationTime/3 seconds.
		float interval = durationTime / effectCount;
		attackDamage /= effectCount;

		for(int i = 0; i < effectCount; i++)
		{
			// 유닛의 현재 행동을 체크하고 끊을 수 있는지 확인
			if(target == null || target.state != channelingState)
				break;
			
			// Recomputed every tick from the unit's current cell, with the x offset mirrored by
			// direction.x, so the hit area follows the unit.
			Location currAtkLoc = new Location((int) (target.attackLocation.x * direction.x) + target.currLocation.x, (int) target.attackLocation.y + target.currLocation.y);
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currAtkLoc, effectAreaType, attackAreaSize, false);

			// 타겟유닛들하고 보여지는 이펙트를 처리
			if(!string.IsNullOrEmpty(attackEffectName))
			{
				for(int j = 0; j < targetUnits.Count; j++)
					EffectManager.instance.CreateTargetEffect(this, targetUnits[j]);
			}
			else if(doDamage)
			{
				for(int j = 0; j < targetUnits.Count; j++)
					targetUnits[j].SetDamage(ownerUnit, attackDamage, attackType, elementRate);				
			}

			yield return new WaitForSeconds(interval);
		}

		Destroy (gameObject);
	}
}
