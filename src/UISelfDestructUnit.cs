/*
 * Makes a unit that only targets the nearest boss of its target teams and destroys itself.
 * RefreshTarget gets that boss from FindBossUnit and faces toward it. Attack, Die and Destroyed
 * all run SelfDestroy, which plays the attack, fires one hit and removes the object. Inside UI,
 * Attack only waits out the animation and returns to Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISelfDestructUnit : UIUnit {

    public override bool RefreshTarget(bool ignoreConfusion = false) {
        UIUnit newUnit = null;
        if(ignoreConfusion)
            newUnit = FindBossUnit(_targetTeam);
        else
            newUnit = FindBossUnit(targetTeam);

        if(newUnit == null) {
            if(target != null)
                Untarget();
            return false;
        }

        // Keeping the same target returns early, so direction is not recomputed.
        if(target == newUnit)
            return true;

        if(target != null)
            Untarget();
        Target(newUnit);

        // A boss at the same x counts as being to the right.
        if(newUnit.currPosition.x - currPosition.x >= 0)
            direction = Vector2.right;
        else
            direction = Vector2.left;
        return true;
    }

    private UIUnit FindBossUnit(Team findTeam) {
        Team[] targetTeams = GetTargetTeams(findTeam);
        UIUnit result = null;
        float resultDistance = -1f;

        for(int i = 0; i < targetTeams.Length; i++) {
            UIUnit unit = UnitManager.instance.GetBossUnit(targetTeams[i]);
            if(unit != null) {
                float distance = GetUnitDistance(unit);
                // The first boss found is always taken, and a later one replaces it only when
                // strictly closer, so ties keep the earlier team.
                if(result == null) {
                    result = unit;
                    resultDistance = distance;
                } else if(distance < resultDistance) {
                    result = unit;
                    resultDistance = distance;
                }
            }
        }
        return result;
    }

    protected override IEnumerator Attack() {
        if(inUI) {
            float currAtkSpeed = attackSpeed;
            float attackTime;
            // Slow attack speeds are floored at minAttackMotionSpeed for both the animation speed
            // and the wait.
            if(currAtkSpeed < minAttackMotionSpeed) {
                anim.speed = minAttackMotionSpeed * attackAnimLength;
                attackTime = 1f / minAttackMotionSpeed;
            } else {
                anim.speed = currAtkSpeed * attackAnimLength;
                attackTime = 1f / currAtkSpeed;
            }
            yield return new WaitForSeconds(attackTime);
            ChangeState(UnitState.Idle);
        } else if(state == UnitState.Attack) {
            if(!IsAttackable(target)) {
                RefreshTarget();
                // If there is still no attackable target after refreshing, the unit goes Idle
                // without exploding.
                if(!IsAttackable(target)) {
                    ChangeState(UnitState.Idle);
                    yield break;
                }
            }

            yield return StartCoroutine(SelfDestroy());
        }
    }

    protected override IEnumerator Die() {
        yield return StartCoroutine(SelfDestroy());
    }

    protected override IEnumerator Destroyed() {
        yield return StartCoroutine(SelfDestroy());
    }

    private IEnumerator SelfDestroy() {
        float currAtkSpeed = attackSpeed;
        // A zero or negative speed becomes 0.1, which avoids dividing by zero and gives a 10
        // second attack.
        if(currAtkSpeed <= 0f)
            currAtkSpeed = 0.1f;

        anim.speed = currAtkSpeed * attackAnimLength;
        float attackTime = 1f / currAtkSpeed;
        // Example: speed 2 and attackDelay 0.5 give attackTime 0.5 s, a hit at 0.25 s and removal
        // 0.25 s later.
        float attackDelayTime = attackDelay * attackTime;

        anim.Play("Attack", 0, 0f);
        SoundManager.instance.Play(unitAudio, unitInfo.objectId + "Move", true);
        yield return new WaitForSeconds(attackDelayTime);
        unitAudio.Stop();

        // Location attacks fire even without an attackable target.
        if (IsAttackable(target, 1f) || attackType == AttackType.Location || attackType == AttackType.LocationProjectile)
            DoAttack(true);

        yield return new WaitForSeconds(attackTime - attackDelayTime);
        RemoveObject();
    }
}
