using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBlockingObject : UILocationEffect
{
	public AreaType blockAreaType;					// 차단하는 범위의 종류
	public Vector2 blockAreaSize;					// 차단하는 범위의 크기
	
	public List<string> ignoreUnits;				// 무시하는 유닛

	public Vector2 locationOffset = Vector2.zero;	// 중심택에서 떨어진 거리

	public Location[] blockedLocations = null;		// 차단하는 타일들

	/// <summary>
	/// The offset is rotated by the facing direction before the blocked tiles are computed, so both
	/// must be set before base.Start runs.
	/// </summary>
	protected override void Start ()
	{	
		// 처리에 필요한 정보들의 계산
		targetLocation += Location.ApplyDirection((Location) locationOffset, direction);
		blockedLocations = Location.GetLocationsByArea(targetLocation, blockAreaType, blockAreaSize);
		base.Start ();
	}
	
	/// <summary>
	/// Tiles stay blocked for durationTime; the object is destroyed only after
	/// RemoveBlockingObject, so the map never keeps a dead reference.
	/// </summary>
	protected override IEnumerator AffectLocation ()
	{
		// 타일들 차단
		UIBattleMap.instance.AddBlockingObject(this);

		// 타겟유닛들에게 이펙트를 적용한다.
		if(!string.IsNullOrEmpty(attackEffectName))
		{
			// A target effect replaces direct damage; with attackEffectName set, this object deals
			// no damage itself.
			for(int i = 0; i < targetUnits.Count; i++)
				EffectManager.instance.CreateTargetEffect(this, targetUnits[i]);
		}
		// 타겟유닛들을 대미지 + 상태이상 적용킨다.
		else if(doDamage)
		{
			for(int i = 0; i < targetUnits.Count; i++)
				targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
		}

		// 공격 지연 시간이 지나고,
		yield return new WaitForSeconds(durationTime);

		// 타일들 차단 해제
		UIBattleMap.instance.RemoveBlockingObject(this);

		// 완전한 Destory
		Destroy(gameObject);
	}
}
