/*
 * Collects the units of the target teams inside an area around the target location. Each one gets
 * either a per-target effect or a forced push along the attack direction. The object is destroyed
 * once the push duration has passed.
 */
using UnityEngine;
using System.Collections;

public class UIAreaPushEffect : UILocationEffect
{
	public Vector2 effectAreaSize;
	public int moveLoc;

	protected override IEnumerator AffectLocation()
	{
		this.targetUnits = UnitManager.instance.GetUnitListByArea(this.targetTeams, this.targetLocation, this.attackAreaType, effectAreaSize);
		
		for (int i = 0; i < targetUnits.Count; ++i)
		{
			if (!string.IsNullOrEmpty(attackEffectName))
			{
				EffectManager.instance.CreateTargetEffect(this, targetUnits[i]);
			}
			else
			{
				// The push sign comes from the facing: moveLoc 2 with direction.x -1 gives
				// Location(-2, 0). With an empty unit list, the loop is skipped and the object
				// only waits.
				targetUnits[i].ForceMovement(new Location(moveLoc * (int)this.direction.x, 0), this.durationTime);
			}
		}

		yield return new WaitForSeconds(this.durationTime);
		Destroy(this.gameObject);
	}
}
