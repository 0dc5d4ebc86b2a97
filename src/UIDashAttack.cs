using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDashAttack : UITargetEffect
{
	public float dashDistance;		// 공격 이펙트로 돌진하는 거리
	public AreaType dashAreaType;	// 공격 이펙트로 공격하는 범위 종류(어차피 지금은 1칸 공격만 만들 예정이라 OneTarget만 쓰면 된넹..)

	// 공격 시작 시 유닛의 행동 상태
	private float effectSpeed = 1f;
	private UnitState dashState = UnitState.Attack;
	/// <summary>
	/// Records units already hit so that overlapping area queries do not hit them twice.
	/// </summary>
	private List<UIUnit> attackedUnits = new List<UIUnit>(); // ~~UnitListByArea의 bringAnotherTeam이 false일 때, 유닛의 뒤로 화살이 지나가면 대미지를 적용하지 않는 문제 해결을 위해 attackedUnits리스트 선언

	public override void SetAttackingUnit (UIUnit atkUnit)
	{
		base.SetAttackingUnit (atkUnit);

		target = atkUnit;
		transform.SetParent(target.thisTransform, false);
		effectSpeed = atkUnit.attackSpeed;
		if(effectSpeed < atkUnit.minAttackMotionSpeed)
			effectSpeed = atkUnit.minAttackMotionSpeed;

		durationTime /= effectSpeed;
		dashState = target.state;
	}

	protected override IEnumerator AffectTarget()
	{
		attackedUnits.Clear();

		float dt = 0f;
		float speed = dashDistance / durationTime;
		direction = direction.normalized;
		// The destination is truncated to whole tiles along x only.
		Location finishLocation = target.currLocation + new Location((int) (dashDistance * direction.x), 0);

		while(dt < durationTime)
		{
			// Movement stops when blocked, but hit checks go on until time runs out or the
			// destination is reached.
			if(target != null && target.isTargettable && target.CheckMovableDirection(direction))
			{
				target.Move(direction, speed, false, true);
			}

			// 타겟유닛들하고 보여지는 이펙트를 처리
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, target.currLocation, dashAreaType, attackAreaSize, false);
			for(int i = 0; i < targetUnits.Count; i++)
			{
				if(!attackedUnits.Contains(targetUnits[i]))
				{
					if(!string.IsNullOrEmpty(attackEffectName))
						EffectManager.instance.CreateTargetEffect(this, targetUnits[i]); 
					// 타겟유닛들을 대미지 + 상태이상 적용킨다.
					else targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);

					attackedUnits.Add(targetUnits[i]);
				}
			}

			// 이동하는 방향이고, 도착위치에 도달했을 때, 루프를 벗어난다.
			if(direction.x < 0 && finishLocation.x >= target.currLocation.x)
			{
				break;
			}
			else if(direction.x > 0 && finishLocation.x <= target.currLocation.x)
			{
				break;
			}

			dt += Time.deltaTime;
			yield return null;
		}

		Destroy (gameObject);
	}
}
