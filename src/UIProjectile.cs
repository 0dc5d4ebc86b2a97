/*
 * Base class for attack projectiles. SetAttackingUnit scales the speed and sets the launch cell
 * from the attacker, and Start then runs MoveTo. MoveTo steps the projectile toward the target
 * each frame and passes the units under its area to AffectPassedUnit. On arrival it calls
 * AffectTarget and destroys the object; subclasses supply both hooks and may replace MoveTo.
 */
using UnityEngine;

public abstract class UIProjectile : UIAttackObject
{
	public Location startLocation;
	public float velocity;
	public Vector2 projectileSize = new Vector2(1f, 3f);

	protected abstract void AffectPassedUnit(UIUnit passedUnit);
	
	protected abstract void AffectTarget();

	protected virtual void Start()
	{
		StartCoroutine(MoveTo(targetLocation));
	}

	public override void SetAttackingUnit(UIUnit atkUnit)
	{
		base.SetAttackingUnit(atkUnit);

		// Speed is multiplied by the larger of attackSpeed and minAttackMotionSpeed, so velocity
		// 10 with attackSpeed 1.5 and a minimum of 1 becomes 15. Each further call multiplies it
		// again.
		if (atkUnit.attackSpeed > atkUnit.minAttackMotionSpeed)
			velocity *= atkUnit.attackSpeed;
		else
			velocity *= atkUnit.minAttackMotionSpeed;

		startLocation = Location.ConvertToLocation(atkUnit.projectilePosition);
		// The row comes from the attacker's current cell, so the projectile stays in that lane.
		startLocation.y = atkUnit.currLocation.y;
		transform.localScale *= atkUnit.unitInfo.unitScale;
	}

	protected virtual System.Collections.IEnumerator MoveTo(Location targetLoc)
	{
		Vector3 targetPos = Location.ConvertToPosition(targetLoc);
		Location currLoc = startLocation;
		Vector3 startPos = Location.ConvertToPosition(startLocation);
		direction = (targetPos - startPos).normalized;
		// The loop runs while the current cell is still short of the target along the travel
		// direction. With direction.x 1, x 3 against a target at 8 gives -5, so it continues;
		// reaching 8 gives 0, so it stops. A zero direction.x ends the loop at once.
		while ((currLoc.x - targetLoc.x) * direction.x < 0)
		{
			transform.localPosition += direction * velocity * Time.deltaTime;
			// startPos tracks the path separately from the transform, so offsets added to the
			// transform do not shift currLoc.
			startPos += direction * velocity * Time.deltaTime;
			currLoc = Location.ConvertToLocation(startPos);

			// No unit is skipped for having been hit already, so the same unit can be passed on
			// several frames.
			var passedUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, attackAreaType, projectileSize, ignoreImmuneUnit);

			for (int i = 0; i < passedUnits.Count; i++)
				AffectPassedUnit(passedUnits[i]);

			yield return null;

			// A live target updates the stop cell, but the direction set before the loop stays
			// fixed.
			if (target != null)
				targetLoc = target.currLocation;
		}
		AffectTarget();
		
		Destroy(gameObject);
	}
}
