/*
 * Channels like its base but does not mirror its local position, and when addEffectName is set it
 * creates a second target effect on each unit hit in every tick.
 */
using UnityEngine;
using System.Collections;

public class UIColdFreezeBreath : UIChannelingEffect
{
	public string addEffectName;

	protected override IEnumerator AffectTarget()
	{
		float interval = durationTime / effectCount;
		attackDamage /= effectCount;

		for(int i = 0; i < effectCount; i++)
		{
			// 유닛의 현재 행동을 체크하고 끊을 수 있는지 확인
			if(target == null || target.state != channelingState)
				break;
			
			Location currAtkLoc = new Location((int) (target.attackLocation.x * direction.x) + target.currLocation.x, (int) target.attackLocation.y + target.currLocation.y);
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currAtkLoc, effectAreaType, attackAreaSize, false);

			// 타겟유닛들하고 보여지는 이펙트를 처리
			if(!string.IsNullOrEmpty(attackEffectName))
			{
				for(int j = 0; j < targetUnits.Count; j++)
					EffectManager.instance.CreateTargetEffect(this, targetUnits[j]);

				if(!string.IsNullOrEmpty(addEffectName))
				{
					// The effect name is swapped for the second pass and then restored, so the
					// next tick creates the main effect first again.
					var tempName = attackEffectName;
					attackEffectName = addEffectName;

					for(int j = 0; j < targetUnits.Count; j++)
						EffectManager.instance.CreateTargetEffect(this, targetUnits[j]);

					attackEffectName = tempName;
				}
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
