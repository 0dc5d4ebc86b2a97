/*
 * Heals the target by attackDamage and removes itself after durationTime.
 */
using System.Collections;
using UnityEngine;

public class UITargetHealEffect : UITargetEffect
{
	protected override IEnumerator AffectTarget()
	{
		if (target != null && target.isTargettable)
		{
			// Healing is not gated by doDamage.
			target.SetHeal(attackDamage);
		}
		
		yield return new WaitForSeconds(durationTime);
		Destroy(gameObject);
	}
}
