/*
 * A part of UIMultiBossUnit with no animations of its own. It reports its death to parentUnit and
 * passes each hit on to it with isBodyDamage off, so the hit counts toward the raid score but not
 * toward bodyDamage. RemoveObject only drops targeting, stops coroutines and marks the part Dead,
 * so Revive can bring back the same object.
 */
using UnityEngine;

// UIMultiBossUnit 스크립트와 함께 사용중
public class UIPartUnit : UIUnit
{
	public UIMultiBossUnit parentUnit;

	public override void ChangeAnimation(UnitState uState)
	{
	}

	public override void ChangeState(UnitState uState)
	{
		// Both Dead and Destroy tell the parent which part broke.
		base.ChangeState(uState);
		switch (uState)
		{
		case UnitState.Dead:
		case UnitState.Destroy:
			parentUnit.SetBreakPart(this);
			break;
		}
	}

	public override long SetDamage(UIUnit atkUnit, long damage, ElementType dmgType = ElementType.None, float atkElementRate = 0, bool withEffect = true)
	{
		long realDamage = base.SetDamage(atkUnit, damage, dmgType, atkElementRate, withEffect);
		// 여기서 Parent에게 데미지 끼치긴 하나, Parent는 자신의 닉네임을 보고 부모에게 묻지 않고 직접 데미지를 입음 (무한루프 발생)
		parentUnit.isBodyDamage = false;
		// isBodyDamage is turned off around the call and back on after it. Effects are off so only
		// the part shows the hit.
		parentUnit.SetDamage(atkUnit, damage, dmgType, atkElementRate, false);
		parentUnit.isBodyDamage = true;
		return realDamage;
	}

	public override void RemoveObject()
	{
		while (targettingList.Count > 0)
			targettingList[0].Untarget();
		if (target != null)
			Untarget();

		StopAllCoroutines();
		currMotion = null;
		if (UIBattleMap.instance.focusUnit == this)
			UIBattleMap.instance.focusUnit = null;
		// The object isn't removed; marking it Dead is what the parent's checks read.
		if (state != UnitState.Dead)
			state = UnitState.Dead;
	}

	public void Revive()
	{
		// The state is set directly first, so the following ChangeState still runs from Destroy.
		state = UnitState.Idle;		// for UnitState.Destroy
		ChangeState(UnitState.Idle);
	}
}
