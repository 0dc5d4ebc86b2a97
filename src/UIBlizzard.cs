/*
 * Aims this magic at Location.zero with an empty target team array, so no team is passed on as a
 * target.
 */
using UnityEngine;

public class UIBlizzard : UIMagic 
{
	public override Location GetTargetLocation(UIUnit owner)
	{
		return (Location)Vector2.zero;
	}

	public override Team[] GetTargetTeams(Team ownerTeam)
	{
		return new Team[0];
	}
}
