/*
 * Casts an area shield on the owner's allies. It shows a creation effect, waits createTime, then
 * attaches a maintain effect to the owner and adds one shield condition, worth attackDamage and
 * lasting durationTime. Every frame for durationTime, it re-queries allies in the area, gives the
 * same condition object to newcomers and removes it from units that have left. includedUnits
 * records who holds the condition between frames. OnDestroy removes the condition if it was
 * created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIAreaShield : UIMagic
{
	public string creationEffectName = null;
	public string maintainEffectName = null;
	public string shieldObjectName = null;
	public float createTime = 0f;
	public float durationTime = 0f;

	private UICondition shieldBuff = null;

	/// <summary>
	/// Units currently holding shieldBuff; the owner is added first.
	/// </summary>
	private List<UIUnit> includedUnits = new List<UIUnit>();

	public override Team[] GetTargetTeams(Team ownerTeam)
	{
		return UnitManager.GetAllyTeams(ownerTeam);
	}

	protected override void DoMagic()
	{
		StartCoroutine(AreaShield());
	}

	private IEnumerator AreaShield()
	{
		includedUnits.Clear();

		// CreateLocationEffect receives this object, and attackEffectName is switched before each
		// call so the creation and maintain effects differ.
		attackEffectName = creationEffectName;
		EffectManager.instance.CreateLocationEffect(this, ownerUnit.currLocation);

		yield return new WaitForSeconds(createTime);

		attackEffectName = maintainEffectName;
		GameObject effObj = EffectManager.instance.CreateLocationEffect(this, ownerUnit.currLocation);
		// Parented to the owner's transform so the maintain effect follows the owner.
		effObj.transform.SetParent(ownerUnit.thisTransform);

		shieldBuff = UnitManager.instance.CreateCondition(shieldObjectName, ownerUnit);
		shieldBuff.linkedEffect = effObj.GetComponent<UILocationEffect>();
		shieldBuff.SetValue(attackDamage);
		shieldBuff.duration = durationTime;

		shieldBuff.targetUnit = ownerUnit;
		// If the owner does not accept the condition, the coroutine ends before any area tracking.
		if (ownerUnit.AddCondition(shieldBuff) == null)
		{
			yield break;
		}
		shieldBuff.Init(durationTime);
		includedUnits.Add(ownerUnit);

		float t = 0f;

		while (t < durationTime)
		{
			List<UIUnit> currUnits = UnitManager.instance.GetUnitListByArea(targetTeams, ownerUnit.currLocation, attackAreaType, attackAreaSize);

			// Each current unit is matched against includedUnits. Listed units met before a match
			// that are no longer in the area lose the condition, and j-- keeps the index on the
			// next entry after RemoveAt.
			for (int i = 0; i < currUnits.Count; i++)
			{
				int j = 0;
				for (; j < includedUnits.Count; j++)
				{
					if (currUnits[i] == includedUnits[j])
						break;
					else if (!currUnits.Contains(includedUnits[j]))
					{
						includedUnits[j]._RemoveCondition(shieldBuff);
						includedUnits.RemoveAt(j);
						j--;
					}
				}
				// j reaching Count means no match was found, so the unit is new to the area and
				// gets the shared condition.
				if (j == includedUnits.Count)
				{
					currUnits[i].AddCondition(shieldBuff);
					includedUnits.Add(currUnits[i]);
				}
			}

			// Listed units beyond the point where each scan stopped are checked here as well; the
			// owner keeps the shield.
			for (int k = includedUnits.Count - 1; k >= 0; k--)
			{
				if (includedUnits[k] != ownerUnit && !currUnits.Contains(includedUnits[k]))
				{
					includedUnits[k]._RemoveCondition(shieldBuff);
					includedUnits.RemoveAt(k);
				}
			}

			// t grows after each frame's scan, so tracking stops after about durationTime seconds.
			t += Time.deltaTime;
			yield return null;
		}
	}

	private void OnDestroy()
	{
		if (shieldBuff != null)
		{
			shieldBuff.Remove();
		}
	}
}
