/*
 * A projectile that explodes when it reaches a unit. The blast is centered on that unit's column
 * at the target row and spawns a location effect or toggles its animations. It also plays a sound
 * and damages the units in the blast, then destroys itself after removeDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 공격범위나 타켓에 부딪쳤을 때 범위 공격하는 미사일
public class UIExplosionProjectile : UIProjectile
{
	public float removeDelay;		/// 충돌을 처리 후 타입라인 삭제 까지 딜레이

	public bool animationChange;	// 폭발할 때 애니매이션/폭발 하기전 애니매이션 
	public AreaType explodeAreaType;
	public Vector2 explodeAreaSize;

	private List<UIUnit> affectedUnits = new List<UIUnit>();

	protected override void AffectPassedUnit(UIUnit passedUnit)
	{
		// OneTarget explodes on the first unit passed without pruning the list; AffectTarget's own
		// check still blocks a second blast on the same unit.
		if(attackAreaType == AreaType.OneTarget)
		{
			target = passedUnit;
			if(target != null) {
				AffectTarget();
				affectedUnits.Add(passedUnit);
			}
			return;
		}

		// Destroyed or dead units are pruned while searching, and a unit that was already hit
		// returns early.
		for(int i = 0; i < affectedUnits.Count; i++)
		{
			// 삭제되었거나 죽은 유닛이라면
			if(affectedUnits[i] == null || affectedUnits[i].state == UnitState.Dead || affectedUnits[i].state == UnitState.Destroy)
			{
				affectedUnits.RemoveAt(i); i--;
			}
			else if(affectedUnits[i] == passedUnit) return;
		}

		if(target != null && passedUnit == target)
		{
			AffectTarget();
		}
		else if(passedUnit != null)
		{
			target = passedUnit;
			AffectTarget();
			affectedUnits.Add(passedUnit);
		}
	}

	protected override void AffectTarget()
	{
		if(target != null && !affectedUnits.Contains(target))
		{
			Location expLoc = target.currLocation;
			// The blast keeps the hit unit's column but uses the target row, e.g. a unit at (5,2)
			// with targetLocation.y 3 explodes at (5,3).
			expLoc.y = targetLocation.y;
			var targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, expLoc, explodeAreaType, explodeAreaSize, false);

			// 이펙트가 정의 되어있다면
			if(!string.IsNullOrEmpty(attackEffectName))
			{
				var e = EffectManager.instance.CreateLocationEffect(this, expLoc, null);
				if(e != null)
				{
					var locEffect = e.GetComponent<UILocationEffect>();
					if(locEffect != null)
					{
						// The spawned effect is given the explosion area instead of the
						// projectile's own attack area.
						locEffect.attackAreaType = explodeAreaType;
						locEffect.attackAreaSize = explodeAreaSize;
					}
				}
			}
			else if(animationChange)
			{
				var anims = GetComponents<UI2DSpriteAnimation>();
				for(int i = 0; i < anims.Length; i++) anims[i].enabled = !anims[i].enabled;
			}

			if(!string.IsNullOrEmpty(attackSoundName))
				SoundManager.instance.Play(gameObject, attackSoundName);
				
			// 데미지가 정의 되어있다면
			if(doDamage)
			{
				for(int i = 0; i < targetUnits.Count; i++)
					targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
			}

			// Any coroutines this projectile is running are stopped before the removal timer
			// starts.
			StopAllCoroutines();
			StartCoroutine(RemoveObject());
		}
	}

	IEnumerator RemoveObject()
	{
		yield return new WaitForSeconds(removeDelay);

		Destroy(gameObject);
	}
}
