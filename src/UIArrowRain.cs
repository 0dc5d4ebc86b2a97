/*
 * Fires arrowCount projectiles from the owner toward points along the cast direction, starting at
 * targetLocation. The owner's attackObjectId is swapped to attackEffectName for the loop, so
 * CreateProjectile uses it, and restored afterwards.
 */
using UnityEngine;

public class UIArrowRain : UIEnteringMagic
{
	public int arrowCount = 10;

	protected override void DoMagic()
	{
		string id = ownerUnit.unitInfo.attackObjectId;
		ownerUnit.unitInfo.attackObjectId = attackEffectName;

		for (int i = 0; i < arrowCount; i++)
		{
			// Offsets step three cells at a time from 1, so i = 0, 1, 2 gives 1, 4 and 7 cells
			// before rotation by direction.
			Location arrowLoc = targetLocation + Location.ApplyDirection(new Location(1 + i * 3, 0), this.direction);

			GameObject projectileObj = EffectManager.instance.CreateProjectile(ownerUnit, ownerUnit.currPosition, arrowLoc);
			if (projectileObj != null)
			{
				UIAttackObject proj = projectileObj.GetComponent<UIAttackObject>();
				proj.SetByOtherAttackObject(this);
			}
		}

		ownerUnit.unitInfo.attackObjectId = id;
	}
}
