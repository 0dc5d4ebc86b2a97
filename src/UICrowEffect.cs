/*
 * Sweeps a point horizontally from attackAreaSize.x cells behind the target cell to the same
 * distance past it. The sweep runs in the direction set by direction.x, and each unit the point
 * passes is affected once. Then the object waits out the rest of durationTime and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICrowEffect : UILocationEffect
{
	public float attackSpeed = 20f;

	private List<UIUnit> affectedUnits = new List<UIUnit>();

	protected override void Start ()
	{
		var twp = GetComponentInChildren<TweenPosition>();

		// A positive direction.x mirrors both tween endpoints horizontally so the visual faces the
		// attack.
		if(direction.x > 0)
		{
			twp.from.x *= -1;
			twp.to.x *= -1;
		}

		twp.PlayForward();
		
		base.Start();
	}

	protected override IEnumerator AffectLocation()
	{
		float startTime = Time.time;

		Location startLoc;
		Location finishLoc;

		if(direction.x > 0) 
		{
			startLoc = new Location(targetLocation.x - (int) attackAreaSize.x, targetLocation.y);
			finishLoc = new Location(targetLocation.x + (int) attackAreaSize.x, targetLocation.y);
		}
		else
		{
			startLoc = new Location(targetLocation.x + (int) attackAreaSize.x, targetLocation.y);
			finishLoc = new Location(targetLocation.x - (int) attackAreaSize.x, targetLocation.y);
		}

		Location prevLoc = startLoc;
		Vector3 startPos = Location.ConvertToPosition(startLoc);
		// Multiplying by direction.x lets one test work for both facings; the loop ends once the
		// point reaches or passes finishLoc.
		while((prevLoc.x - finishLoc.x) * direction.x < 0)
		{
			startPos += direction * attackSpeed * Time.deltaTime;
			prevLoc = Location.ConvertToLocation(startPos);

			var passedUnits = UnitManager.instance.GetUnitListByArea(targetTeams, prevLoc, AreaType.Square, Vector2.up * 2, false);
			for(int i = 0; i < passedUnits.Count; i++)
				AffectPassedUnit(passedUnits[i]);
			
			yield return null;
		}

		// Waits only for the part of durationTime that the sweep has not already used.
		yield return new WaitForSeconds(startTime + durationTime - Time.time);

		Destroy(gameObject);
	}

	private void AffectPassedUnit(UIUnit passedUnit)
	{
		// Drops destroyed or dead entries while searching and returns early if this unit was
		// already affected, so each unit is hit at most once per sweep.
		for(int i = 0; i < affectedUnits.Count; i++)
		{
			// 삭제되었거나 죽은 유닛이라면
			if(affectedUnits[i] == null || affectedUnits[i].state == UnitState.Dead || affectedUnits[i].state == UnitState.Destroy)
			{
				affectedUnits.RemoveAt(i); i--;
			}
			else if(affectedUnits[i] == passedUnit) return;
		}

		affectedUnits.Add(passedUnit);

		if(!string.IsNullOrEmpty(attackEffectName))
			EffectManager.instance.CreateTargetEffect(this, passedUnit);
		else
			passedUnit.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
	}
}
