/*
 * A healer picks the nearest unit in its target teams whose currLife is below maxLife, and heals
 * it instead of dealing damage. RefreshTarget keeps that choice up to date for Stop and
 * RefreshNextPosition. IsAttackable refuses units at full health, so Stop only changes to Attack
 * on a wounded target in range. DoAttack follows the normal attack types but calls SetHeal or
 * creates effects. With no wounded target, it moves toward the first unit found in its team's
 * direction, or roams if that unit is another healer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIHealerUnit : UIUnit
{
	public override bool RefreshTarget(bool ignoreConfusion = false)
	{
		UIUnit findTarget = null;
		// ignoreConfusion reads the _targetTeam field rather than the targetTeam property.
		if (ignoreConfusion)
			findTarget = FindNearestDamagedUnit(_targetTeam);
		else
			findTarget = FindNearestDamagedUnit(targetTeam);

		if (findTarget == null)
		{
			if (target != null)
				Untarget();
			return false;
		}

		// If the nearest wounded unit is already the target, nothing is untargeted or retargeted.
		if (target == findTarget)
			return true;

		if (target != null)
			Untarget();

		Target(findTarget);
		// The healer faces the target; if both share the same x it faces right.
		if (findTarget.currPosition.x - currPosition.x >= 0)
			direction = Vector2.right;
		else
			direction = Vector2.left;

		return true;
	}

	private UIUnit FindNearestDamagedUnit(Team findTeam)
	{
		Team[] teams = GetTargetTeams(findTeam);
		List<UIUnit> units;
		// Non-melee healers pass -1 where melee ones pass their own row, currLocation.y.
		if (!isMelee)
			units = UnitManager.instance.GetUnitList(teams, -1, true);
		else
			units = UnitManager.instance.GetUnitList(teams, currLocation.y, true);

		UIUnit found = null;
		float distance = -1;
		// Only wounded units count. Strict less-than keeps the first of equally distant units in
		// list order, and the result is null when nobody is wounded.
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].currLife < units[i].maxLife)
			{
				float newDistance = GetUnitDistance(units[i]);
				if (found == null)
				{
					found = units[i];
					distance = newDistance;
				}
				else
				{
					if (newDistance < distance)
					{
						found = units[i];
						distance = newDistance;
					}
				}
			}
		}
		return found;
	}

	public override void DoAttack(bool playSound)
	{
		if (playSound)
			SoundManager.instance.Play(unitAudio, attackSoundName);
		if (attackType == AttackType.Instant)
		{
			if (attackAreaType == AreaType.OneTarget)
			{
				// When attackObjectId is set, a targeted effect is created instead of calling
				// SetHeal directly.
				if (!string.IsNullOrEmpty(unitInfo.attackObjectId))
					EffectManager.instance.CreateTargetEffect(unitInfo.attackObjectId, this, target);
				else
					target.SetHeal(attackDamage);
			}
			else
			{
				List<UIUnit> units = FindAttackUnits();
				for (int i = 0; i < units.Count; i++)
				{
					if (!string.IsNullOrEmpty(unitInfo.attackObjectId))
						EffectManager.instance.CreateTargetEffect(unitInfo.attackObjectId, this, units[i]);
					else
					units[i].SetHeal(attackDamage);
				}
			}
		}
		else if (attackType == AttackType.Projectile)
				EffectManager.instance.CreateProjectile(this, projectilePosition, target);
		else if (attackType == AttackType.Location)
		{
			// attackLocation.x is flipped by facing: an offset of (2, 0) from x 5 facing left
			// gives x 3.
			Location loc = new Location((int)(attackLocation.x * direction.x) + currLocation.x, (int)attackLocation.y + currLocation.y);
			if (!string.IsNullOrEmpty(unitInfo.attackObjectId))
				EffectManager.instance.CreateLocationEffect(this, loc);
			else
			{
				List<UIUnit> units = FindUnitsByArea(targetTeam, loc, attackAreaType, attackArea);
				for (int i = 0; i < units.Count; i++)
						units[i].SetHeal(attackDamage);
			}
		}
		else if (attackType == AttackType.LocationProjectile)
		{
			Location loc = new Location((int)(attackLocation.x * direction.x) + currLocation.x, (int)attackLocation.y + currLocation.y);
			EffectManager.instance.CreateProjectile(this, projectilePosition, loc);
		}
	}

	public override bool IsAttackable(UIUnit atkTarget, float addRange = 0)
	{
		if (base.IsAttackable(atkTarget, addRange))
		{
			// A unit at full health is never a valid heal target, even when base.IsAttackable
			// passes.
			if (atkTarget.currLife == atkTarget.maxLife)
				return false;
			else
				return true;
		}
		return false;
	}

	protected override IEnumerator Stop()
	{
		if (inUI)
		{
			// Inside the UI it stays in Stop for good and never looks for a target.
			while (true)
				yield return new WaitForSeconds(10f);
		}
		while (state == UnitState.Stop)
		{
			// It checks every 0.1 s: first a wounded target in range means Attack, then any
			// direction to move means Walk.
			if (RefreshTarget() && IsAttackable(target))
			{
				ChangeState(UnitState.Attack);
				yield break;
			}
			if (RefreshNextPosition() != Vector3.zero)
			{
				ChangeState(UnitState.Walk);
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	protected override Vector3 RefreshNextPosition()
	{
		if (!GetMovable())
			return Vector3.zero;

		if (target == null)
			RefreshTarget();

		if (target == null)
		{
			// If the current direction is blocked it tries the reverse; if that is blocked too it
			// stands still.
			if (!CheckMovableDirection(direction))
			{
				Vector3 reverseDirection = new Vector3(-direction.x, direction.y, 0);
				if (CheckMovableDirection(reverseDirection))
					return reverseDirection;
				else
					return Vector3.zero;
			}

			Team[] teams = GetTargetTeams(targetTeam);
			Vector3 dir = Vector3.right;

			// The search direction is right for Ally and left for every other team.
			if (team != Team.Ally)
				dir = Vector3.left;

			UIUnit unitInDirection = UnitManager.instance.GetFirstUnit(teams, dir);
			if (unitInDirection == null)
				return Vector3.zero;

			// If GetFirstUnit returns this healer, the walking direction is flipped instead.
			if (unitInDirection != this)
			{
				// Two healers would keep following each other, so it roams instead. Otherwise it
				// stops once within attackRange of that unit.
				if (unitInDirection is UIHealerUnit)
					return UIBattleMap.instance.GetRoamingDirection(this);
				else if (GetLocationDifference(unitInDirection).x <= unitInfo.attackRange)
					return Vector3.zero;
				direction = dir;
			}
			else
			{
				dir.x *= -1;
				direction = dir;
			}


			return direction;
		}
		else
		{
			// With a target, it moves only along x toward the target and keeps its own y and z.
			Vector3 targetWithY = new Vector3(target.currPosition.x, currPosition.y, currPosition.z);
			Vector3 dir = (targetWithY - currPosition).normalized;
			if (CheckMovableDirection(dir))
				return dir;
		}
		return Vector3.zero;
	}
}
