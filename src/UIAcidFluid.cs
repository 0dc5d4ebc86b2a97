/*
 * Sizes and places an acid effect from the unit that fires it, once the base class has copied that
 * unit's attack values and facing. The effect's size follows the unit's dimensions, and its
 * position follows the unit's projectile offset.
 */
using UnityEngine;

public class UIAcidFluid : UIContinuousAttackEffect
{
	public Vector3 sizeRate = Vector3.one;

	public override void SetAttackingUnit(UIUnit atkUnit)
	{
		base.SetAttackingUnit(atkUnit);

		if (atkUnit != null)
		{
			// A UI2DSprite only has its height stretched, and only when the effect is not on the
			// ground. Without a sprite, the whole transform is scaled instead.
			if (sprite != null)
			{
				if (!isGround)
					sprite.height = (int)(atkUnit.sizeHeight * sizeRate.y);
			}
			else
			{
				transform.localScale = new Vector3(sizeRate.x * atkUnit.sizeWidth, sizeRate.y * atkUnit.sizeHeight, sizeRate.z);
			}

			Vector3 modPos = transform.localPosition;

			// The horizontal offset is mirrored by the facing set in the base call: an offset x of
			// 30 adds 30 facing right and subtracts 30 facing left.
			if (direction.x > 0f)
				modPos.x += atkUnit.projectilePosOffset.x;
			else
				modPos.x -= atkUnit.projectilePosOffset.x;

			modPos.y += atkUnit.projectilePosOffset.y;
			modPos.z += atkUnit.projectilePosOffset.z;

			transform.localPosition = modPos;
		}
	}
}
