using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 돌진해서 공격한 뒤 돌아오는 이펙트
public class UIDashReturnEffect : UITargetEffect
{
	public AreaType dashAreaType;	// 공격 이펙트로 공격하는 범위 종류(어차피 지금은 1칸 공격만 만들 예정이라 OneTarget만 쓰면 된넹..)
	public float returnRate;		// 전체 대비 돌아오는 시간 비율

	// 공격 시작 시 유닛의 행동 상태
	private float dashDistance = 0f;
	private float effectSpeed = 1f;
	private UnitState dashState = UnitState.Attack;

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
		dashDistance = target.attackLocation.x;
		dashState = target.state;
	}

	protected override IEnumerator AffectTarget()
	{
		attackedUnits.Clear();

		target.isCastable = false;

		Vector3 prevPos = target.thisTransform.localPosition;

		float dt = 0f;
		// returnRate is the share of the time spent returning, e.g. 1 s at 0.25 gives a 0.75 s
		// dash.
		float dashTime = durationTime * (1f - returnRate);
		float speed = dashDistance / dashTime;
		// The unit cannot cast while it dashes and returns; isCastable is restored only at the
		// very end.
		float startPos = target.currPosition.x;
		Location finishLocation = target.currLocation + new Location((int) (dashDistance * direction.x), 0);

		// 돌진 처리
		UIBattleMap.instance.PlayCameraEffect(dashTime);
		while(dt < dashTime)
		{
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

		// 잠시 대기
		yield return new WaitForSeconds(0.033f);
		// 돌진 끝
		dashTime = durationTime - dashTime - 0.033f;
		speed = dashDistance / dashTime;

		// 스킬 방향에 따라 돌아오는 방향이 달라진다.
		Vector3 backDirection = direction;
		backDirection.x *= -1;

		// 카메라 흔들림 종료
		UIBattleMap.instance.StopCameraEffect();

		// dt carries over from the dash, so if the dash breaks early the return gets the rest of
		// the time.
		while(dt < durationTime)
		{
			if(target != null && target.isTargettable && target.CheckMovableDirection(backDirection))
			{
				target.Move(backDirection, speed, false, false);
			}

			dt += Time.deltaTime;
			yield return null;
		}

		// The original position is restored so that uneven frame steps leave no drift.
		target.thisTransform.localPosition = prevPos;
		target.Move(direction, 0, false, true);
		target.isCastable = true;

		Destroy (gameObject);
	}
}
