/*
 * Magic aimed at the origin location with an empty list of target teams.
 */
using UnityEngine;

public class UIFirePillar : UIMagic {
		
	public override Location GetTargetLocation(UIUnit owner){
		return (Location)Vector2.zero;
	}

	public override Team[] GetTargetTeams (Team ownerTeam)
	{
		return new Team[]{};
	}
}
