/*
 * Fires one projectile of this magic's effect from the owner's projectilePosition to the magic
 * target. It borrows and then restores the owner's attackObjectId so CreateProjectile spawns that
 * effect.
 */
using UnityEngine;

public class UIProjectileMagic : UIMagic {
	
	protected override void DoMagic ()
	{
		string temp = ownerUnit.unitInfo.attackObjectId;
		ownerUnit.unitInfo.attackObjectId = attackEffectName;
		targetLocation = GetTargetLocation(ownerUnit);
		GameObject projObj = EffectManager.instance.CreateProjectile(ownerUnit, ownerUnit.projectilePosition, targetLocation);
		if(projObj != null){
			UIAttackObject proj = projObj.GetComponent<UIAttackObject>();
			proj.SetByOtherAttackObject(this);
		}
		ownerUnit.unitInfo.attackObjectId = temp;
	}
}
