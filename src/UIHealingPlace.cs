/*
 * Healing magic centered on the caster that targets allied teams. With an effect name it spawns a
 * location effect over all allied units; otherwise it heals every ally in the area by
 * attackDamage.
 */
using UnityEngine;

public class UIHealingPlace : UIMagic {
	
	public override Location GetTargetLocation(UIUnit owner){
		return owner.currLocation;
	}
	
	public override Team[] GetTargetTeams (Team ownerTeam)
	{
		return UnitManager.GetAllyTeams(ownerTeam);
	}
	
	protected override void DoMagic () {
		if(!string.IsNullOrEmpty(attackEffectName)){
			EffectManager.instance.CreateLocationEffect(this, ownerUnit.currLocation, UnitManager.instance.GetUnitList(targetTeams));
		}else{
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize);
			for(int i = 0; i < targetUnits.Count; i++){
				targetUnits[i].SetHeal(attackDamage, true);
			}
		}
	}
}
