/*
 * Projectile that flies in a straight line toward a point height units above the target, rotated
 * to face its path. It stops once its horizontal location passes the target's x. At that point it
 * plays the attack effect there and hides its sprite. After delayTime it plays the attack sound,
 * damages every target-team unit in the explode area, then destroys itself. Units it passes on the
 * way are not affected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIThrowUpProjectile : UIProjectile
{
	public float height = 0;
	public float delayTime = 0f;
	private Location currLoc;
	public AreaType explodeAreaType;
	public Vector2 explodeAreaSize;

	protected override IEnumerator MoveTo(Location targetLoc)
	{
		Vector3 targetPos = Location.ConvertToPosition(targetLoc);

		currLoc = startLocation;
		Vector3 startPos = Location.ConvertToPosition(startLocation);

		targetPos += Vector3.up * height;
		this.direction = (targetPos - startPos).normalized;

		// Atan2(x, y) measures from the up axis, and negating it and adding 90 gives degrees from
		// the right axis. Direction (1, 0) gives -90 + 90 = 0, and (0, 1) gives 90.
		float angle = (-(180 / Mathf.PI) * Mathf.Atan2(this.direction.x, this.direction.y) + 90);

		this.transform.localRotation = Quaternion.Euler(Vector3.forward * angle);
		// The product stays negative while currLoc.x is still on the start side of the target, for
		// example moving right with currLoc.x below target x. A direction.x of 0 makes it 0, so
		// the loop never runs.
		while ((currLoc.x - targetLoc.x) * this.direction.x < 0)
		{
			this.transform.localPosition += this.direction * this.velocity * Time.deltaTime;
			// Only x is advanced on startPos, so currLoc tracks horizontal progress at the start
			// height and ignores the climb toward the raised target.
			startPos += Vector3.right * this.direction.x * this.velocity * Time.deltaTime;
			currLoc = Location.ConvertToLocation(startPos);
			yield return null;
		}

		AffectTarget();
	}

	protected override void AffectPassedUnit(UIUnit passedUnit)
	{
		// do not anything
	}

	protected override void AffectTarget()
	{
		// Cast effect
		if (!string.IsNullOrEmpty(this.attackEffectName))
		{
			// The effect is placed at the last tracked location, which may lie just past
			// targetLoc.
			EffectManager.instance.CreateLocationEffect(this, this.currLoc);
		}

		StartCoroutine(DelayedAttack());
	}

	private IEnumerator DelayedAttack()
	{
		// The sprite is hidden during the delay, while the object stays alive to run this
		// coroutine.
		this.sprite.enabled = false;
		yield return new WaitForSeconds(delayTime);

		if (!string.IsNullOrEmpty(this.attackSoundName))
		{
			SoundManager.instance.Play(this.gameObject, this.attackSoundName);
		}
		
		List<UIUnit> explodeUnits = UnitManager.instance.GetUnitListByArea(this.targetTeams, currLoc, explodeAreaType, explodeAreaSize);
		for (int i = 0; i < explodeUnits.Count; i++)
		{
			explodeUnits[i].SetDamage(this.ownerUnit, this.attackDamage, this.attackType, this.elementRate, true);
		}
		
		Destroy(this.gameObject);
	}
}
