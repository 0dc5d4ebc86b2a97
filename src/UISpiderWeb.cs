/*
 * A web that drops from the attacker toward the target, drawing a line back to the attacker while
 * it falls. On landing it latches onto the target, or onto the first unit found under it, applies
 * the effect and damage, and then pulls that unit back toward the attacker over pullDuration.
 */
using UnityEngine;
using System.Collections;

public class UISpiderWeb : UIThrowDownProjectile
{
    public UILinkLine webLine;
    public float pullDuration = 0.3f;
	
	public override void SetAttackingUnit(UIUnit atkUnit)
	{
		base.SetAttackingUnit(atkUnit);

		// The drop height is taken from the attacker's projectile offset and scale, replacing the
		// inspector value.
		startHeight = atkUnit.projectilePosOffset.y * atkUnit.unitScale;

        webLine.direction = direction;
        webLine.leftEnd = transform;
        webLine.rightEnd = atkUnit.thisTransform;
        // The line runs from this web to the attacker's projectile point, scaled like the
        // attacker.
        webLine.rightEndOffset = atkUnit.projectilePosOffset * atkUnit.unitScale;
	}

    protected override IEnumerator MoveTo(Location targetLoc)
    {

		Vector3 targetPos = Location.ConvertToPosition(targetLoc) + Vector3.up * finishHeight;
        currLoc = startLocation;
        Vector3 startPos = Location.ConvertToPosition(startLocation);
		Vector3 movePos = targetPos - (startPos + Vector3.up * startHeight);
		direction = movePos.normalized;

		// This uses a fixed -90 instead of angleFactor, so the web is aimed along its flight path.
		float angle = -180f / Mathf.PI * Mathf.Atan2(direction.x, direction.y) - 90;

		transform.localPosition = startPos + Vector3.up * startHeight;
		transform.localRotation = Quaternion.Euler(Vector3.forward * angle);

		while (transform.localPosition.y > targetPos.y)
		{
			transform.localPosition += direction * velocity * Time.deltaTime;
			
			// Only x follows the web. startPos keeps the start row's height, so currLoc stays in
			// the launch row.
			startPos.x = transform.localPosition.x;

			Location loc = Location.ConvertToLocation(startPos);

			if (currLoc != loc)
				currLoc = loc;

			yield return null;
		}
		startPos.x = transform.localPosition.x;
		currLoc = Location.ConvertToLocation(startPos);

		AffectTarget();
    }

    protected override void AffectPassedUnit(UIUnit passedUnit)
    {
        AffectTarget();
    }

	protected override void AffectTarget()
	{
		if (!string.IsNullOrEmpty(attackSoundName))
			SoundManager.instance.Play(gameObject, attackSoundName);

		if (target != null)
		{
			// An immune target is dropped when immunity is respected, so the area search below can
			// pick another unit.
			if (ignoreImmuneUnit && target.isImmune)
				target = null;

			else
			{
				Reposition(target);

				if (!string.IsNullOrEmpty(attackEffectName))
					EffectManager.instance.CreateTargetEffect(this, target);

				if (doDamage)
					target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
			}
		}

		if (target == null)
		{
			// The fallback takes the first unit that the area query returns.
			var units = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, attackAreaSize, ignoreImmuneUnit);
			if (units.Count > 0)
			{
				target = units[0];
				Reposition(target);

				if (!string.IsNullOrEmpty(attackEffectName))
					EffectManager.instance.CreateTargetEffect(this, target);

				if (doDamage)
					target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
			}
		}
        StartCoroutine(AnimationChange());
	}

	private IEnumerator AnimationChange()
	{
		if (target == null)
		{
			Destroy(gameObject);
			yield break;
		}
		// Parenting to the target keeps the web on the unit while it is pulled.
		transform.SetParent(target.transform);

		var anims = GetComponents<UI2DSpriteAnimation>();
		for (int i = 0; i < anims.Length; i++)
			anims[i].enabled = !anims[i].enabled;

		// The pull destination is five units along the flight direction from the launch cell, and
		// ForceMovement receives the offset from the unit's current cell to that point.
		Location finishLoc = startLocation + new Location(direction * 5);
		target.ForceMovement(finishLoc - target.currLocation, pullDuration);

		// The web is destroyed once the pull time has passed.
		yield return new WaitForSeconds(pullDuration);
		
		Destroy(gameObject);
	}

	private void Reposition(UIUnit unit)
	{
		// The web is placed at the unit's world position, then raised by finishHeight in local
		// space.
		base.transform.position = unit.thisTransform.position;
		base.transform.localPosition += Vector3.up * finishHeight;
	}
}
