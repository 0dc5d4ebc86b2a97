/*
 * Sinks the target into the ground, moving the effect up by the same amount each frame. It
 * disables the target after sinkDuration and kills it after deadDuration.
 */
using UnityEngine;
using System.Collections;

public class UISinkEffect : UITargetEffect
{
	/// <summary>
	/// All three durations are measured in seconds from when the sinking starts.
	/// </summary>
	public float deadDuration, sinkDuration, sinkSpeed;

	/// <summary>
	/// Makes sure the disabling step runs only once.
	/// </summary>
	bool isSunk = false;

	protected override IEnumerator AffectTarget()
	{
		var effectTransform = transform;
		float dt = 0;
		if (target != null)
			target.isSinking = true;
		while (dt < durationTime)
		{
			if (target != null)
			{
				// The sink step is proportional to the target's height, so taller units sink
				// faster in world units.
				float value = target.sizeHeight * sinkSpeed * Time.deltaTime;
				target.thisTransform.localPosition += Vector3.down * value;

				effectTransform.localPosition += Vector3.up * value;

				if (dt > deadDuration)
				{
					// The kill ends the loop early, and the object is destroyed right after.
					target.Kill(true);
					break;
				}
				else if (dt > sinkDuration && !isSunk)
				{
					target.SetMovable(false);
					target.isAttackable = false;

					isSunk = true;
				}
			}
			// dt counts elapsed time, so the checks above see the time before the current frame.
			yield return null;
			dt += Time.deltaTime;
		}
		Destroy(gameObject);
	}
}
