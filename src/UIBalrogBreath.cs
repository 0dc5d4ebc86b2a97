/*
 * Runs a boss breath attack over four steps 0.25 seconds apart while a looping sound plays. Even
 * steps put target effects on units in the area and have sub-unit 0 attack. Odd steps have
 * sub-unit 1 attack. A sub-unit attacks only while it is alive and the boss phase is above 0. The
 * audio is stopped at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBalrogBreath : UIMagic
{
	protected override void DoMagic()
	{
		StartCoroutine(Breath());
	}

	private IEnumerator Breath()
	{
		// The owner is cast to UIMultiBossUnit, and sub-units 0 and 1 are used.
		UIMultiBossUnit unit = ownerUnit as UIMultiBossUnit;

		SoundManager.instance.Play(ownerUnit.unitAudio, "RaidBossBressLoop", true);
		yield return new WaitForSeconds(0.12f);
		for (int i = 0; i < 4; i++)
		{
			if (i % 2 == 0)
			{
				// Targets are re-queried on each even step, at steps 0 and 2.
				List<UIUnit> targets = UnitManager.instance.GetUnitListByArea(GetTargetTeams(ownerUnit.team), GetTargetLocation(ownerUnit), attackAreaType, attackAreaSize);
				for (int j = 0; j < targets.Count; j++)
					EffectManager.instance.CreateTargetEffect(this, targets[j]);
				if (unit.subUnits[0].state != UnitState.Dead && unit.currPhaseNo > 0)
					unit.subUnits[0].DoAttack(true);
			}
			else
			{
				if (unit.subUnits[1].state != UnitState.Dead && unit.currPhaseNo > 0)
					unit.subUnits[1].DoAttack(true);
			}
			yield return new WaitForSeconds(0.25f);
		}

		ownerUnit.unitAudio.Stop();
	}
}
