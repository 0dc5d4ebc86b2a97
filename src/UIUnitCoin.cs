/*
 * A unit coin that spends mana to roll and then summons the unit on its landed face. The opposite
 * face's buff is attached to that unit. In upgrade mode, landing on a unit already on the field
 * levels that unit up instead. The activeSide property remembers the last Head or Tail result and
 * reports each change through a callback, which a unit coin slot uses to refresh its display.
 */
using UnityEngine;

public class UIUnitCoin : UICoinBase
{
	/// <summary>
	/// Holds only Head or Tail, so it keeps the last landed face while the coin is rolling.
	/// </summary>
	private UICoinState _activeSide;
	public EventDelegate.Callback OnActiveSide;

	public bool upgradeMode = true;

	public override UICoinState state
	{
		get { return base.state; }
		set
		{
			base.state = value;
			// Other states, such as Rolling, are stored on the base but leave activeSide and its
			// callback untouched.
			if (value == UICoinState.Head || value == UICoinState.Tail)
				this.activeSide = value;
		}
	}

	public UICoinState activeSide
	{
		get { return _activeSide; }
		set
		{
			this._activeSide = value;
			if (OnActiveSide != null)
				OnActiveSide();
		}
	}

	public override void OnInit()
	{
		if(StageManager.instance != null)
		{
			this.thisTransform.localPosition = this.initPos;
			this.SetCoinAngle(UICoinState.Head, Vector3.right);
			this.StopCoin(false);
		}
	}

	public override void OnClickCoin()
	{
		// A manual click outside Raid closes any open map selection first.
		if (UIBattleMap.instance.enableSelection && !slot.board.autoUseCoin && EnemyController.instance.mode != EnemyMode.Raid)
			UIBattleMap.instance.EnableSelection(false);

		if (this.state != UICoinState.Rolling)
		{
			Roll(Vector2.right, true);
			slot.board.UpdateEnableUnitCoins(this.slot);
		}
	}

	public override void OnDragCoin()
	{

	}

	public override bool OnRoll()
	{
		// The board prices the coin, and the roll goes ahead only if that much mana could be
		// spent.
		int cost = slot.board.GetCoinMana(this);

		if (slot.board.UseMana(cost))
		{
			return true;
		}
		else
			return false;
	}

	public override bool DoCoinAction()
	{
		SoundManager.instance.Play(this.gameObject, "CoinDrop");

		slot.board.UpdateEnableUnitCoins(this.slot);

		bool actResult = false;

		if (this.CompareState(UICoinState.Head))
			actResult = SummonUnit(UICoinState.Head);

		if (this.CompareState(UICoinState.Tail))
			actResult = SummonUnit(UICoinState.Tail);
		
		// A successful summon or upgrade adds one point of legend gauge for this coin's location,
		// but only while the board reports actionResult.
		if(actResult && slot.board.actionResult)
			slot.board.AddLegendGauge(coinLoc, 1);

		return actResult;
	}

	protected bool SummonUnit(UICoinState face)
	{
		Unit targetUnit = null;
		Condition backBuff = null;

		if (face == UICoinState.Head)
		{
			targetUnit = (coinInfo.sides[0] as Unit);
			Unit back = coinInfo.sides[1] as Unit;
			backBuff = DataManager.instance.GetCondition(back.buffNo);
			backBuff.level = back.level;
		}
		else if (face == UICoinState.Tail)
		{
			targetUnit = (coinInfo.sides[1] as Unit);
			Unit back = coinInfo.sides[0] as Unit;
			backBuff = DataManager.instance.GetCondition(back.buffNo);
			backBuff.level = back.level;
		}

		// The field is searched for a unit with the same number on this team. A match is upgraded
		// by one level instead of creating a second copy.
		if (upgradeMode)
		{
			//Check Battle Unit List
			UIUnit foundUnit = UnitManager.instance.GetUnit(this.team, targetUnit.no);

			if (foundUnit != null)	//Upgrade Level id the unit is same unit
			{
				// When Upgrade fails, the MaxLevel effect plays. The outcome then depends on the
				// board's own action for that unit, and is false when actionResult is off.
				if (!foundUnit.Upgrade(1))
				{
					EffectManager.instance.CreateCoinEffect("MaxLevel", slot);
					if (slot.board.actionResult)
						return slot.board.DoBoardAction(this, foundUnit);
					else
						return false;
				}

				EffectManager.instance.CreateCoinEffect("LevelUp", slot);
				if ((StageManager.instance.currMission as UISummonMission) != null)
					(StageManager.instance.currMission as UISummonMission).summonedUnits.Add(targetUnit);

				// A level-up counts as a summon for the summon mission and is reported as success.
				return true;	//Set 'true' for reflect summon count on mission
			}
		}

		// The new unit is placed at the battle-map location that corresponds to this coin's board
		// position.
		Location cardLocation = UIBattleMap.instance.GetLocationByCoinLocation(coinLoc, team);

		// Create new Unit Model
		UIUnit newUnit = UnitManager.instance.CreateUnit(targetUnit, cardLocation, this.team, true, true);
		if (newUnit != null)
		{
			// A new unit in upgrade mode gets Upgrade(0), presumably to apply its starting level.
			// It is then given the buff from the opposite face.
			if(upgradeMode)
				newUnit.Upgrade(0);

			newUnit.AddCondition(backBuff);
			EffectManager.instance.CreateCoinEffect("Summon", slot);

			if ((StageManager.instance.currMission as UISummonMission) != null)
				(StageManager.instance.currMission as UISummonMission).summonedUnits.Add(targetUnit);

			return true;
		}
		return false;
	}
}
