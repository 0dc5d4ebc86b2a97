using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Flies along an arc with constant horizontal speed velocity and vertical speed changed by gravity
/// each frame, rotating to match the slope. The flight ends when the ground x reaches the target x.
/// Passing units are ignored. On landing it hits the target alone when the area type is OneTarget
/// and the target still exists, otherwise every unit in the attack area at currLoc. Either way it
/// spawns the effect, or else plays the sound and deals damage, then destroys itself.
/// </summary>
public class UIParabolaProjectile : UIProjectile
{
    [SerializeField]
    private float targetHeight = 0;
    [SerializeField]
    private float gravity = -500;
    public float angleFactor = 0;

    protected Location currLoc;

    protected override IEnumerator MoveTo(Location targetLoc)
    {
        Vector3 targetPos = Location.ConvertToPosition(targetLoc);
        currLoc = startLocation;

        Vector3 startPos = Location.ConvertToPosition(startLocation);
        // Height of the drawn position above the start tile, minus targetHeight; the arc is solved
        // to drop by this amount.
        float heightDiff = transform.localPosition.y - startPos.y - targetHeight;
        // Flight time from horizontal distance. For example, 400 units at velocity 200 gives 2 s.
        float finTime = Mathf.Abs(targetPos.x - startPos.x) / velocity;
        float velOrgY = (heightDiff - 0.5f * gravity * finTime * finTime) / finTime;
        // Treats the shot as launched orgTime earlier on a symmetric arc. With heightDiff 100,
        // gravity -500 and finTime 2: velOrgY is 550, orgTime is 0.2 and velY starts at 450. Over
        // 2 s that gives 450*2 - 250*4 = -100, exactly heightDiff downward.
        float orgTime = (2 * velOrgY / (-gravity)) - finTime;  // y초 전에 발사한 것으로 간주.

        float velY = velOrgY + gravity * orgTime;

        direction = (targetPos - startPos).normalized;

        while ((currLoc.x - targetLoc.x) * direction.x < 0)
        {
            float angle = 0;
            if (direction.x > 0)
            {
                // The angle follows the current velocity slope and is mirrored for leftward
                // flight; angleFactor is added in both cases.
                angle = 57.29578f * Mathf.Atan2(velY, velocity) + angleFactor;
            }
            else
            {
                angle = -57.29578f * Mathf.Atan2(velY, velocity) + angleFactor;
            }

            transform.localRotation = Quaternion.Euler(Vector3.forward * angle);
            transform.localPosition += (direction * velocity + Vector3.up * velY) * Time.deltaTime;

            // startPos advances only on x, so it tracks the ground point used for the grid
            // location and the end test.
            startPos += Vector3.right * direction.x * velocity * Time.deltaTime;
            currLoc = Location.ConvertToLocation(startPos);
            // Gravity is applied per frame, so the path approximates the solved arc.
            velY += gravity * Time.deltaTime;
            yield return null;
        }

        AffectTarget();
    }

    /// <summary>
    /// Empty on purpose in effect: units under the arc are not hit.
    /// </summary>
    protected override void AffectPassedUnit(UIUnit passedUnit)
    {
    }

    protected override void AffectTarget()
    {
        // If the target has died, even a OneTarget shot falls back to the area query at the
        // landing cell.
        if (target != null && attackAreaType == AreaType.OneTarget)
        {
            if( string.IsNullOrEmpty(attackEffectName) == false)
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
        else
        {
            targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, attackAreaType, attackAreaSize);
            
            if (string.IsNullOrEmpty(attackEffectName) == false)
            {
                for (int a = 0; a < targetUnits.Count; ++a)
                {
                    EffectManager.instance.CreateTargetEffect(this, targetUnits[a]);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(attackSoundName) == false)
                {
                    SoundManager.instance.Play(gameObject, attackSoundName);
                }

                for (int a = 0; a < targetUnits.Count; ++a)
                {
                    targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
                }
            }
        }

        Destroy(gameObject);
    }
}
