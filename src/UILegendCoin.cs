/*
 * A legend coin that spends legend gauge instead of mana to summon one side's unit. The other
 * side's buff is attached to that unit. In most modes a click opens a location picker on the
 * battle map, and the roll starts from OnLocate. VirtualBoard and Raid roll at once, at the
 * location mapped from the coin's position. After the roll, DoCoinAction runs the summon
 * coroutine, which replaces any legend unit the team already has.
 */
using UnityEngine;
using System.Collections;

public class UILegendCoin : UIUnitCoin
{
	private Location summonLocation;

	public int summonGauge
	{
		get { return coinInfo.manaCost; }
	}

	public override float scaleRate
	{
		// Legend coins are drawn at 80% of the base coin scale.
		get { return base.scaleRate * 0.8f; }
	}

	public override void OnClickCoin()
	{
		// Outside Raid, a click while map selection is open only cancels the selection.
		if (UIBattleMap.instance.enableSelection && EnemyController.instance.mode != EnemyMode.Raid)
		{
			UIBattleMap.instance.EnableSelection(false);
			return;
		}

		if (state != UICoinState.Rolling && slot.board.CheckLegendGauge(summonGauge))
		{
			if (EnemyController.instance.mode != EnemyMode.VirtualBoard && EnemyController.instance.mode != EnemyMode.Raid)
			{
				// The callback is bound by method name, so renaming OnLocate breaks the picker
				// silently.
				UIBattleMap.instance.SetOnSelection(new EventDelegate(this, "OnLocate"));
				UIBattleMap.instance.EnableSelection(true);
			}
			else
			{
				summonLocation = UIBattleMap.instance.GetLocationByCoinLocation(this.coinLoc, team);

				Roll(Vector2.right, true);
				slot.board.UpdateEnableUnitCoins(slot);
			}
		}
	}

	public void OnLocate(Location selectLocation)
	{
		// Only the horizontal part of the picked location is used. The unit is always placed on
		// row 0.
		selectLocation.y = 0;
		summonLocation = selectLocation;

		Roll(Vector2.right, true);
		slot.board.UpdateEnableUnitCoins(slot);
	}

	public override void OnDragCoin()
	{

	}

	public override bool OnRoll()
	{
		// The gauge is checked again at roll time, because it may have changed since the click. It
		// is spent only when the check passes.
		if (slot.board.CheckLegendGauge(summonGauge))
		{
			slot.board.UseLegendGauge(summonGauge);
			return true;
		}
		else
			return false;
	}

	public override bool DoCoinAction()
	{
		slot.board.UpdateEnableUnitCoins(slot);
		UIBattleMap.instance.SetCameraZoom(UIBattleMap.instance.presetZoom);

		if (this.CompareState(UICoinState.Head))
			StartCoroutine(SummonLegendUnit(UICoinState.Head));

		if (this.CompareState(UICoinState.Tail))
			StartCoroutine(SummonLegendUnit(UICoinState.Tail));

		return true;
	}

	private IEnumerator SummonLegendUnit(UICoinState face)
	{
		// Outside VirtualBoard and Raid, the game is paused for the summon.
		if (EnemyController.instance.mode != EnemyMode.VirtualBoard && EnemyController.instance.mode != EnemyMode.Raid)
			TimeManager.instance.PauseAll(true);

		if (UIBattleMap.instance.currZoom > UIBattleMap.instance.minZoom)
		{
			StageUIManager.realInstance.ZoomOutMap(0.5f, UIBattleMap.instance.minZoom);
		}

		// The wait is realtime so it still finishes while the game is paused.
		yield return new WaitForSecondsRealtime(0.5f);

		Unit targetUnit = null;
		Condition backBuff = null;

		// The shown face decides which unit is summoned. The buff comes from the opposite side's
		// buffNo, at that side's level.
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

		// The existing legend unit is looked up before the new unit is created. It is removed only
		// when the new unit was created.
		UIUnit mapUnit = UnitManager.instance.GetLegendUnit(this.team);

		UIUnit summonUnit = null;

		if (EnemyController.instance.mode == EnemyMode.VirtualBoard || EnemyController.instance.mode == EnemyMode.Raid)
			summonUnit = UnitManager.instance.CreateUnit(targetUnit, this.summonLocation, this.team, true, true);
		else
			summonUnit = UnitManager.instance.CreateUnit(targetUnit, this.summonLocation, this.team, false, true);

		if (summonUnit != null)
		{
			summonUnit.AddCondition(backBuff);
			EffectManager.instance.CreateCoinEffect("Summon", slot);

			if (mapUnit != null)
				mapUnit.RemoveObject();
		}
	}
}
