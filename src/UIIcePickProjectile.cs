/*
 * Drops an ice pick from startHeight above the start tile toward a point finishHeight above the
 * target tile, rotated along its path. Each time its ground cell changes, it checks the attack
 * area for a unit tall enough to be struck at the pick's current height. On a strike, or when it
 * falls to the target height, it plays the sound and affects every unit in the explode area around
 * currLoc. Whether damage is dealt depends on doDamage. It then swaps animations and is destroyed
 * after explodeTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIIcePickProjectile : UIThrowDownProjectile
{
    protected override IEnumerator MoveTo(Location targetLoc)
    {
        Vector3 targetPos = Location.ConvertToPosition(targetLoc) + Vector3.up * finishHeight;
        currLoc = startLocation;

        Vector3 startPos = Location.ConvertToPosition(startLocation);
        Vector3 movePos = targetPos - (startPos + Vector3.up * startHeight);
        direction = movePos.normalized;

        // 57.29578 converts radians to degrees. Atan2(x, y) measures the angle from the up axis,
        // which is then negated and offset by -90. For example, a direction of (1, 0) gives -90 -
        // 90 = -180.
        float angle = -57.29578f * Mathf.Atan2(direction.x, direction.y) - 90;

        transform.localPosition = startPos + Vector3.up * startHeight;
        transform.localRotation = Quaternion.Euler(Vector3.forward * angle);

        // The flight ends on height rather than on x, because the pick is falling toward a raised
        // end point.
        while (transform.localPosition.y > targetPos.y)
        {
            transform.localPosition += direction * velocity * Time.deltaTime;
            // Only x is copied, so startPos stays on the ground row and the grid location follows
            // horizontal progress alone.
            startPos.x = transform.localPosition.x;
            {
                Location loc = Location.ConvertToLocation(startPos);
                // The area query runs only when the grid cell changes, not every frame.
                if (currLoc != loc)
                {
                    currLoc = loc;

                    List<UIUnit> passUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, attackAreaType, attackAreaSize);
                    for (int a = 0; a < passUnits.Count; ++a)
                    {
                        // A unit counts as struck only if its top (position y plus sizeHeight) is
                        // above the pick's current height.
                        if (passUnits[a].sizeHeight + passUnits[a].currPosition.y > transform.localPosition.y)
                        {
                            AffectPassedUnit(passUnits[a]);
                            yield break;
                        }
                    }
                }
            }

            yield return null;
        }

        // currLoc is refreshed from the final position so the explosion is centred where the pick
        // stopped.
        startPos.x = transform.localPosition.x;
        currLoc = Location.ConvertToLocation(startPos);

        AffectTarget();
    }

    protected override void AffectPassedUnit(UIUnit passedUnit)
    {
        // The passed unit is not used itself; any hit goes through the area explosion at currLoc.
        AffectTarget();
    }

    protected override void AffectTarget()
    {
        if (string.IsNullOrEmpty(attackSoundName) == false)
        {
            SoundManager.instance.Play(gameObject, attackSoundName);
        }

        List<UIUnit> targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, explodeAreaSize);
        for (int a = 0; a < targetUnits.Count; ++a)
        {
            if (string.IsNullOrEmpty(attackEffectName) == false)
            {
                EffectManager.instance.CreateTargetEffect(this, targetUnits[a]);
            }

            if (doDamage)
            {
                targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }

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
