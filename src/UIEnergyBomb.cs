/*
 * Takes its start height and explosion area from the attacking unit's projectile offset, scale and
 * attack area.
 */
using UnityEngine;

public class UIEnergyBomb : UIThrowDownProjectile
{
	public override void SetAttackingUnit (UIUnit atkUnit)
	{
		base.SetAttackingUnit (atkUnit);
		startHeight = atkUnit.projectilePosOffset.y * atkUnit.unitScale;
		explodeAreaType = atkUnit.attackAreaType;
		explodeAreaSize = atkUnit.attackArea;
	}
}
