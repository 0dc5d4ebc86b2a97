/*
 * Adds every condition listed in buffNos to the target if it exists and is targettable, waits
 * durationTime, then destroys itself; otherwise it is destroyed at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBuffEffect : UITargetEffect
{
	public string[] buffNos;								// 주는 condition의 번호
	
	protected override IEnumerator AffectTarget()
	{
		if(target != null && target.isTargettable)
		{
			for(int i = 0; i < buffNos.Length; i++)
			{
				var cond = DataManager.instance.GetCondition(buffNos[i]);
				target.AddCondition(cond);
			}

			yield return new WaitForSeconds(durationTime);
		}

		Destroy(gameObject);
	}
}
