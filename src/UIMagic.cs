/*
 * Base for castable skills: it runs a cooldown coroutine, casts through the owner unit, and on
 * PlayMagic either damages enemies in an area or spawns a location effect. Init stores the owner
 * and the Magic data and starts the cooldown if isActivate is set. WaitCoolTime waits until the
 * owner has finished entering (auto magic only), the stage is playing and coolTime has passed,
 * then clears wait, which makes isUsable true. Auto magic then tries CastMagic every 0.2 seconds
 * until one succeeds, and each cast restarts the cooldown with magicInfo.coolTime.
 */
using UnityEngine;
using System.Collections;

public class UIMagic : UIAttackObject {
	public Magic magicInfo;
	public Color alertColor = Color.white;
	public Vector2 magicLocation = Vector2.zero;
	public bool isAuto = false;
	public float castMotionLength = 1f;
	public float castDelay = 1f;
	public bool isActivate = false;
	public bool castIfTargetExists = false;
	protected IEnumerator wait;
	private IEnumerator running;

	public float castSpeed {
		// Ratio of the authored motion length to the configured cast time: castMotionLength 1 and
		// castTime 2 give 0.5.
		get { return castMotionLength/magicInfo.castTime; }
	}
	private bool _isUsable = true;
	public bool isUsable {
		// A running cooldown coroutine keeps wait set, so the magic stays unusable until
		// WaitCoolTime finishes its wait.
		get { return _isUsable && wait == null; }
		set { _isUsable = value; }
	}
	public float startWaitTime {get;set;}
	public float coolTime {get;set;}
	public float remainTime {
		get { return startWaitTime + coolTime - Time.time; }
	}
	public bool targetExists {
		get {
			if(UnitManager.instance.GetUnitListByArea(targetTeams, GetTargetLocation(ownerUnit), attackAreaType, attackAreaSize, ignoreImmuneUnit).Count > 0){
				return true;
			}
			return false;
		}
	}
	
	public override void SetAttackingUnit (UIUnit atkUnit)
	{
		// Damage is the owner's attack scaled by magicValue and rounded up: 10 × 1.25 = 12.5
		// becomes 13.
		attackDamage = Mathf.CeilToInt(atkUnit.attackDamage*magicInfo.magicValue);
		elementRate = atkUnit.elementRate;
		direction = atkUnit.direction;
		targetLocation = GetTargetLocation(atkUnit);
		ownerUnit = atkUnit;
	}
	
	public virtual Location GetTargetLocation(UIUnit owner){
		if(owner != null){
			return owner.currLocation + Location.ApplyDirection((Location)magicLocation, direction);
		}else{
			return Location.ApplyDirection((Location)magicLocation, direction);
		}
	}
	
	public virtual Team[] GetTargetTeams(Team ownerTeam){
		return UnitManager.GetEnemyTeams(ownerTeam);
	}
	
	public virtual void Init (UIUnit owner, Magic magic) {
		ownerUnit = owner;
		magicInfo = magic;
		attackType = magic.type;
		// The first cooldown uses startCoolTime; CastMagic later switches to magicInfo.coolTime.
		coolTime = magic.startCoolTime;
		if(owner != null){
			targetTeams = GetTargetTeams(ownerUnit.team);
			Activate(isActivate);
		}else{
			Activate(false);
		}
	}
	
	public void Activate(bool active){
		isActivate = active;
		if(isActivate){
			if(wait == null){
				wait = WaitCoolTime();
				running = wait;
				StartCoroutine(wait);
			}
		}else{
			// running is kept separately so the coroutine can still be stopped after WaitCoolTime
			// has already set wait to null.
			if(running != null){
				StopCoroutine(running);
				running = null;
			}
			wait = null;
		}
	}
	
	protected IEnumerator WaitCoolTime () {
		if(isAuto && ownerUnit != null){
			while(ownerUnit.state == UnitState.Enter){
				yield return null;
			}
		}
		while(StageManager.instance.currState != StageState.Play){
			yield return null;
		}
		startWaitTime = Time.time;
		if(coolTime > 0){
			yield return new WaitForSeconds(coolTime);
		}
		wait = null;
		if(isAuto){
			bool cast = false;
			do{
				if(!castIfTargetExists || targetExists){
					cast = CastMagic();
				}
				yield return new WaitForSeconds(0.2f);
			}while(!cast);
		}
	}
	
	public bool CastMagic () {
		if(ownerUnit == null){
			StopAllCoroutines();
			wait = null;
			isUsable = false;
			return false;
		}
		// A null wait means the cooldown has elapsed; CastSkill on the owner decides whether the
		// cast actually starts.
		if(wait == null && ownerUnit.CastSkill(this)){
			if(alertColor != Color.white){
				UIBattleMap.instance.PlayAlertEffect("Magic", 1f, alertColor);
			}
			OnCast();
			coolTime = magicInfo.coolTime;
			wait = WaitCoolTime();
			running = wait;
			StartCoroutine(wait);
			return true;
		}
		return false;
	}
	
	protected virtual void OnCast () {}
	
	public void PlayMagic () {
		if(ownerUnit != null && ownerUnit.state != UnitState.Dead && ownerUnit.state != UnitState.Destroy){
			SetAttackingUnit(ownerUnit);
			if(!string.IsNullOrEmpty(attackSoundName)){
				SoundManager.instance.Play(gameObject, attackSoundName, false);
			}
			DoMagic();
		}
	}
	
	protected virtual void DoMagic () {
		if(!string.IsNullOrEmpty(attackEffectName)){
			EffectManager.instance.CreateLocationEffect(this, targetLocation, null);
		}else{
			targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize, ignoreImmuneUnit);
			for(int i = 0; i < targetUnits.Count; i++){
				targetUnits[i].SetDamage(ownerUnit, attackDamage, magicInfo.type, elementRate, true);
			}
		}
	}
}
