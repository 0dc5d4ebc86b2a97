using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 일정간격마다 대미지를 입히는 이펙트
public class UIContinuousAttackEffect : UILocationEffect
{
	public int attackCount = 1;			// 대미지를 입히는 횟수
	public bool doFirstDamage = true;	// 첫 시작때도 대미지를 입히는가
	public float continuousDamageRate = 0.10f;// 총 데미지가 지속데미지에서 차감 되어지는 비율

	protected override IEnumerator AffectLocation()
	{
		// The first hit uses the full attackDamage, before it is reduced to the per-tick amount.
		if(doFirstDamage)
		{
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize, false);
			for(int i = 0; i < targetUnits.Count; i++)
			{
				// 타겟유닛들하고 보여지는 이펙트를 처리
				if(!string.IsNullOrEmpty(attackEffectName))
					EffectManager.instance.CreateTargetEffect(this, targetUnits[i]);
				// 타겟유닛들을 대미지 + 상태이상 적용킨다.
				if(doDamage)
					targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
			}
		}


		// Each tick deals total × rate ÷ count, rounded up, e.g. 100 × 0.1 ÷ 3 gives 4.
		attackDamage = Mathf.CeilToInt(attackDamage * continuousDamageRate / attackCount);

		for(int i = 0; i < attackCount; i++)
		{
			// 딜레이 만큼 기다림
			yield return new WaitForSeconds(durationTime / attackCount);

			// Units are fetched again each tick, so units entering or leaving the area are
			// counted.
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize, false);

			for(int j = 0; j < targetUnits.Count; j++)
			{
				// 타겟유닛들하고 보여지는 이펙트를 처리
				if(!string.IsNullOrEmpty(attackEffectName))
					EffectManager.instance.CreateTargetEffect(this, targetUnits[j]);
				// 타겟유닛들을 대미지 + 상태이상 적용킨다.
				if(doDamage)
					targetUnits[j].SetDamage(ownerUnit, attackDamage, attackType, elementRate, false);
			}
		}

		Destroy(gameObject);
	}
}
