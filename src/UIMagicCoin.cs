/*
 * Wraps a UIMagic so that it can sit in a coin slot. The slot reads its cooldown values to draw
 * the overlay, and a click casts the magic when it is active and usable. Magic coins never roll.
 */
using UnityEngine;

public class UIMagicCoin : UICoinBase
{
	public UIMagic magic { get; set; }

	public bool isUsable
	{
		get { return (magic.isActivate && magic.isUsable); }
	}

	public float coolTime
	{
		get { return magic.coolTime; }
	}

	public float remainTime
	{
		get { return magic.remainTime; }
	}

	public override void OnInit()
	{
	}

	public override void OnClickCoin()
	{
		if (isUsable)
		{
			if (UIBattleMap.instance.enableSelection && EnemyController.instance.mode != EnemyMode.Raid)
			{
				UIBattleMap.instance.EnableSelection(false);
			}


			DoCoinAction();
		}
	}

	public override void OnDragCoin()
	{

	}

	/// <summary>
	/// Returning false keeps a magic coin from rolling or spending anything.
	/// </summary>
	public override bool OnRoll()
	{
		return false;
	}

	public override bool DoCoinAction()
	{
		if (this.magic.CastMagic())
			return true;
		else
			return false;
	}
}
