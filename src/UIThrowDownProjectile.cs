/*
 * A projectile that falls in a straight line from startHeight above its launch cell to
 * finishHeight above the target. It hits nothing in flight; on landing it works out the cell under
 * it, spawns the effect, damages the explode area, optionally shakes the camera and destroys
 * itself.
 */
using System.Collections;
using UnityEngine;

public class UIThrowDownProjectile : UIProjectile
{
    public float startHeight, finishHeight;
    /// <summary>
    /// The landing cell, set when MoveTo finishes and read by AffectTarget and subclasses.
    /// </summary>
    protected Location currLoc;

    public AreaType explodeAreaType;
    public Vector2 explodeAreaSize;

    public float explodeTime;

    public bool doCameraEffect = true;
    /// <summary>
    /// A rotation added to the flight angle. With the default 180, a straight drop gives 0 degrees.
    /// </summary>
    public float angleFactor = 180f;

    protected override IEnumerator MoveTo(Location targetLoc)
    {
        Vector3 targetPos = Location.ConvertToPosition(targetLoc) + Vector3.up * finishHeight;
        currLoc = startLocation;
        Vector3 startPos = Location.ConvertToPosition(startLocation);
        Vector3 movePos = targetPos - (startPos + Vector3.up * startHeight);
        direction = movePos.normalized;

        // The angle comes from the flight direction in degrees, negated. For a straight drop,
        // Atan2(0, -1) gives -180, and the default 180 factor brings it to 0.
        float angle = -180f / Mathf.PI * Mathf.Atan2(direction.x, direction.y) + angleFactor;

		// With a non-default factor, leftward or vertical flight gets another 180 degrees. For
		// example, direction (-0.6, -0.8) gives 143.13 plus 180.
		if (direction.x <= 0 && angleFactor != 180f)
			angle += 180f;

        transform.localPosition = startPos + Vector3.up * startHeight;
        transform.localRotation = Quaternion.Euler(Vector3.forward * angle);

        // Only the height is tested, so the fall ends once the object drops to the target's
        // height. If it starts at or below that height, it lands at once.
        while (transform.localPosition.y > targetPos.y)
        {
            transform.localPosition += direction * velocity * Time.deltaTime;
            yield return null;
        }

        // The landing cell uses the landing x with the launch row's position, so the impact stays
        // in the launch row.
        startPos.x = transform.localPosition.x;
        currLoc = Location.ConvertToLocation(startPos);

        AffectTarget();
    }

    /// <summary>
    /// Falling projectiles do nothing to units they pass.
    /// </summary>
    protected override void AffectPassedUnit(UIUnit passedUnit)
    {

    }

    protected override void AffectTarget()
    {
        if (!string.IsNullOrEmpty(attackEffectName))
            EffectManager.instance.CreateLocationEffect(this, currLoc, null);

        if (doDamage)
        {
            if (!string.IsNullOrEmpty(attackSoundName))
                SoundManager.instance.Play(gameObject, attackSoundName);

            var hitUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, explodeAreaSize);

            for (int i = 0; i < hitUnits.Count; i++)
                hitUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
        }
        if (doCameraEffect)
            UIBattleMap.instance.PlayCameraEffect(0.3f, 30);

        // Unlike the base path, destruction happens here because this MoveTo does not destroy the
        // object itself.
        Destroy(gameObject);
    }
}
