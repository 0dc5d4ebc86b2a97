/*
 * Spawns, places and configures battle visuals: floating numbers, target and location effects,
 * projectiles, coin effects, the mission banner and dropped-item throwers. ObjectManager creates
 * each object under a chosen parent, and this class then sets its position and wires its component
 * to the units or location involved. Number labels and default effects go under the first effect
 * panel. Location effects and projectiles pick a panel by the location's y, then move to
 * groundPanel when their component reports isGround. Only missionEffect carries state between
 * calls, so a new banner or RemoveAllEffect can destroy the previous one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Parents for effects, indexed by a location's y; index 0 is also the default parent for
	/// simple effects and thrown items.
	/// </summary>
	public Transform[] effectPanels;
	public Transform groundPanel;
	public Transform[] coinEffectPanels;
	public GameObject prefThrower;
	public GameObject prefRareThrower;

	/// <summary>
	/// Last banner created by CreateMissionEffect; destroyed when a new one replaces it and in
	/// RemoveAllEffect.
	/// </summary>
	private GameObject missionEffect;

	/// <summary>
	/// Resolved through StageManager on every access, so it works only while StageManager.instance
	/// exists and holds effectMgr.
	/// </summary>
	public static EffectManager instance
	{
		get { return StageManager.instance.effectMgr; }
	}

	/// <summary>
	/// Five ids build a floating value label and use value as its text; any other id goes straight
	/// to CreateSimpleEffect at the given position, and value is ignored.
	/// </summary>
	public GameObject CreateEffect(string objectId, Vector3 position, string value = "")
	{
		GameObject effect = null;
		switch (objectId)
		{
			case "Damage": //UILabel
			{
				// A horizontal offset within ±scaleMap.x spreads successive numbers apart. The
				// same offset is added to the arc's top and doubled at its end, so the arc leans
				// outward: an offset of 10 shifts the spawn by 10, the top by 10 and the final
				// point by 20.
				float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x, Location.scaleMap.x);
				position.x += randomXPos;//랜덤위치
				effect = CreateSimpleEffect("ValueEffect", position);

				UIParabolaMove moveEffect = effect.GetComponent<UIParabolaMove>();
				UILabel label = effect.GetComponent<UILabel>();
				moveEffect.topPos.x = moveEffect.topPos.x + randomXPos;
				moveEffect.finalPos.x = moveEffect.finalPos.x + randomXPos * 2;
				label.text = value;

				// The Damage style is size 40 with a white-to-light-blue gradient; the other label
				// cases repeat the same placement and differ only in size and colours.
				label.fontSize = 40;
				label.gradientTop = new Color32(251, 250, 252, 255);
				label.gradientBottom = new Color32(151, 218, 250, 255);
				break;
			}
			case "AddDamage": //UILabel
			{
				float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x, Location.scaleMap.x);
				position.x += randomXPos;//랜덤위치
				effect = CreateSimpleEffect("ValueEffect", position);

				UIParabolaMove moveEffect = effect.GetComponent<UIParabolaMove>();
				UILabel label = effect.GetComponent<UILabel>();
				moveEffect.topPos.x = moveEffect.topPos.x + randomXPos;
				moveEffect.finalPos.x = moveEffect.finalPos.x + randomXPos * 2;
				label.text = value;

				// AddDamage is the largest label (70), with an orange-to-red gradient.
				label.fontSize = 70;
				label.gradientTop = new Color32(237, 138, 53, 255);
				label.gradientBottom = new Color32(233, 62, 39, 255);
				break;
			}
			case "ReduceDamage": //UILabel
			{
				float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x, Location.scaleMap.x);
				position.x += randomXPos;//랜덤위치
				effect = CreateSimpleEffect("ValueEffect", position);

				UIParabolaMove moveEffect = effect.GetComponent<UIParabolaMove>();
				UILabel label = effect.GetComponent<UILabel>();
				moveEffect.topPos.x = moveEffect.topPos.x + randomXPos;
				moveEffect.finalPos.x = moveEffect.finalPos.x + randomXPos * 2;
				label.text = value;

				// ReduceDamage is the smallest label (35), in grey.
				label.fontSize = 35;
				label.gradientTop = new Color32(162, 162, 162, 255);
				label.gradientBottom = new Color32(135, 135, 135, 255);

				break;
			}
			case "ShieldDamage": //UILabel
			{
				float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x, Location.scaleMap.x);
				position.x += randomXPos;//랜덤위치
				effect = CreateSimpleEffect("ValueEffect", position);

				UIParabolaMove moveEffect = effect.GetComponent<UIParabolaMove>();
				UILabel label = effect.GetComponent<UILabel>();
				moveEffect.topPos.x = moveEffect.topPos.x + randomXPos;
				moveEffect.finalPos.x = moveEffect.finalPos.x + randomXPos * 2;
				label.text = value;

				label.fontSize = 50;
				label.gradientTop = new Color32(255, 255, 255, 255);
				label.gradientBottom = new Color32(255, 248, 47, 255);
				break;
			}
			case "Heal":
			{
				float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x, Location.scaleMap.x);
				position.x += randomXPos;//랜덤위치
				effect = CreateSimpleEffect("ValueEffect", position);

				UIParabolaMove moveEffect = effect.GetComponent<UIParabolaMove>();
				UILabel label = effect.GetComponent<UILabel>();
				moveEffect.topPos.x = moveEffect.topPos.x + randomXPos;
				moveEffect.finalPos.x = moveEffect.finalPos.x + randomXPos * 2;
				label.text = value;

				label.fontSize = 40;
				label.gradientTop = new Color32(180, 232, 169, 255);
				label.gradientBottom = new Color32(89, 174, 104, 255);

				break;
			}
			default:
				effect = CreateSimpleEffect(objectId, position);
				break;
		}
		return effect;
	}

	public GameObject CreateMissionEffect(Condition misnReward)
	{
		// The banner starts at x 0, 20% of the screen height, z 200. SetParent with false then
		// keeps that as its local position under the board.
		GameObject effectObj = CreateSimpleEffect("GlobalBuffEffect", new Vector3(0, UIManager.instance.screenSize.y * 0.2f, 200f));
		if (effectObj != null)
		{
			UIBoard.instance.bug.SetAction();
			// The previous banner is destroyed before the new one is stored, so this method keeps
			// at most one alive.
			if (missionEffect != null)
			{
				UnityEngine.Object.Destroy(missionEffect);
			}
			effectObj.transform.SetParent(UIBoard.instance.transform, false);
			UIGlobalBuffEffect buffEffect = effectObj.GetComponent<UIGlobalBuffEffect>();
			buffEffect.buff = misnReward;
			buffEffect.Play();
			missionEffect = effectObj;
		}
		return effectObj;
	}

	public GameObject CreateCoinEffect(string objectId, UICoinSlot coinSlot)
	{
		// No coin effect is made for a missing slot or for a slot on a board flagged virtual;
		// callers get null in both cases.
		if (coinSlot == null)
		{
			return null;
		}

		if (coinSlot.board.isVirtual)
		{
			return null;
		}
			
		GameObject effectObj = ObjectManager.instance.CreateEffect("CoinEffect", coinSlot.transform);
		if (effectObj != null)
		{
			UICoinEffect effect = effectObj.GetComponent<UICoinEffect>();
			effect.InitAction(objectId);
		}
		return effectObj;
	}

	public GameObject CreateTargetEffect(string objectId, UIUnit atkUnit, UIUnit targetUnit)
	{
		// The effect is created under the target's transform. An effect with a UIAttackObject is
		// bound to the target and attacker; any other effect is raised by half the target's
		// sizeHeight, for example 50 for a height of 100.
		GameObject effectObj = ObjectManager.instance.CreateEffect(objectId, targetUnit.thisTransform);
		if (effectObj == null)
		{
			return null;
		}

		UIAttackObject atkObject = effectObj.GetComponent<UIAttackObject>();
		if (atkObject != null)
		{
			atkObject.target = targetUnit;
			atkObject.SetAttackingUnit(atkUnit);
		}
		else
		{
			effectObj.transform.localPosition += Vector3.up * targetUnit.sizeHeight * 0.5f;
		}
		return effectObj;
	}

	public GameObject CreateTargetEffect(UIAttackObject createObj, UIUnit targetUnit)
	{
		// Attack settings are copied from another attack object rather than from a unit. Unlike
		// the unit overload, there is no height offset when the component is absent.
		GameObject effectObj = ObjectManager.instance.CreateEffect(createObj.attackEffectName, targetUnit.thisTransform);
		if (effectObj == null)
			return null;

		UIAttackObject effect = effectObj.GetComponent<UIAttackObject>();
		if (effect != null)
		{
			effect.target = targetUnit;
			effect.SetByOtherAttackObject(createObj);
		}
		return effectObj;
	}

	public GameObject CreateTargetEffect(UICondition createObj, UIUnit targetUnit)
	{
		// A condition-driven effect: doDamage is cleared and the direction is copied from the
		// target, so only the target link is kept from an attack.
		GameObject effectObj = ObjectManager.instance.CreateEffect(createObj.useEffectName, targetUnit.thisTransform);
		if (effectObj == null)
		{
			return null;
		}

		UIAttackObject effect = effectObj.GetComponent<UIAttackObject>();
		if (effect != null)
		{
			effect.target = targetUnit;
			effect.doDamage = false;
			effect.direction = targetUnit.direction;
		}
		return effectObj;
	}

	public GameObject CreateLocationEffect(UIUnit atkUnit, Location location, List<UIUnit> targetUnits = null)
	{
		// The location is passed through MoveLocationInMap first, so both the panel index and the
		// final position use the adjusted row.
		location = UIBattleMap.instance.MoveLocationInMap(location);
		GameObject effectObj = ObjectManager.instance.CreateEffect(atkUnit.unitInfo.attackObjectId, effectPanels[location.y]);
		if (effectObj == null)
		{
			return null;
		}

		UILocationEffect effect = effectObj.GetComponent<UILocationEffect>();
		if (effect != null)
		{
			// Reparenting with false keeps the local position, so the offset added below still
			// applies under groundPanel.
			if (effect.isGround)
			{
				effect.transform.SetParent(groundPanel, false);
			}
			effect.targetLocation = location;
			effect.SetAttackingUnit(atkUnit);
			// Without a list, the component keeps whatever targetUnits it already has.
			if (targetUnits != null)
			{
				effect.targetUnits = targetUnits;
			}
		}
		// The position is added with +=, not assigned, so any local offset from the prefab is
		// kept.
		effectObj.transform.localPosition += Location.ConvertToPosition(location);
		return effectObj;
	}

	public GameObject CreateLocationEffect(UIAttackObject createObj, Location location, List<UIUnit> targetUnits = null)
	{
		// Same flow as the unit overload, but attack settings come from another attack object.
		location = UIBattleMap.instance.MoveLocationInMap(location);
		GameObject effectObj = ObjectManager.instance.CreateEffect(createObj.attackEffectName, effectPanels[location.y]);
		if (effectObj == null)
		{
			return null;
		}

		UILocationEffect effect = effectObj.GetComponent<UILocationEffect>();
		if (effect != null)
		{
			if (effect.isGround)
			{
				effect.transform.SetParent(groundPanel, false);
			}
			effect.targetLocation = location;
			effect.SetByOtherAttackObject(createObj);
			if (targetUnits != null)
			{
				effect.targetUnits = targetUnits;
			}
		}
		effectObj.transform.localPosition += Location.ConvertToPosition(location);
		return effectObj;
	}

	public GameObject CreateGroundEffect(string objectId, Location location)
	{
		// Ground effects always sit under groundPanel, and the converted location replaces the
		// prefab's position outright. EnemyController uses this at x 30 for line markers.
		GameObject effectObj = ObjectManager.instance.CreateEffect(objectId, groundPanel);
		if (effectObj != null)
		{
			effectObj.transform.localPosition = Location.ConvertToPosition(location);

			UILocationEffect effect = effectObj.GetComponent<UILocationEffect>();
			if (effect != null)
			{
                effect.targetLocation = location;
			}
		}
		return effectObj;
	}

	GameObject CreateSimpleEffect(string objectId, Vector3 position)
	{
		// The effect is parented to effectPanels[0] and its local position is assigned directly.
		GameObject effectObj = ObjectManager.instance.CreateEffect(objectId, effectPanels[0]);
		if (effectObj != null)
		{
			effectObj.transform.localPosition = position;
		}
		return effectObj;
	}

	public GameObject CreateProjectile(UIUnit createUnit, Vector3 position, UIUnit target)
	{
		// The panel follows the attacker's current row.
		GameObject effectObj = ObjectManager.instance.CreateProjectileObject(createUnit.unitInfo.attackObjectId, effectPanels[createUnit.currLocation.y]);
		if (effectObj == null)
		{
			return null;
		}

		effectObj.transform.localPosition = position;
		UIProjectile projectile = effectObj.GetComponent<UIProjectile>();
		if (projectile != null)
		{
			if (projectile.isGround)
			{
				projectile.transform.SetParent(groundPanel, false);
			}
			projectile.SetAttackingUnit(createUnit);
			projectile.target = target;
			projectile.targetLocation = target.currLocation;	// 과거 때문에 목표지점 자체도 유지, 최초 지정만 유효
			projectile.targetLocation.y = createUnit.currLocation.y;	// 발사체는 라인 변경 불가
		}
		return effectObj;
	}

	public GameObject CreateProjectile(UIUnit createUnit, Vector3 position, Location targetLoc)
	{
		// Clamps y to 0..3 before it indexes effectPanels: y 5 becomes 3 and y −1 becomes 0.
		if (targetLoc.y >= 3)
		{
			targetLoc.y = 3;
		}
		else if (targetLoc.y < 0)
		{
			targetLoc.y = 0;
		}

		GameObject effectObj = ObjectManager.instance.CreateProjectileObject(createUnit.unitInfo.attackObjectId, effectPanels[targetLoc.y]);
		if (effectObj == null)
		{
			return null;
		}

		effectObj.transform.localPosition = position;
		UIProjectile projectile = effectObj.GetComponent<UIProjectile>();
		if (projectile != null)
		{
			if (projectile.isGround)
			{
				projectile.transform.SetParent(groundPanel, false);
			}
			projectile.SetAttackingUnit(createUnit);
			// No unit target is set; only targetLocation is given.
			projectile.target = null;
			projectile.targetLocation = targetLoc;	// 과거 때문에 목표지점 자체도 유지, 최초 지정만 유효
		}
		return effectObj;
	}

	public void RemoveAllEffect()
	{
		UIBattleMap.instance.RemoveAlertEffect();
		for (int line = 0; line < effectPanels.Length; line++)
		{
			// DestroyChildren clears every row panel.
			NGUITools.DestroyChildren(effectPanels[line]);
		}
		UnityEngine.Object.Destroy(missionEffect);

		//Ground에 생성된 컨테이너 이펙트는 Destroy
		for (int i = 0; i < groundPanel.childCount; i++)
		{
			Transform child = groundPanel.GetChild(i);
			// groundPanel also holds the map's enable image, which is kept. Unity defers Destroy
			// to the end of the frame, so childCount stays stable while this loop runs.
			if (child.gameObject != UIBattleMap.instance.mapEnableImg)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Makes one thrower per item under effectPanels[0] and returns items.Count.
	/// </summary>
	public int ThrowItems(List<Item> items, Vector3 pos)
	{
		for (int i = 0; i < items.Count; i++)
		{
			// Throwers are scattered ±2·scaleMap.x horizontally and ±scaleMap.y vertically around
			// pos.
			float randomXPos = UnityEngine.Random.Range(-Location.scaleMap.x * 2, Location.scaleMap.x * 2);
			float randomYPos = UnityEngine.Random.Range(-Location.scaleMap.y, Location.scaleMap.y);
			GameObject thrower = null;
			//카드는 희귀하게 미리 만든 Thrower를 사용
			if (items[i].typeKey == CoinRank.Legend.ToString() || items[i].typeKey == CoinRank.Gold.ToString())
			{
				thrower = UnityEngine.Object.Instantiate(prefRareThrower, effectPanels[0]) as GameObject;
			}
			else
			{
				thrower = UnityEngine.Object.Instantiate(prefThrower, effectPanels[0]) as GameObject;
			}
			thrower.transform.localPosition = pos + new Vector3(randomXPos, randomYPos, 0);

			// The item is shown inside the thrower at half scale, without its name.
			UIItem viewItem = items[i].Show(Vector3.zero, thrower.transform, 0.5f, 1.0f);
			viewItem.showName = false;

			UIParabolaMove moveEffect = thrower.GetComponent<UIParabolaMove>();
			moveEffect.followOriginalPosition = true;

			// The landing x is chosen within ± the prefab's finalPos.x, with the top of the arc at
			// 40% of it. For finalPos.x 100, a pick of −60 puts the top at −24.
			float randomX = UnityEngine.Random.Range(-moveEffect.finalPos.x, moveEffect.finalPos.x);
			moveEffect.topPos.x = randomX * 0.4f;
			moveEffect.finalPos.x = randomX;

			moveEffect.PlayForward();

			// Every thrown item is also credited as a reward through AddReward with false.
			StageManager.instance.AddReward(items[i], false);
		}
		return items.Count;
	}
}
