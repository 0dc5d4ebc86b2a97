/*
 * Spawns hatchCount units, or that many location effects when an effect name is set, at random
 * spots around the magic target, clamped into the map. Every changeInterval casts, hatchCount
 * grows by changeCount. With destroyParent set, the caster is removed once the rest of the cast
 * time has passed.
 */
using UnityEngine;
using System.Collections;

public class UIHatchMagic : UIMagic {
	public string hatchUnitNo = string.Empty;
	public int hatchCount = 1;
	public int changeInterval = 0;
	public int changeCount = 0;
	public Vector2 hatchRange;
	public bool destroyParent;
	private int currInterval = 0;
	
	public override Location GetTargetLocation (UIUnit owner)
	{
		Location loc = base.GetTargetLocation (owner);
		// Integer Random.Range excludes its maximum, so hatchRange.x 3 gives x offsets from -3 to
		// 2.
		loc.x += Random.Range (-(int)hatchRange.x, (int)hatchRange.x);
		loc.y += Random.Range (-(int)hatchRange.y, (int)hatchRange.y);
		loc = UIBattleMap.instance.MoveLocationInMap (loc);
		return loc;
	}
	
	protected override void DoMagic ()
	{
		for(int i = 0; i < hatchCount; i++){
			Location loc = GetTargetLocation(ownerUnit);
			if(!string.IsNullOrEmpty(attackEffectName)){
				EffectManager.instance.CreateLocationEffect(this, loc, null);
			}else if(ownerUnit != null){
				UIUnit createdUnit = UnitManager.instance.CreateUnit(hatchUnitNo, loc, ownerUnit.team);
				createdUnit.level = ownerUnit.level;
			}
		}
		if(changeInterval != 0){
			currInterval++;
			if(currInterval%changeInterval == 0){
				hatchCount += changeCount;
			}
		}
		if(destroyParent){
			// The delay is the part of castTime left after castDelay: castDelay 0.6 and castTime 2
			// give a 0.8 second wait.
			StartCoroutine(DestroyOwnerUnit((1f-castDelay)*magicInfo.castTime));
		}
	}
	
	IEnumerator DestroyOwnerUnit (float delay)
	{
		yield return new WaitForSeconds(delay);
		if(ownerUnit != null){
			ownerUnit.RemoveObject();
		}
	}
}
