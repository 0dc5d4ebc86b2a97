/*
 * Sweeps a narrow strip of width effWidth across the attack area, one cell per delayTime, damaging
 * each enemy once when the strip reaches it. The sweep runs left to right when stepRight matches
 * the facing and in reverse otherwise. Three stacked effects at heights 0, 1 and 2 are tweened
 * along the same path.
 */
using UnityEngine;
using System.Collections;

public class UIStepAttackMagic : UILocationAttackMagic {
	public int effWidth;
	public bool stepRight = true;
	public float delayTime = 0.1f;
	GameObject[] stepEffects = new GameObject[3];
		
	protected override void DoMagic ()
	{
		if(!string.IsNullOrEmpty(attackEffectName)){
			// Setting y to 0 also grounds the area that StepMagic checks, since both read
			// targetLocation.
			targetLocation.y = 0;
			stepEffects[0] = EffectManager.instance.CreateLocationEffect(this, targetLocation, null);
			stepEffects[1] = EffectManager.instance.CreateLocationEffect(this, targetLocation + new Location(0,1), null);
			stepEffects[2] = EffectManager.instance.CreateLocationEffect(this, targetLocation + new Location(0,2), null);
		}
		StartCoroutine(StepMagic());
	}
	
	IEnumerator StepMagic () {
		// The candidate list is taken once, at the start of the sweep; units that enter the area
		// later are not hit.
		targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize);
		Location currLocation = targetLocation;
		Vector2 currAreaSize = attackAreaSize;
		currAreaSize.x = effWidth;
		bool currStepRight = stepRight;
		if(direction.x < 0){
			currStepRight = !stepRight;
		}
		// The sweep spans attackAreaSize.x minus effWidth on each side: area 5 and width 1 run
		// from x-4 to x+4, nine steps.
		Location leftLoc = targetLocation - new Location(Vector2.right*(attackAreaSize.x-effWidth));
		Location rightLoc = targetLocation + new Location(Vector2.right*(attackAreaSize.x-effWidth));
		if(currStepRight){
			// stepEffects are only set when attackEffectName is non-empty, so unset entries are
			// skipped.
			for(int i = 0; i < stepEffects.Length; i++){
				if(stepEffects[i] == null) continue;
				TweenPosition ele = stepEffects[i].GetComponent<TweenPosition>();
				ele.from = Location.ConvertToPosition(leftLoc+new Location(0,i));
				ele.to = Location.ConvertToPosition(rightLoc+new Location(0,i));
				// Tween duration matches the sweep span times delayTime (8 cells × 0.1 seconds =
				// 0.8 seconds) and also sets the effect's lifetime.
				ele.duration = (rightLoc.x - leftLoc.x)*delayTime;
				stepEffects[i].GetComponent<UILocationEffect>().durationTime = ele.duration;
				ele.PlayForward();
			}
			
			for(int x = leftLoc.x; x <= rightLoc.x; x++){
				currLocation.x = x;
				Rect targetRect = Location.GetRectByArea(currLocation, attackAreaType, currAreaSize);
				
				for(int j = 0; j < targetUnits.Count; j++){
					if(targetUnits[j].ExistsLocationRect(targetRect)){
						targetUnits[j].SetDamage(ownerUnit, attackDamage, magicInfo.type, elementRate, true);
						// Removing a hit unit and stepping j back keeps the index on the next unit
						// and stops the same unit being hit again.
						targetUnits.RemoveAt(j);
						j--;
					}
				}
				yield return new WaitForSeconds(delayTime);
			}
		}else{
			for(int i = 0; i < stepEffects.Length; i++){
				if(stepEffects[i] == null) continue;
				TweenPosition ele = stepEffects[i].GetComponent<TweenPosition>();
				ele.from = Location.ConvertToPosition(rightLoc+new Location(0,i));
				ele.to = Location.ConvertToPosition(leftLoc+new Location(0,i));
				ele.duration = (rightLoc.x - leftLoc.x)*delayTime;
				stepEffects[i].GetComponent<UILocationEffect>().durationTime = ele.duration;
				ele.PlayForward();
			}
			// Mirror of the rightward sweep, stepping from rightLoc down to leftLoc.
			for(int x = rightLoc.x; x >= leftLoc.x; x--){
				currLocation.x = x;
				Rect targetRect = Location.GetRectByArea(currLocation, attackAreaType, currAreaSize);
				
				for(int j = 0; j < targetUnits.Count; j++){
					if(targetUnits[j].ExistsLocationRect(targetRect)){
						targetUnits[j].SetDamage(ownerUnit, attackDamage, magicInfo.type, elementRate, true);
						targetUnits.RemoveAt(j);
						j--;
					}
				}
				yield return new WaitForSeconds(delayTime);
			}
		}
	}
}
