/*
 * Flies a petal in a straight line from startLocation toward targetLoc and stops at the first unit
 * found in the explode area around its current grid location, or at the target point if none is
 * found. While the target unit exists, the end point follows it each frame. On either outcome it
 * spawns the target effect, or else plays the sound and deals damage directly. It then swaps the
 * sprite animations and destroys itself after explodeTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFirePetalProjectile : UIProjectile
{
    public AreaType explodeAreaType;
    public float explodeTime;

    protected override IEnumerator MoveTo(Location targetLoc)
    {
        // Each petal gets a speed offset between -50 and 50, so petals fired together spread out
        // along the path.
        velocity += Random.Range(-50f, 50f);

        Location currLoc = startLocation;

        Vector3 targetPos = Location.ConvertToPosition(targetLoc);
        Vector3 startPos = Location.ConvertToPosition(startLocation);
        direction = (targetPos - startPos).normalized;

        // Keeps moving while currLoc is still short of targetLoc along the travel direction. For
        // example, with direction.x = 1, currLoc.x = 3 and targetLoc.x = 5, the value is (3 - 5) *
        // 1 = -2, so the loop goes on. It stops once the product reaches zero or turns positive.
        // If direction.x is 0 the loop never runs and the target is hit at once.
        while ((currLoc.x - targetLoc.x) * direction.x < 0)
        {
            transform.localPosition += direction * velocity * Time.deltaTime;
            // startPos moves in step with the transform and is the point converted to a grid
            // location, so the area check follows the projectile.
            startPos += direction * velocity * Time.deltaTime;
            currLoc = Location.ConvertToLocation(startPos);
            
            List<UIUnit> passedUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, attackAreaSize);
            if (passedUnits.Count > 0)
            {
                AffectPassedUnit(passedUnits[0]);
                yield break;
            }

            yield return null;

            if (target != null)
            {
                // Only the end test follows the target; direction is not recomputed, so the petal
                // keeps its first heading.
                targetLoc = target.currLocation;
            }
        }

        AffectTarget();
    }

    protected override void AffectPassedUnit(UIUnit passedUnit)
    {
        // The passed unit becomes the target, so AffectTarget hits it instead of the original
        // target.
        target = passedUnit;
        AffectTarget();
    }

    protected override void AffectTarget()
    {
        if (target != null)
        {
            if (!string.IsNullOrEmpty(attackEffectName))
            {
                EffectManager.instance.CreateTargetEffect(this, target);
            }
            else
            {
                if (string.IsNullOrEmpty(attackSoundName) == false)
                {
                    SoundManager.instance.Play(gameObject, attackSoundName);
                }
                target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }

        // Runs even with no target, so the petal always plays its explode animation before being
        // removed.
        StartCoroutine(AnimationChange());
    }

    private IEnumerator AnimationChange()
    {
        UI2DSpriteAnimation[] anims = GetComponents<UI2DSpriteAnimation>();
        for (int a = 0; a < anims.Length; ++a)
            anims[a].enabled = !anims[a].enabled;

        yield return new WaitForSeconds(explodeTime);
        Destroy(gameObject);
    }
}
