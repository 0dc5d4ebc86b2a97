/*
 * Holds one coin on a board and drives the slot's visuals around it: the lock image, the disable
 * overlay, and a cooldown fill for magic coins. Assigning a magic coin starts a polling coroutine
 * that mirrors the coin's remaining cooldown into the overlay. Magic coins are placed and removed
 * through delayed coroutines. Only one of these runs at a time, because each new request stops the
 * previous one. Clicks are filtered by lock, stage state and raid rules before reaching the coin.
 */
using UnityEngine;
using System.Collections;

public class UICoinSlot : MonoBehaviour
{
	public bool isVirtual = false;

	public UISprite disableImg;
	public UILabel disableCount;
	public UICoinSlot linkedSlot;

	protected bool _isLocked = true;
	public UISprite lockImg;

	public GameObject gaugeLine;
	public UISprite activeImg;

	protected UICoinBase _coin;

	public UIBoard board = null;

	/// <summary>
	/// Handle for the pending magic set or remove coroutine. It is kept so that a new request can
	/// stop the old one.
	/// </summary>
	private IEnumerator magicSetter = null;
	/// <summary>
	/// Handle for the cooldown polling coroutine. It is stopped on coin replacement or removal.
	/// </summary>
	private IEnumerator updateCheck = null;

	// Location Value
	public int slotIndex = 0;
	public Vector2 locationVector = Vector2.zero;

	public virtual bool isLocked
	{
		get { return this._isLocked; }
		// The lock image is only animated when there is no linked slot, or when the linked slot is
		// already in the requested state. Otherwise only the flag changes.
		set
		{
			if (lockImg != null)
			{
				if (linkedSlot == null || (linkedSlot != null && linkedSlot.isLocked == value))
				{

					TweenScale ts = lockImg.GetComponent<TweenScale>();
					if (ts != null)
					{
						ts.ResetToBeginning();
						// The getter still holds the old value here, so the black lock animation
						// plays only on a change from unlocked to locked. Unlocking always plays
						// the white animation.
						if (value && !isLocked)
						{
							lockImg.color = Color.black;
							ts.PlayForward();
						}
						else if (!value)
						{
							lockImg.color = Color.white;
							ts.PlayForward();
						}
					}
					else
					{
						if (value)
							SetEnable(false);
						else
							SetEnable(true);
						lockImg.gameObject.SetActive(value);
					}
				}
			}
			// The flag is stored even when there is no lock image, or when the linked slot blocked
			// the visuals.
			_isLocked = value;
		}
	}
	protected virtual UICoinBase coin
	{
		get
		{
			return this._coin;
		}
		// A newly assigned magic coin restarts cooldown polling. A null or non-magic coin does not
		// start it.
		set
		{
			this._coin = value;
			if (this._coin != null && this._coin.coinInfo.kind == CoinKind.Magic)
			{
				if (updateCheck != null)
				{
					StopCoroutine(updateCheck);
					updateCheck = null;
				}
				updateCheck = UpdateCoolTime();
				StartCoroutine(updateCheck);
			}
		}
	}

	public bool isEmpty
	{
		get { return (coin == null); }
	}

	public Location slotLocation
	{
		get
		{
			return (Location)locationVector;
		}
	}

	public string headNo
	{
		// Side index 0 is the head and index 1 is the tail. Both properties give an empty string
		// when the slot has no coin.
		get { return (coin != null) ? coin.coinInfo.sides[0].no : string.Empty; }
	}

	public string tailNo
	{
		get { return (coin != null) ? coin.coinInfo.sides[1].no : string.Empty; }
	}

	/// <summary>
	/// Without a board, the slot is emptied and InitState is skipped, so the state argument is
	/// ignored.
	/// </summary>
	public void InitSlot(UIBoard b = null, UICoinBase c = null, CoinSlotState state = CoinSlotState.Undefined)
	{
		board = b;
		if (board != null)
		{
			coin = c;
			InitState(state);
		}
		else
		{
			coin = null;
		}
	}

	public virtual void InitState(CoinSlotState state = CoinSlotState.Undefined)
	{
		if (coin != null)
		{
			this.coin.OnInit();
			this.coin.slot = this;

			switch (state)
			{
				case CoinSlotState.Random: this.coin.SetRandomSide(); break;
				// Undefined is treated as Head. The Force states set forcedState rather than
				// state.
				case CoinSlotState.Undefined:
				case CoinSlotState.Head: this.coin.state = UICoinState.Head; break;
				case CoinSlotState.Tail: this.coin.state = UICoinState.Tail; break;
				case CoinSlotState.ForceHead: this.coin.forcedState = UICoinState.Head; break;
				case CoinSlotState.ForceTail: this.coin.forcedState = UICoinState.Tail; break;
			}
		}
	}

	public void SetEnable(bool enable)
	{
		if (disableImg != null)
		{
			disableImg.enabled = !enable;
		}
	}

	/// <summary>
	/// Any unfinished set or remove coroutine is stopped first, so a quick second request replaces
	/// the first instead of running beside it.
	/// </summary>
	public void SetMagic(UIUnit ownerUnit, Magic magic, bool isAuto)
	{
		if (magicSetter != null)
		{
			StopCoroutine(magicSetter);
			magicSetter = null;
		}
		magicSetter = MagicSetting(ownerUnit, magic, isAuto);
		StartCoroutine(magicSetter);
	}

	public void SetMagicAuto(bool isAuto)
	{
		if (isEmpty == false)
		{
			(coin as UIMagicCoin).magic.isAuto = isAuto;
			(coin as UIMagicCoin).magic.Activate(true);
		}
	}

	private IEnumerator MagicSetting(UIUnit ownerUnit, Magic magic, bool isAuto)
	{
		if (coin != null)
			RemoveCoin();

		// The slot is unlocked before the delay, so the unlock animation plays while the new coin
		// is still pending.
		isLocked = false;

		// Realtime waits keep the delays running even when game time is scaled or paused.
		yield return new WaitForSecondsRealtime(0.5f);
		// Assigning through the coin property starts cooldown polling. isAuto is set before Init
		// receives the owner and magic.
		coin = CoinManager.instance.CreateCoin(DataManager.instance.GetCoinByMagic(magic), this, false, Team.Ally);
		coin.slot = this;
		(coin as UIMagicCoin).magic.isAuto = isAuto;
		(coin as UIMagicCoin).magic.Init(ownerUnit, magic);
		yield return new WaitForSecondsRealtime(0.5f);
		magicSetter = null;
	}

	public Coin GetCoinInfo()
	{
		if (coin != null)
			return coin.coinInfo;
		else
			return null;
	}

	public bool DoCoinAction()
	{
		if (coin != null)
			return coin.DoCoinAction();
		else
			return false;
	}

	public void RemoveMagic()
	{
		if (magicSetter != null)
		{
			StopCoroutine(magicSetter);
			magicSetter = null;
		}
		magicSetter = MagicRemover();
		StartCoroutine(magicSetter);
	}

	private IEnumerator MagicRemover()
	{
		// The slot is locked first. The coin is removed only after a scaled 0.5 second wait,
		// followed by another 0.5 seconds.
		isLocked = true;

		yield return new WaitForSeconds(0.5f);
		disableImg.fillAmount = 0f;

		if (coin != null)
		{
			RemoveCoin();
			yield return new WaitForSeconds(0.5f);
		}


		magicSetter = null;
	}

	/// <summary>
	/// With remainTime 3.2 and coolTime 8, the fill is 1 - 0.4 = 0.6 and the label reads 4, rounded
	/// up. At zero remaining time, a negative coolTime also hides the active image, and RemoveCoin
	/// relies on this by passing -1.
	/// </summary>
	public void SetEnable(float remainTime, float coolTime)
	{
		if (remainTime > 0f)
		{
			activeImg.enabled = false;
			disableImg.fillAmount = 1 - (remainTime / coolTime);
			disableCount.text = Mathf.CeilToInt(remainTime).ToString("F0");
		}
		else
		{
			if(coolTime >= 0f)
				activeImg.enabled = true;
			else
				activeImg.enabled = false;
			disableImg.fillAmount = 0f;
			disableCount.text = string.Empty;
		}
	}

	public void OnClickSlot()
	{
		// Normal clicks need an unlocked slot, the Play stage state and no full time stop.
		if (isLocked == false && StageManager.instance.currState == StageState.Play && !TimeManager.instance.IsStopAll(true))
		{
			// In Raid mode, an ally unit coin works only when an ally boss unit exists and has
			// left its Enter state. The alert is shown only to a manual player, not during auto
			// use.
			if(EnemyController.instance.mode == EnemyMode.Raid && coin != null && coin.team == Team.Ally && this is UIUnitCoinSlot)
			{
				UIUnit bossUnit = UnitManager.instance.GetBossUnit(Team.Ally);
				if (bossUnit == null)
				{
					if(board.autoUseCoin == false)
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NeedPortal"));

					return;
				}
				else if (bossUnit.state == UnitState.Enter)
				{
					if (board.autoUseCoin == false)
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NeedPortal"));

					return;
				}
					
			}

			if (coin != null)
				coin.OnClickCoin();
		}
		else if(TutorialManager.instance.currentTutorial != Tutorial.None)
		{
			// During a tutorial, the click reaches the coin even when the slot is locked or the
			// stage is not playing.
			if(coin != null)
				coin.OnClickCoin();
		}
	}

	private IEnumerator UpdateCoolTime()
	{
		UIMagicCoin magicCoin = (coin as UIMagicCoin);
		disableImg.enabled = true;

		// Polls every 0.02 seconds. The loop ends once the coin reference compares as null, as a
		// destroyed Unity object does, or when the coroutine is stopped.
		while (magicCoin != null)
		{
			SetEnable(magicCoin.remainTime, magicCoin.coolTime);
			yield return new WaitForSeconds(0.02f);
		}

		updateCheck = null;
	}

	public void FlipCoin()
	{
		if (coin != null)
		{
			coin.Flip(Vector2.right);
		}
	}

	public void RemoveCoin()
	{
		if (coin != null)
		{
			// Magic coins also stop cooldown polling and reset the overlay. Other coins have their
			// own coroutines stopped before they are destroyed.
			if (coin.coinInfo.kind == CoinKind.Magic)
			{
				if (updateCheck != null)
				{
					StopCoroutine(updateCheck);
					updateCheck = null;
					SetEnable(0f, -1f);
				}

				if (disableImg != null)
					disableImg.enabled = false;

				Destroy(coin.gameObject);
				coin = null;
			}
			else
			{
				coin.StopAllCoroutines();
				Destroy(coin.gameObject);
				coin = null;
			}
		}
	}
}


public enum CoinSlotState
{
	Undefined,
	Head,
	Tail,
	Random,
	ForceHead,
	ForceTail,
}
