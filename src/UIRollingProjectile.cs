/*
 * Linear projectile that spins while it travels and checks a zero-size line area under itself each
 * frame.
 */
using UnityEngine;
using System.Collections;

public class UIRollingProjectile : UILinearProjectile
{
	public float rotateValue;

	protected override IEnumerator MoveTo(Location targetLoc)
	{
		Vector3 targetPos = Location.ConvertToPosition(targetLoc);
		// Unlike the base loop, the target cell is not refreshed, so the projectile flies to where
		// the target stood at launch.
		Location currLoc = startLocation;
		Vector3 startPos = Location.ConvertToPosition(startLocation);
		direction = (targetPos - startPos).normalized;
		while ((currLoc.x - targetLoc.x) * direction.x < 0)
		{
			transform.localPosition += direction * velocity * Time.deltaTime;
			startPos += direction * velocity * Time.deltaTime;
			currLoc = Location.ConvertToLocation(startPos);
			// The z angle increases by rotateValue degrees per second.
			transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + rotateValue * Time.deltaTime);
			// The configured attack area and immunity setting are not used here; a zero-size Line
			// query is used instead.
			var passedUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, AreaType.Line, Vector2.zero);

			for (int i = 0; i < passedUnits.Count; i++)
				AffectPassedUnit(passedUnits[i]);

			yield return null;
		}
		AffectTarget();
	}
}
