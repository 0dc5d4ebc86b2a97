using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 일정간격마다 회복시키는 이펙트
public class UIContinuousHealEffect : UITargetEffect
{
	public bool doFirstHeal = false;	// 첫 시작때도 회복시키는가
	public int effectCount = 2;			// 이펙트가 나오는 횟수
	public float continuousHealRate = 1.00f;	// 총 회복이 지속회복에서 차감 되어지는 비율 에너지폭탄에서 스프라이트를 2번 나오게 하고 처리

	protected override IEnumerator AffectTarget()
	{
		if(doFirstHeal && target != null && target.isTargettable)
		{
			target.SetHeal(attackDamage);
		}

		// Each tick heals ceil(amount × rate ÷ count), e.g. 50 × 1.0 ÷ 2 gives 25.
		attackDamage = Mathf.CeilToInt(attackDamage * continuousHealRate / effectCount);


		for(int i = 0; i < effectCount; i++)
		{
			// 딜레이 만큼 기다림
			yield return new WaitForSeconds(durationTime / effectCount);

			if(target != null && target.isTargettable)
				target.SetHeal(attackDamage);
		}		

		Destroy(gameObject);
	}
}
