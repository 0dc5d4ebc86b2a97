/*
 * Fires ballCount drop-down projectiles at the caster's magic target, with ball i shifted
 * i*locOffset along the facing x (locOffset 2, ballCount 3: shifts 0, 2 and 4).
 */
using UnityEngine;

public class UIFireCanon : UIMagic {
	public int locOffset = 0;
	public int ballCount = 3;

	public override Location GetTargetLocation (UIUnit owner) {
		return owner.currLocation + Location.ApplyDirection((Location)magicLocation, direction);
	}
	protected override void DoMagic ()
	{
		string temp = ownerUnit.unitInfo.attackObjectId;
		// The owner's attackObjectId is borrowed so CreateProjectile spawns this magic's effect,
		// and it is restored after the loop.
		ownerUnit.unitInfo.attackObjectId = attackEffectName;
		for(int i = 0; i < ballCount; i++){
			Location targetLoc = GetTargetLocation(ownerUnit);
			targetLoc.x += (int)(locOffset*direction.x*i);
			GameObject projObj = EffectManager.instance.CreateProjectile(ownerUnit, ownerUnit.currPosition, targetLoc);
			if(projObj != null){
				UIThrowDownProjectile proj = projObj.GetComponent<UIThrowDownProjectile>();
				proj.SetByOtherAttackObject(this);
				proj.startHeight = ownerUnit.projectilePosition.y;
			}
		}
		ownerUnit.unitInfo.attackObjectId = temp;
	}
}
