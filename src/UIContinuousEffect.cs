/*
 * Hits a target, or every unit in an area centered on it, once at the start when doFirstDamage is
 * set. It then hits effectCount more times at durationTime/effectCount intervals with reduced
 * damage, and finally destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 일정간격마다 대미지를 입히는 이펙트
public class UIContinuousEffect : UITargetEffect
{
	public int effectCount = 1;			// 이펙트가 나오는 횟수
	public bool doFirstDamage = true;	// 첫 시작때도 대미지를 입히는가
	public float continuousDamageRate = 0.10f;// 총 데미지가 지속데미지에서 차감 되어지는 비율

	protected override IEnumerator AffectTarget()
	{
		if(doFirstDamage && target != null && target.isTargettable)
		{
			// 타겟유닛들하고 보여지는 이펙트를 처리
			if(!string.IsNullOrEmpty(attackEffectName))
				EffectManager.instance.CreateTargetEffect(this, target);
			// 타겟유닛들을 대미지 + 상태이상 적용시킨다.
			if(doDamage)
			{
				// OneTarget damages only the target; any other area type gathers the target teams
				// around the target's current cell.
				if(attackAreaType == AreaType.OneTarget)
				{
					target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
				}
				else
				{
					var targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, target.currLocation, attackAreaType, attackAreaSize, false);
					for(int i = 0; i < targetUnits.Count; i++)
						targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
				}
			}
		}


		// Later ticks use a reduced share of the damage: 100 damage, rate 0.10 and effectCount 4
		// give ceil(2.5) = 3 per tick.
		attackDamage = Mathf.CeilToInt(attackDamage * continuousDamageRate / effectCount);


		for(int i = 0; i < effectCount; i++)
		{
			// 딜레이 만큼 기다림
			yield return new WaitForSeconds(durationTime / effectCount);

			// The target is checked again on each tick. If it is gone or untargettable, that tick
			// does nothing, but the loop still runs through all its ticks.
			if(target != null && target.isTargettable)
			{
				// 타겟유닛들하고 보여지는 이펙트를 처리
				if(!string.IsNullOrEmpty(attackEffectName))
					EffectManager.instance.CreateTargetEffect(this, target);
				// 타겟유닛들을 대미지 + 상태이상 적용킨다.
				if(doDamage)
				{
					if(attackAreaType == AreaType.OneTarget)
					{
						target.SetDamage(ownerUnit, attackDamage, attackType, elementRate, false);
					}
					else
					{
						var targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, target.currLocation, attackAreaType, attackAreaSize, false);
						for(int j = 0; j < targetUnits.Count; j++)
							targetUnits[j].SetDamage(ownerUnit, attackDamage, attackType, elementRate, false);
					}
				}
			}
		}		

		Destroy(gameObject);
	}
}
