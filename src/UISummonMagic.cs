/*
 * Summons one summonUnitNo unit for the caster's team at the caster's location plus addLocation,
 * with the x offset scaled by facing. It spawns the effect there first when one is named.
 */
using UnityEngine;

public class UISummonMagic : UIMagic {

	public Vector2 addLocation;
	public string summonUnitNo = string.Empty;
	
	public override Location GetTargetLocation (UIUnit owner)
	{
		return owner.currLocation + new Location(new Vector2(addLocation.x*direction.x, addLocation.y));
	}
	
	protected override void DoMagic () {
		if(!string.IsNullOrEmpty(attackEffectName)){
			EffectManager.instance.CreateLocationEffect(this, GetTargetLocation(ownerUnit), null);
		}
		UnitManager.instance.CreateUnit(summonUnitNo, GetTargetLocation(ownerUnit), ownerUnit.team);
	}
}
