/*
 * Area attack on enemy teams at the caster's location plus locOffset, with the offset's x mirrored
 * when the caster faces left.
 */
using UnityEngine;

public class UILocationAttackMagic : UIMagic {

	public Vector2 locOffset;
	
	public override Location GetTargetLocation (UIUnit owner)
	{
		Vector2 loc = locOffset;
		if(owner.direction.x < 0){
			loc.x *= -1;
		}
		return owner.currLocation + new Location(loc);
	}
	
	public override Team[] GetTargetTeams (Team ownerTeam)
	{
		return UnitManager.GetEnemyTeams(ownerTeam);
	}
}
