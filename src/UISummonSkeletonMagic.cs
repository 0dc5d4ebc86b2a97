/*
 * After delay seconds, summons unitCount units, one per interval. Each appears at the magic target
 * plus locOffsets[i], with x mirrored when facing left, and gets the caster's level.
 */
using UnityEngine;
using System.Collections;

public class UISummonSkeletonMagic : UIMagic {

	/// <summary>
	/// Needs at least unitCount entries, since Summon indexes it by spawn number.
	/// </summary>
	public Vector2[] locOffsets;
	public string summonUnitNo = string.Empty;
	public int unitCount = 5;
	public float delay = 0.6f;
	public float interval = 0.2f;
	
	protected override void DoMagic () {
		if(!string.IsNullOrEmpty(attackEffectName)){
			EffectManager.instance.CreateLocationEffect(this, GetTargetLocation(ownerUnit), null);
		}
		StartCoroutine(Summon());
	}
	
	IEnumerator Summon () {
		yield return new WaitForSeconds(delay);
		
		for(int i = 0; i < unitCount; i++){
			Location targetLoc = GetTargetLocation(ownerUnit);
			// A facing x of 0 takes the mirrored branch.
			if(direction.x > 0){
				targetLoc += new Location(locOffsets[i]);
			}else{
				targetLoc += new Location((int)-locOffsets[i].x, (int)locOffsets[i].y);
			}
			
			UIUnit skeleton = UnitManager.instance.CreateUnit(summonUnitNo, targetLoc, ownerUnit.team);
			if(ownerUnit != null){
				skeleton.level = ownerUnit.level;
			}
			yield return new WaitForSeconds(interval);
		}
	}
}
