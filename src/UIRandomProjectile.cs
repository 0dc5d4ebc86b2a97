/*
 * Linear projectile whose sprite is moved by a random per-axis offset after the usual launch
 * setup.
 */
using UnityEngine;

public class UIRandomProjectile : UILinearProjectile
{
	public Vector3[] randRange;

	public override void SetAttackingUnit(UIUnit atkUnit)
	{
		base.SetAttackingUnit(atkUnit);
		// Only the transform is offset, so the path used for hit tests stays unchanged.
		transform.localPosition += GetRandomPosition();
	}

	Vector3 GetRandomPosition()
	{
		// randRange needs at least two entries, a lower corner and an upper corner, with each axis
		// rolled between them.
		return new Vector3(Random.Range(randRange[0].x, randRange[1].x), Random.Range(randRange[0].y, randRange[1].y), Random.Range(randRange[0].z, randRange[1].z));
	}
}
