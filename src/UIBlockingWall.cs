using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBlockingWall : UIBlockingObject
{
	public float destroyTime;			// 파괴 애니메이션이 실행되는 시간
	public float destroyDelay;			// 파괴 되는 시간
	public TweenPosition destroyTweener;// 파괴되는 애니메이션

	public bool dependBossTime = true;		// 보스 도착 시간에 따라 지속 시간을 정할것인지

	/// <summary>
	/// Waits for the Play state, then turns every enemy neutral until DestroyObject restores them.
	/// </summary>
	protected override IEnumerator AffectLocation()
	{
		while(StageManager.instance.currState != StageState.Play) yield return null;

		// The whole countdown follows the boss arrival time, e.g. 30.4 seconds shows a countdown
		// of 31.
		if(dependBossTime) durationTime = StageManager.instance.currStage.startBossTime;
		var enemyUnits = UnitManager.instance.GetUnitList(new Team[]{Team.Enemy});
		for(int i = 0; i < enemyUnits.Count; i++)
			enemyUnits[i].team = Team.Neutral;
		EnemyController.instance.mode = EnemyMode.Neutral;

		// 타일들 차단
		UIBattleMap.instance.AddBlockingObject(this);

		// 지속 시간 전에 벽을 부술 준비
		StageUIManager.realInstance.StartCountDown(Mathf.CeilToInt(durationTime), DestroyObject);
		
		// 타겟유닛들에게 이펙트를 적용한다.
		if(!string.IsNullOrEmpty(attackEffectName))
		{
			for(int i = 0; i < targetUnits.Count; i++)
				EffectManager.instance.CreateTargetEffect(this, targetUnits[i]);
		}
		// 타겟유닛들을 대미지 + 상태이상 적용킨다.
		else if(doDamage)
		{
			for(int i = 0; i < targetUnits.Count; i++)
				targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
		}

		// 파괴 되는 시간을 기다린다.
		yield return new WaitForSeconds(durationTime - destroyTime);

		destroyTweener.from = transform.localPosition;
		// The tween target is an offset added to the current position, so this is only correct
		// once per object.
		destroyTweener.to += destroyTweener.from;
		destroyTweener.enabled = true;
		destroyTweener.PlayForward();
	
		// Toggles each sprite animation destroyDelay before the end, swapping the intact and
		// broken animations.
		yield return new WaitForSeconds(destroyTime - destroyDelay);
		var anims = GetComponents<UI2DSpriteAnimation>();
		for(int i = 0; i < anims.Length; i++) anims[i].enabled = !anims[i].enabled;
	}

	// 부수는 처리
	public void DestroyObject()
	{
		// 타일들 차단 해제
		UIBattleMap.instance.RemoveBlockingObject(this);

		// Every neutral unit goes back to Enemy, not only the ones this wall changed.
		var neutralUnits = UnitManager.instance.GetUnitList(new Team[]{Team.Neutral}, -1, false);
		for(int i = 0; i < neutralUnits.Count; i++)
			neutralUnits[i].team = Team.Enemy;
		EnemyController.instance.mode = EnemyMode.Normal;

		// 완전한 Destory
		Destroy(gameObject);
	}
}
