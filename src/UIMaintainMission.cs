/*
 * Mission met only while each required unit has a living ally on the field, so a met requirement
 * can become unmet again.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIMaintainMission : UISummonMission {

	public override bool CheckRequirements() {
		List<UIUnit> units = UnitManager.instance.GetUnitList(new Team[] { Team.Ally });
		for(int i=0; i<unitRequirements.Count; ++i) {
		int j = 0;
		for(; j<units.Count; ++j) {
			if(units[j].state != UnitState.Dead && units[j].state != UnitState.Destroy && units[j].unitInfo.no == unitRequirements[i].no) {
				SetComplete(i, true);
				break;
			}
		}
			// No living match was found, so the requirement is marked unmet.
			if(j == units.Count) {
				SetComplete(i, false);
			}
		}

		if(GetComplete() == unitRequirements.Count) {
			return true;
		}
		return false;
	}
}
