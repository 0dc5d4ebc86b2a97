/*
 * On death, it throws the stage's reward items from its position, then runs the base death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRewardUnit : UIUnit
{
	protected override IEnumerator Die()
	{
		EffectManager.instance.ThrowItems(StageManager.instance.currStage.GetRewards(), currPosition);
		yield return StartCoroutine(base.Die());
	}
}
