/*
 * Summons a summonUnitNo unit at the target location for the caster's team. It passes magicValue
 * as the unit's summon damage rate and the caster's unitInfo as its summoner.
 */
using UnityEngine;

public class UIIceWall : UIMagic {
	public string summonUnitNo = string.Empty;

	protected override void DoMagic () {
		if(!string.IsNullOrEmpty(attackEffectName)){
			EffectManager.instance.CreateLocationEffect(this, GetTargetLocation(ownerUnit), null);
		}
		UIUnit iceWall = UnitManager.instance.CreateUnit(summonUnitNo, GetTargetLocation(ownerUnit), ownerUnit.team);
		(iceWall as UIIceWallUnit).summonDamageRate = magicInfo.magicValue;
		(iceWall as UIIceWallUnit).SetSummonerUnit(ownerUnit.unitInfo);
	}
}
