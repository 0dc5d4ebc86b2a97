/*
 * Extends a coin slot with a health gauge and a level label for a unit coin. The gauge and label
 * show the unit on the coin's active side. The slot hooks the coin's active-side callback when a
 * coin is assigned. UpdateUnitInfo receives a linked field unit and fills in the head or tail
 * level and life rate. UpdateValues then redraws for whichever side is active.
 */
using UnityEngine;

public class UIUnitCoinSlot : UICoinSlot
{
	public UISprite healthGauge;
	public UILabel battleLevel;
	public GameObject maxLevelEffect;

	[HideInInspector]
	public float headLifeRate = 0f;
	[HideInInspector]
	public float tailLifeRate = 0f;

	[HideInInspector]
	public int headLevel = 1;
	[HideInInspector]
	public int tailLevel = 1;

	/// <summary>
	/// Copied from the coin's activeSide by the callback. Until Head or Tail is set, UpdateValues
	/// changes nothing.
	/// </summary>
	private UICoinState coinActiveSide;

	/// <summary>
	/// Lowest gauge fill, shown for a dead unit or zero life. Life scales the fill from here up to
	/// 1.
	/// </summary>
	public float minFill = 0.58f;

	protected override UICoinBase coin
	{
		get
		{
			return base.coin;
		}
		set
		{
			base.coin = value;
			// Every non-null coin assigned here is cast to UIUnitCoin, so only unit coins can be
			// placed in this slot.
			if (value != null)
				(coin as UIUnitCoin).OnActiveSide = new EventDelegate.Callback(OnActiveSide);
		}
	}

	public UIUnitCoin unitCoin
	{
		get { return (coin as UIUnitCoin); }
	}

	public override void InitState(CoinSlotState state = CoinSlotState.Undefined)
	{
		base.InitState(state);

		// Levels are reset to 1 and life to 0 after the base initialisation, then redrawn.
		headLevel = 1;
		tailLevel = 1;

		headLifeRate = 0f;
		tailLifeRate = 0f;
		
		UpdateValues();
	}

	public void OnActiveSide()
	{
		coinActiveSide = (coin as UIUnitCoin).activeSide;
		UpdateValues();
	}

	public void UpdateUnitInfo(UIUnit linkedUnit)
	{
		if (coin != null)
		{
			// For ordinary coins, the linked unit updates whichever side has its number, and the
			// other side keeps its values.
			if (coin.coinInfo.rank != CoinRank.Legend)
			{
				if (coin.coinInfo.sides[0].no == linkedUnit.unitInfo.no)
				{
					// The displayed level is the upgrade count plus one, so an unupgraded unit
					// shows 1.
					headLevel = linkedUnit.upgradeCount + 1;

					if (linkedUnit.state == UnitState.Dead || linkedUnit.state == UnitState.Destroy)
						headLifeRate = 0f;
					else
						headLifeRate = ((float)linkedUnit.currLife / (float)linkedUnit.maxLife);
				}
				else if (coin.coinInfo.sides[1].no == linkedUnit.unitInfo.no)
				{
					tailLevel = linkedUnit.upgradeCount + 1;

					if (linkedUnit.state == UnitState.Dead || linkedUnit.state == UnitState.Destroy)
						tailLifeRate = 0f;
					else
						tailLifeRate = ((float)linkedUnit.currLife / (float)linkedUnit.maxLife);
				}
			}
			else
			{
				// A legend coin shows one unit on both faces, so the head values are copied to the
				// tail.
				headLevel = linkedUnit.upgradeCount + 1;

				if (linkedUnit.state == UnitState.Dead || linkedUnit.state == UnitState.Destroy)
					headLifeRate = 0f;
				else
					headLifeRate = ((float)linkedUnit.currLife / (float)linkedUnit.maxLife);

				tailLevel = headLevel;
				tailLifeRate = headLifeRate;
			}

			UpdateValues();
		}
	}

	public void UpdateValues()
	{
		if (coinActiveSide == UICoinState.Head)
		{
			// With minFill 0.58 and a life rate of 0.5, the fill is 0.58 + 0.42 * 0.5 = 0.79. At
			// zero life it is 0.58.
			healthGauge.fillAmount = minFill + ((1f - minFill) * this.headLifeRate);
			if (battleLevel != null)
			{
				// Level 5 and above shows "M" and turns on the max-level effect. Lower levels show
				// the number and hide the effect.
				if (this.headLevel >= 5)
				{
					battleLevel.text = "M";
					maxLevelEffect.SetActive(true);
				}
				else
				{
					battleLevel.text = this.headLevel.ToString();
					maxLevelEffect.SetActive(false);
				}
			}
		}
		else if (coinActiveSide == UICoinState.Tail)
		{
			healthGauge.fillAmount = minFill + ((1f - minFill) * this.tailLifeRate);
			if (battleLevel != null)
			{
				if (this.tailLevel >= 5)
				{
					battleLevel.text = "M";
					maxLevelEffect.SetActive(true);
				}
				else
				{
					battleLevel.text = this.tailLevel.ToString();
					maxLevelEffect.SetActive(false);
				}
			}
		}

	}
}
