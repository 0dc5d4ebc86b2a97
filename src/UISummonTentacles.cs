/*
 * After delay seconds, summons unitCount units, one per interval, at random spots within
 * ±locAreaSize around the magic target, and gives each the caster's level.
 */
using UnityEngine;
using System.Collections;

public class UISummonTentacles : UIMagic {
	public Vector2 locAreaSize;
	public string summonUnitNo = string.Empty;
	public int unitCount = 4;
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
			// Casting to int truncates toward zero, so locAreaSize.x 3 gives offsets from -2 to 2
			// except at the exact ends, with 0 twice as likely as any other value.
			targetLoc += new Location((int)(locAreaSize.x*Random.Range(-1f,1f)), (int)(locAreaSize.y*Random.Range(-1f,1f)));
			UIUnit tentacle = UnitManager.instance.CreateUnit(summonUnitNo, targetLoc, ownerUnit.team);
			if(ownerUnit != null){
				tentacle.level = ownerUnit.level;
			}
			yield return new WaitForSeconds(interval);
		}
	}
}
