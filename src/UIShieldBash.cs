/*
 * Dashes the caster dashDistance along its facing over dashTimeRate of the cast time, making it
 * invincible meanwhile if it is targetable. It spawns a hit effect once for each enemy its area
 * touches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShieldBash : UIMagic {
	public float dashTimeRate = 0.2f;
	public int dashDistance = 8;
	/// <summary>
	/// Units already hit during the current dash; the list is cleared when a dash starts.
	/// </summary>
	private List<UIUnit> attackedUnits = new List<UIUnit>();
	
	public override Location GetTargetLocation (UIUnit owner)
	{
		return owner.currLocation + new Location(Vector2.right*direction.x*dashDistance);
	}
	
	protected override void DoMagic ()
	{
		StartCoroutine(DashAttack());
	}
	
	IEnumerator DashAttack () {
		attackedUnits.Clear();
		UICondition immune = null;
		float dashTime = dashTimeRate*magicInfo.castTime;
		if(ownerUnit != null && ownerUnit.isTargettable){
			immune = ownerUnit.AddCondition(UnitCondition.Invincibility, dashTime);
		}
		float dt = 0f;
		// Speed spreads the distance over the dash time: dashDistance 8 and castTime 1 give 0.2
		// seconds and a speed of 40.
		float speed = dashDistance/dashTime;
		while(dt < dashTime){
			if(ownerUnit != null && ownerUnit.isTargettable && ownerUnit.CheckMovableDirection(direction)){
				ownerUnit.Move(direction, speed);
			}
			
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, ownerUnit.currLocation, attackAreaType, attackAreaSize);
			for(int i = 0; i < targetUnits.Count; i++){
				if(!attackedUnits.Contains(targetUnits[i])){
					EffectManager.instance.CreateTargetEffect(this, targetUnits[i]);
					attackedUnits.Add(targetUnits[i]);
				}
			}
			
			dt += Time.deltaTime;
			yield return null;
		}
		// The invincibility condition is removed only if it was added.
		if(immune != null){
			immune.Remove();
		}
	}
}
