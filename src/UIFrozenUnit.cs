/*
 * A frozen monster drops in from above and strikes every unit in its attack area on landing. Then
 * it stays as ice whose alpha fades over destroyTime seconds, and whose sprite follows the HP
 * thresholds in lifeRate. When killed it changes to Dead, and when the fade finishes it changes to
 * Destroy. Both wait one second, create frozenUnitNo on the same location and team, and then
 * remove the ice. The new unit starts at deathLifeRate of max HP if it was killed, or
 * finalLifeRate if the time ran out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFrozenUnit : UIUnit
{
	public UI2DSprite iceImage; 						// 해동 도중 눈에 보이는 얼음 이미지 (모든 단계에서 보여줌)
	public UI2DSpriteAnimation deathAnim;				// 해방되서 죽을 때 녹아서 깨지는 이펙트 애니메이션
	public Sprite[] iceSprite;							// HP에 따라 보여줄 얼음 이미지 array
	public float[] lifeRate;							// 다음 iceSprite로 넘어갈 HP의 기준 array
	public float destroyTime = 10f;						// 대기시간 후 자동 해방되기까지 시간
	public float deathLifeRate = 0.1f;					// 해방되서 죽을 때 생길 몬스터의 HP 비율
	public float finalLifeRate = 1f;					// 시간 다 지나서 자동으로 생길 몬스터의 HP 비율

	public string frozenUnitNo = string.Empty;			// 해방되서 생길 몬스터 no

	protected override IEnumerator Enter()
	{
		float startHeight = 1500;
		float gravity = 1000;
		float startTime = 1f;
		// The speed is picked so that constant gravity covers startHeight in startTime: 1500/1 -
		// 500 = 1000 units/s, increased by gravity each frame.
		float startVelocity = (startHeight / startTime) - (0.5f * gravity * startTime);

		Vector3 orgPos = thisTransform.localPosition;
		thisTransform.localPosition = orgPos + Vector3.up * startHeight;
		for (float dt = 0; dt < startTime; dt += Time.deltaTime)
		{
			thisTransform.localPosition += Vector3.down * startVelocity * Time.deltaTime;
			startVelocity += gravity * Time.deltaTime;
			yield return null;
		}
		// Sets the exact position after the frame-by-frame fall, which only roughly reaches it.
		thisTransform.localPosition = orgPos;

		List<UIUnit> units = UnitManager.instance.GetUnitListByArea(GetTargetTeams(targetTeam), currLocation, attackAreaType, attackArea);
		for (int i = 0; i < units.Count; i++)
			units[i].SetDamage(this, attackDamage, unitInfo.type, elementRate);
		UIBattleMap.instance.PlayCameraEffect(0.2f, 30);
		ChangeState(UnitState.Idle);
		StartCoroutine(MeltDown());
	}

	private IEnumerator MeltDown()
	{
		// The melt covers destroyTime - 1 seconds and takes alpha from 1 down to about 0.3. The
		// final second is for TweenAlpha, after which the state changes to Destroy.
		float dAlpha = 0.7f / (destroyTime - 1);
		iceImage.alpha = 1;
		for (float delta = 0; delta < destroyTime - 1; delta += Time.deltaTime)
		{
			iceImage.alpha -= dAlpha * Time.deltaTime;
			yield return null;
		}
		iceImage.GetComponent<TweenAlpha>().enabled = true;
		yield return new WaitForSeconds(1f);
		ChangeState(UnitState.Destroy);
	}

	public override void ChangeAnimation(UnitState uState)
	{
		if (uState == UnitState.Dead || uState == UnitState.Destroy)
			deathAnim.Play();
		else
		{
			// Outside death states the animation is held on one Idle frame with speed 0, so the
			// unit looks frozen.
			anim.SetInteger("UnitState", (int)UnitState.Stop);
			anim.Play("Idle", 0, 0.1f);
			anim.speed = 0;
		}
	}

	public override long SetDamage(UIUnit atkUnit, long damage, ElementType dmgType = ElementType.None, float atkElementRate = 0, bool withEffect = true)
	{
		long realDamage = base.SetDamage(atkUnit, damage, dmgType, atkElementRate, withEffect);
		// The first threshold in lifeRate above the HP ratio picks the matching iceSprite. For
		// {0.3, 0.6}, a ratio of 0.5 gives index 1 and 0.2 gives index 0. iceSprite needs an entry
		// for each lifeRate index that can match.
		for (int i = 0; i < lifeRate.Length; i++)
		{
			float currRate = (float)currLife / maxLife;
			if (lifeRate[i] > currRate)
			{
				iceImage.sprite2D = iceSprite[i];
				break;
			}
		}
		return realDamage;
	}

	protected override IEnumerator Die()
	{
		RemoveAllConditions();
		yield return new WaitForSeconds(1f);

		UIUnit unit = UnitManager.instance.CreateUnit(frozenUnitNo, currLocation, team, false, false);
		if (unit != null)
		{
			unit.UpdateLife(true);
			// Life is refreshed first and then set to a share of max HP, rounded up: 800 * 0.1 =
			// 80.
			unit.currLife = Mathf.CeilToInt(unit.maxLife * deathLifeRate);
		}
		RemoveObject();
	}

	protected override IEnumerator Destroyed()
	{
		RemoveAllConditions();
		yield return new WaitForSeconds(1f);

		UIUnit unit = UnitManager.instance.CreateUnit(frozenUnitNo, currLocation, team, false, false);
		if (unit != null)
		{
			unit.UpdateLife(true);
			// This matches Die but uses finalLifeRate for a unit freed because time ran out.
			unit.currLife = Mathf.CeilToInt(unit.maxLife * finalLifeRate);
		}
		RemoveObject();
	}
}
