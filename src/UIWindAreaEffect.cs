/*
 * Wind effect that, for durationTime, pushes every target-team unit along the current horizontal
 * direction at moveForce per second. It skips immune units when ignoreImmuneUnit is set and boss
 * units when ignoreBoss is set. A unit moves only if its next spot is inside the map and not
 * blocked for it. The direction's x flips each time elapsed time crosses a multiple of
 * changeInterval. The wind tweens are re-aimed on each flip, and the object is destroyed when the
 * time runs out.
 */
using UnityEngine;
using System.Collections;

public class UIWindAreaEffect : UILocationEffect
{
	public TweenPosition[] windTweeners = null;
	public bool ignoreBoss = false;
	public Vector3 firstDirection = Vector3.right;
	public float moveForce = 1f;
	public float changeInterval = 30f;
	public float activeDelay = 1f;

	private Vector3 _currDrct = Vector3.zero;

	private Vector3 currDirection
	{
		get { return _currDrct; }
		set
		{
			if (_currDrct != value)
			{
				_currDrct = value;
				for (int i = 0; i < windTweeners.Length; i++)
				{
					// Tween i runs from dir.x × (i − 1) × 2160 to dir.x × i × 2160. With dir.x 1,
					// tween 0 runs −2160 to 0 and tween 1 runs 0 to 2160. A flip mirrors both.
					windTweeners[i].from = new Vector3(_currDrct.x * (i - 1) * 2160, windTweeners[i].from.y, windTweeners[i].from.z);
					windTweeners[i].to = new Vector3(_currDrct.x * i * 2160, windTweeners[i].to.y, windTweeners[i].to.z);
				}
			}
		}
	}

	protected override IEnumerator AffectLocation()
	{
		currDirection = firstDirection;
		float dt = 0f;
		int currIntervalCount = 0;

		while (dt < durationTime)
		{
			targetUnits = UnitManager.instance.GetUnitList(targetTeams);
			for (int i = 0; i < targetUnits.Count; i++)
			{
				if (ignoreImmuneUnit && targetUnits[i].isImmune)
					continue;

				if (ignoreBoss && targetUnits[i] is UIBossUnit)
					continue;

				// The per-frame step is direction × moveForce × deltaTime, so 1 unit per second at
				// 60 fps moves about 0.0167 a frame.
				Vector3 nextPos = targetUnits[i].currPosition + currDirection * moveForce * Time.deltaTime;
				Location nextLoc = Location.ConvertToLocation(nextPos);
				// A unit whose step would leave the map or hit a blocking cell stays put for that
				// frame; it is not moved partway.
				if (UIBattleMap.instance.CheckLocationIsInMap(nextLoc, false) && 
				    !UIBattleMap.instance.IsBlockingLocation(targetUnits[i], nextLoc))
				{
					targetUnits[i].currPosition = nextPos;
					targetUnits[i].currLocation = nextLoc;
					targetUnits[i].thisTransform.localPosition = nextPos;
				}
			}

			yield return null;
			dt += Time.deltaTime;

			// With changeInterval 30, dt 30.02 gives 30.02 / 30 ≈ 1.0007 ≥ 1, so the count becomes
			// 1 and x flips; the next flip comes at 60. A frame spanning several intervals flips
			// only once, and y and z are reset to 0.
			if (currIntervalCount + 1 <= dt / changeInterval)
			{
				currIntervalCount = Mathf.FloorToInt(dt / changeInterval);
				currDirection = new Vector3(-currDirection.x, 0, 0);
			}
		}

		Destroy(this.gameObject);
	}
}
