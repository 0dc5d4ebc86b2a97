/*
 * Spawns one projectile of this magic's effect at the target location, aimed at that same
 * location. It temporarily borrows the owner's attackObjectId so CreateProjectile picks this
 * effect.
 */
using UnityEngine;

public class UIIcePillar : UIMagic {

	protected override void DoMagic () {
		string temp = ownerUnit.unitInfo.attackObjectId;
		ownerUnit.unitInfo.attackObjectId = attackEffectName;
		Location loc = GetTargetLocation(ownerUnit);
		GameObject projObj = EffectManager.instance.CreateProjectile(ownerUnit, Location.ConvertToPosition(loc), loc);
		if(projObj != null){
			UIProjectile proj = projObj.GetComponent<UIProjectile>();
			proj.SetByOtherAttackObject(this);
			proj.startLocation = loc;
		}
		ownerUnit.unitInfo.attackObjectId = temp;
	}
}
