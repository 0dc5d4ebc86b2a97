/*
 * Runs a scripted phase change for a multi-part boss. The owner gets 9 seconds of invincibility,
 * every enemy shows a 5-second target effect, a light effect plays at Location.zero and the boss
 * moves to its next phase. Then every enemy takes attackDamage five times: four hits 0.21 seconds
 * apart, and a last hit after sub-unit 1 attacks. The waits total 0.66 + 1.5 + 0.33 + 2.17 + 4 ×
 * 0.21 + 0.86 + 0.76 = 7.12 seconds, inside the invincibility window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBalrogRage : UIMagic
{
	protected override void DoMagic()
	{
		StartCoroutine(Rage());
	}

	private IEnumerator Rage()
	{
		ownerUnit.AddCondition(UnitCondition.Invincibility, 9f);

		SoundManager.instance.Play(ownerUnit.unitAudio, "RaidBossImpact", false);

		yield return new WaitForSeconds(0.66f);

		List<UIUnit> enemies = UnitManager.instance.GetUnitList(GetTargetTeams(ownerUnit.team));

		for (int i = 0; i < enemies.Count; i++)
		{
			UITargetEffect eff = EffectManager.instance.CreateTargetEffect(this, enemies[i]).GetComponent<UITargetEffect>();
			eff.durationTime = 5f;
		}

		yield return new WaitForSeconds(1.5f);

		SoundManager.instance.Play(ownerUnit.unitAudio, "RaidBossChange", false);

		// attackEffectName is switched to "LightEffect" for this one effect and restored right
		// after.
		string tEffectName = attackEffectName;
		attackEffectName = "LightEffect";
		
		EffectManager.instance.CreateLocationEffect(this, Location.zero);
		
		attackEffectName = tEffectName;

		yield return new WaitForSeconds(0.33f);

		UIMultiBossUnit unit = ownerUnit as UIMultiBossUnit;

		unit.ChangeNextPhase();

		yield return new WaitForSeconds(2.17f);

		// The enemy list is fetched again after the phase change and again before the last hit, so
		// each hit uses the enemies present at that moment.
		enemies = UnitManager.instance.GetUnitList(GetTargetTeams(ownerUnit.team));
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < enemies.Count; j++)
				enemies[j].SetDamage(ownerUnit, attackDamage, ownerUnit.unitInfo.type);
			yield return new WaitForSeconds(0.21f);
		}

		yield return new WaitForSeconds(0.86f);

		unit.subUnits[1].DoAttack(true);

		yield return new WaitForSeconds(0.76f);

		enemies = UnitManager.instance.GetUnitList(GetTargetTeams(ownerUnit.team));
		for (int j = 0; j < enemies.Count; j++)
			enemies[j].SetDamage(ownerUnit, attackDamage, ownerUnit.unitInfo.type);
	}
}
