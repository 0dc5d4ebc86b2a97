using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMultiProjectile : UITargetEffect
{
    public Vector2[] projectilePosOffsets;   // 생성되는 오브젝트 오프셋
    public float interval = 0.2f;           // 생성되는 오브젝트 간 간격
    private float effectSpeed;              // 이펙트 속도
    public AreaType effectAreaType;         // 이펙트가 도달했을때 영역
    
    public Vector3 targetPos;               // 발사되는 목표 위치 오프셋
    private UnitState channelingState = UnitState.Attack; // 채널링 상태

    public override void SetAttackingUnit(UIUnit atkUnit)
    {
        base.SetAttackingUnit(atkUnit);

        // The effect follows the attacking unit itself; each spawned projectile aims at that
        // unit's own target.
        target = atkUnit;
        transform.SetParent(target.thisTransform, false);

        effectSpeed = atkUnit.attackSpeed;
        // Speed is floored at minAttackMotionSpeed; for a duration of 2 and speed 2 the volley
        // lasts 1 second.
        if (effectSpeed < atkUnit.minAttackMotionSpeed)
            effectSpeed = atkUnit.minAttackMotionSpeed;

        durationTime = durationTime / effectSpeed;
        // The state at start is taken as the channel; any later change stops the volley.
        channelingState = target.state;        
    }

    protected override IEnumerator AffectTarget()
    {
        // 일정시간 이펙트 생성
        float interval = durationTime / projectilePosOffsets.Length;
        // interval is spread over all offsets: a duration of 1 with 4 offsets fires every 0.25
        // seconds.
        for (int i = 0; i < projectilePosOffsets.Length; i++)
        {
            // 채널링을 종료했을떼 이펙트 생성 종료
            if (target == null 
                || target.state != channelingState )
            {
                break;
            }

            // 초기 생성 위치
            Vector3 createPos = target.projectilePosition + new Vector3(projectilePosOffsets[i].x * direction.x, projectilePosOffsets[i].y, 0);
            
            // 기존 투사체 언릭 후 이펙트길로 변경
            string orgProjName = target.unitInfo.attackObjectId;
            // attackObjectId is swapped only around CreateProjectile, which spawns from it, and
            // restored right after.
            target.unitInfo.attackObjectId = attackEffectName;

            // 오른쪽/왼쪽 향하는 방향에 따라 diff값 계산 (위치값을 더하거나 뺌)
            Location targetLoc;
            if (direction.x < 0)
            {
                targetLoc = Location.ConvertToLocation(
                    new Vector3(createPos.x - targetPos.x, createPos.y  + targetPos.y, createPos.z + targetPos.z));
            }
            else
            {
                targetLoc = Location.ConvertToLocation(createPos + targetPos);
            }
            // 시작 포지션
            float startHeight = Location.ConvertToPositionScaleY(targetLoc.y - target.currLocation.y);
            // y값 제거
            targetLoc.y = target.currLocation.y;
            // 해당 x값을 사정거리에 맞춰 설정
            targetLoc.x = (int)(target.currLocation.x + (target.unitInfo.attackRange * direction.x));

            // 투사체 생성
            GameObject projObj = EffectManager.instance.CreateProjectile(target, createPos, targetLoc);

            // 변경을 다시 원상 복귀
            target.unitInfo.attackObjectId = orgProjName;
            if (projObj != null)
            {
                // 떨어지는 형태의 투사체라면 시작 높직 값을 정해줄 것.
                UIThrowDownProjectile throwDownProj = projObj.GetComponent<UIThrowDownProjectile>();
                // Falling projectiles get a height from the offset location; the rest are given
                // the attacker's target.
                if (throwDownProj != null)
                    throwDownProj.startHeight = startHeight;
                else
                    projObj.GetComponent<UIProjectile>().target = target.target;
            }                

            // interval 시간을 기다린 후 다시 생성
            yield return new WaitForSeconds(interval);
        }
        Destroy(gameObject);
    }
}
