/*
 * On landing, plays the effect and sound, damages every unit in the explode area, then switches
 * the sprite animations, widens the sprite, shakes the camera and removes itself after
 * explodeTime.
 */
using UnityEngine;
using System.Collections;

public class UIRainArrowProjectile : UIThrowDownProjectile
{
	protected override void AffectTarget()
	{
		if (!string.IsNullOrEmpty(attackEffectName))
			EffectManager.instance.CreateLocationEffect(this, currLoc, null);

		if (!string.IsNullOrEmpty(attackSoundName))
			SoundManager.instance.Play(gameObject, attackSoundName);

		// Unlike the base landing, this damage does not check doDamage.
		var hitUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, explodeAreaSize);

		for (int i = 0; i < hitUnits.Count; i++)
			hitUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);

		StartCoroutine(AnimationChange());
	}

	private IEnumerator AnimationChange()
	{
		// Every UI2DSpriteAnimation has its enabled state flipped, which swaps the flight
		// animation for the impact one when only one of them was on.
		var anims = GetComponents<UI2DSpriteAnimation>();
		for (int i = 0; i < anims.Length; i++)
			anims[i].enabled = !anims[i].enabled;

		transform.localScale += Vector3.right * 2;

		UIBattleMap.instance.PlayCameraEffect(0.3f, 30);
		// Destruction waits explodeTime so the impact animation can play.
		yield return new WaitForSeconds(explodeTime);

		Destroy(gameObject);
	}
}
