/*
 * Applies an optional hit and then a Blind condition to a single target. The effect object lives
 * for the condition's duration and is then destroyed.
 */
using UnityEngine;
using System.Collections;

public class UIBlindEffect : UITargetEffect
{
	protected override IEnumerator AffectTarget()
	{
		if (target != null && target.isTargettable)
		{
			if (this.doDamage)
				target.SetDamage(
					ownerUnit,
					attackDamage,
					attackType,
					elementRate,
					true
					);

			// When the target refuses the condition, the object is destroyed at once instead of
			// waiting out the duration. A missing or untargettable target skips straight to the
			// final Destroy.
			if (target.AddCondition(UnitCondition.Blind, durationTime, this) == null)
			{
				Destroy(this.gameObject);
				yield break;
			}

			yield return new WaitForSeconds(this.durationTime);
		}

		Destroy(this.gameObject);
	}
}
