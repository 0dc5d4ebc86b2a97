/*
 * Mission met once every required deck unit appears in summonedUnits, compared by unit no. Met
 * flags live in the grid: SetComplete and GetComplete go straight to it, so unitRequirements order
 * must match grid order. On completion the reward condition goes to living, non-boss allies before
 * the base class's effect and mission replacement run.
 */
using UnityEngine;
using System.Collections.Generic;


public class UISummonMission : UIMission {

	public List<Unit> summonedUnits = new List<Unit>();

	/// <summary>
	/// Picks bronzeCount, silverCount and goldCount distinct deck units of each rank at random. A
	/// rank with fewer deck units than its count asks for as many as there are.
	/// </summary>
	public override bool InitRequirements() {
		buffLabel.text = reward.name;

		missionDescLabel.text = LocalizationManager.instance.GetText(missionDescId);

		unitRequirements.Clear();
		summonedUnits.Clear();
		NGUITools.DestroyChildren(unitGrid.transform);

		List<Unit> bronzeList = new List<Unit>();
		List<Unit> silverList = new List<Unit>();
		List<Unit> goldList = new List<Unit>();
		List<Unit> unitList = UnitManager.instance.GetDeckUnitsAll();
		for(int i=0; i<unitList.Count; ++i) {
			if(unitList[i].rank == CoinRank.Bronze) {
				bronzeList.Add(unitList[i]);
			}
			else if(unitList[i].rank == CoinRank.Silver) {
				silverList.Add(unitList[i]);
			}
			else if(unitList[i].rank == CoinRank.Gold) {
				goldList.Add(unitList[i]);
			}
		}

		// Requirements are appended bronze, then silver, then gold, and each is added to the grid
		// in the same step, so index i in unitRequirements is child i and flag i of the grid.
		for(int i=0; i<bronzeCount && bronzeList.Count > 0; ++i) {
			int idx = Random.Range(0, bronzeList.Count);
			unitRequirements.Add(bronzeList[idx]);
			unitGrid.AddUnit(bronzeList[idx], prefReqUnit);
			bronzeList.RemoveAt(idx);
		}
		for(int i=0; i<silverCount && silverList.Count > 0; ++i) {
			int idx = Random.Range(0, silverList.Count);
			unitRequirements.Add(silverList[idx]);
			unitGrid.AddUnit(silverList[idx], prefReqUnit);
			silverList.RemoveAt(idx);
		}
		for(int i=0; i<goldCount && goldList.Count > 0; ++i) {
			int idx = Random.Range(0, goldList.Count);
			unitRequirements.Add(goldList[idx]);
			unitGrid.AddUnit(goldList[idx], prefReqUnit);
			goldList.RemoveAt(idx);
		}
		CheckRequirements();

		return true;
	}

	public override bool CheckRequirements() {
		// Only sets flags and never clears them, so a requirement once summoned stays met until
		// InitRequirements runs again.
		for(int i=0; i<unitRequirements.Count; ++i) {
		for(int j=0; j<summonedUnits.Count; ++j) {
			if(summonedUnits[j].no == unitRequirements[i].no) {
				SetComplete(i);
				break;
			}
		}
		}

		// e.g. three requirements with two summoned show an active count of 2, so the check fails
		// until the third appears.
		if(GetComplete() == unitRequirements.Count) {
			return true;
		}
		return false;
	}

	protected override void SetComplete(int idx, bool complete = true) {
		unitGrid.SetActive(idx, complete);
	}
	protected override int GetComplete() {
		return unitGrid.GetActiveCount();
	}

	public override void OnCompleteMission() {
		summonedUnits.Clear();
		// Each ally that is not dead, destroyed or a boss unit gets a BuffEffect on itself and the
		// reward condition.
		List<UIUnit> units = UnitManager.instance.GetUnitList(UnitManager.GetAllyTeams(Team.Ally));
		for(int i=0; i<units.Count; ++i) {
			if(units[i].state != UnitState.Dead && units[i].state != UnitState.Destroy && (units[i] is UIBossUnit) == false) {
				EffectManager.instance.CreateTargetEffect("BuffEffect",  units[i], units[i]);
				units[i].AddCondition(reward);
			}
		}

		// The base effect and the next mission's scheduling run after the buff is applied.
		base.OnCompleteMission();
	}
}
