/*
 * A summoned ice wall copies the summoner's stats, scaled by its rates, and places a blocking
 * object on its own grid location. On death the blocking object is removed before the base death
 * runs, and OnDestroy removes the unit while both managers still exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIIceWallUnit : UIUnit
{
	public UIBlockingObject blockEffect;
	public float summonDamageRate = 1.0f;
	public float summonHealthRate = 1.0f;

	public void SetSummonerUnit(Unit summoner)
	{
		// Damage is rounded up: a summoner damage of 120 with a rate of 0.5 gives 60.
		unitInfo.attackDamage = Mathf.CeilToInt(summoner.GetDamage(1) * summonDamageRate);
		unitInfo.health = Mathf.CeilToInt(summoner.GetMaxLife(1) * summonHealthRate);
		unitInfo.level = summoner.level;

		direction = Vector3.left;
		blockEffect.SetAttackingUnit(this);
		blockEffect.targetLocation = Location.ConvertToLocation(thisTransform.localPosition);
	}

	protected override IEnumerator Die()
	{
		UIBattleMap.instance.RemoveBlockingObject(blockEffect);
		yield return StartCoroutine(base.Die());
	}

	void OnDestroy()
	{
		if (UnitManager.instance != null && UIBattleMap.instance != null)
			RemoveObject();
	}
}
