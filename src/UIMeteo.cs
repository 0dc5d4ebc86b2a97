/*
 * Drops magicCount meteors, one every 0.11 real-time seconds. Each is aimed at the mirrored
 * magicLocation plus a random x offset from -locOffset up to but not including locOffset, and is
 * launched from 20 units behind along the facing x.
 */
using UnityEngine;
using System.Collections;

public class UIMeteo : UIMagic {
	public int locOffset = 8;
	public int magicCount = 5;
	
	public override Location GetTargetLocation (UIUnit owner)
	{
		if(direction.x < 0){
			return owner.currLocation + new Location((int)-magicLocation.x, (int)magicLocation.y);
		}
		return owner.currLocation + new Location(magicLocation);
	}
	
	protected override void DoMagic ()
	{
		StartCoroutine(ThrowMeteo());
	}
	
	IEnumerator ThrowMeteo () {
		for(int i = 0; i < magicCount; i++){
			Location currLoc = GetTargetLocation(ownerUnit);
			currLoc += new Location(Vector2.right*Random.Range(-locOffset, locOffset));
			Location createLoc = currLoc + new Location((int)(-20f*direction.x),0);
			
			// attackObjectId is borrowed for each meteor so CreateProjectile spawns this magic's
			// effect, then it is restored.
			string orgProjectile = ownerUnit.unitInfo.attackObjectId;
			ownerUnit.unitInfo.attackObjectId = attackEffectName;
			GameObject projObj = EffectManager.instance.CreateProjectile(ownerUnit, Location.ConvertToPosition(createLoc), currLoc);
			if(projObj != null){
				UIProjectile proj = projObj.GetComponent<UIProjectile>();
				proj.SetByOtherAttackObject(this);
				proj.startLocation = createLoc;
			}
			ownerUnit.unitInfo.attackObjectId = orgProjectile;
			
			// WaitForSecondsRealtime keeps the spacing between meteors independent of
			// Time.timeScale.
			yield return new WaitForSecondsRealtime(0.11f);
		}
	}
}
