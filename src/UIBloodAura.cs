/*
 * Makes this magic target the owner's ally teams.
 */
using UnityEngine;

public class UIBloodAura : UIMagic
{
	public override Team[] GetTargetTeams(Team ownerTeam)
	{
		return UnitManager.GetAllyTeams(ownerTeam);
	}
}
