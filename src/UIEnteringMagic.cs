/*
 * Centres the magic on the caster's own location against enemy teams, and plays a battle-map
 * camera effect with 0.3 and 30 before the base DoMagic runs.
 */
using UnityEngine;

public class UIEnteringMagic : UIMagic
{
	public override Location GetTargetLocation(UIUnit owner)
	{
		return owner.currLocation;
	}

	public override Team[] GetTargetTeams(Team ownerTeam)
	{
		return UnitManager.GetEnemyTeams(ownerTeam);
	}

	protected override void DoMagic()
	{
		UIBattleMap.instance.PlayCameraEffect(0.3f, 30f);
		base.DoMagic();
	}
}
