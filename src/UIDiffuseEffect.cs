using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 초기 설정된 범위에서 시간에 따라 점점 공격 범위와 이펙트 사이즈가 변하는 이펙트
public class UIDiffuseEffect : UILocationEffect
{
	public Transform scalingObject = null;			// 스케일이 변경되는 오브젝트
	public Vector2 startSize = Vector2.zero;		// 영향을 미치는 시작 범위
	public Vector3 scaleRate = Vector3.zero;		// 화살표 방향과 세로방향의 2초당 속도
	
	/// <summary>
	/// Each unit in the original targetUnits is hit once, as the growing area first reaches it.
	/// </summary>
	protected override IEnumerator AffectLocation ()
	{
		Vector2 currAreaSize = this.startSize;
		Vector2 prevAreaSize = Vector2.zero;

		// Only the x size ends the loop, so scaleRate.x must be positive and startSize.x nonzero.
		while(currAreaSize.x < attackAreaSize.x)
		{
			if(prevAreaSize != currAreaSize)
			{
				var changedUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, currAreaSize, false);
				for(int i = 0; i < changedUnits.Count; i++)
				{
					if(targetUnits.Contains(changedUnits[i]))
					{
						// 타겟유닛들하고 보여지는 이펙트를 처리
						if(!string.IsNullOrEmpty(attackEffectName))
							EffectManager.instance.CreateTargetEffect(this, changedUnits[i]);
						// 타겟유닛들을 대미지 + 상태이상 적용킨다.
						else changedUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);

						targetUnits.Remove(changedUnits[i]);
					}
				}
			}

			if(scalingObject != null)
				scalingObject.localScale = new Vector3(scalingObject.localScale.x * (1f + scaleRate.x * Time.deltaTime), scalingObject.localScale.y * (1f + scaleRate.y * Time.deltaTime), scalingObject.localScale.z * (1f + scaleRate.z * Time.deltaTime));

			prevAreaSize = currAreaSize;
			// The area grows multiplicatively by the factor 1 + rate × deltaTime each frame.
			currAreaSize = new Vector2(currAreaSize.x * (1f + scaleRate.x * Time.deltaTime), currAreaSize.y * (1f + scaleRate.y * Time.deltaTime));

			yield return null;
		}

		Destroy(gameObject);
	}
}
