/*
 * Drives the player's coin board during a stage: a mana bar pays for unit coins, a legend gauge
 * that other code raises through AddLegendGauge pays for the legend coin, and an optional auto
 * mode clicks slots in turn. Init sets currBoard and fills the slots from the board's deck.
 * StartBoard then sets isStarted, and until it does, the enable refresh, the gauge coroutines and
 * AutoUseCoin do nothing. StopBoard reruns Init without recreating coins. DoBoardAction runs the
 * configured boardAction delegate, whose target may be SimpleFlip, FlipAllCoins or HealUnit, and
 * reads back actionResult. The gauge fill and drain animations share the gaugeChange handle, so
 * only one of them runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UIBoard : MonoBehaviour {
	/// <summary>
	/// Resolves through UIManager's boardPanel rather than a field of its own, so it is null
	/// whenever UIManager.instance is null.
	/// </summary>
	public static UIBoard instance {
		get {
			if(UIManager.instance != null) {
				return UIManager.instance.boardPanel;
			}
			return null;
		}
	}

	/// <summary>
	/// Mana added to or taken from a coin's cost when its active side is at level 5 or more with a
	/// nonzero life rate; see GetMaxLevelCost.
	/// </summary>
	public int maxLevelPenalty = 2;

	/// <summary>
	/// The gauge sprite maps gauge 0 to minGaugeFill and maxLegendGauge to maxGaugeFill, so only
	/// the 0.68 to 0.96 band of its fillAmount shows the gauge.
	/// </summary>
	public float minGaugeFill = 0.68f;
	public float maxGaugeFill = 0.96f;

	public UIGaugeBar manaBar;
	public UICoinSlot[] magicSlots;
	public UICoinSlot[] unitSlots;
	public UICoinSlot legendSlot;
	public UISprite legendGaugeView;
	public TweenAlpha legendGaugeLight;

	private int _legendGauge;
	public int maxLegendGauge { get; set; }
	/// <summary>
	/// Target that FillLegendGauge animates legendGauge toward; additions raise it at once while
	/// legendGauge catches up frame by frame.
	/// </summary>
	private int nextLegendGauge;
	/// <summary>
	/// Clamped to maxLegendGauge on set; values below zero pass through unchanged.
	/// </summary>
	public int legendGauge {
		get { return _legendGauge; }
		set {
			if(value > maxLegendGauge) _legendGauge = maxLegendGauge;
			else _legendGauge = value;
		}
	}
	/// <summary>
	/// Handle of the running fill or drain coroutine; null means no gauge animation runs, and
	/// UseLegendGauge refuses to spend while it is set.
	/// </summary>
	private IEnumerator gaugeChange;

	public Board currBoard;
	public Team team = Team.Ally;

	public UIBugAction bug;
	private float talkStartDelay = 3f;
	private IEnumerator talkWaiter;
	private int talkState;

	/// <summary>
	/// DoBoardAction sets this false before invoking boardAction, and the invoked handler sets it
	/// true to report that the action ran.
	/// </summary>
	public bool actionResult = true;
	public EventDelegate boardAction;
	/// <summary>
	/// Set only for the duration of DoBoardAction's call to boardAction and cleared right after.
	/// </summary>
	private UIUnitCoin actionCoin;
	private UIUnit actionUnit;

	public UIToggle autoToggle;
	public GameObject autoLocker;
	public GameObject stopManaGen;

	protected bool isStarted;
	public bool isVirtual;

	private bool _disableManaGen;
	/// <summary>
	/// Setting true stops mana regeneration through the bar's doChange flag and shows the
	/// stopManaGen marker.
	/// </summary>
	public bool disableManaGen {
		get {
			return _disableManaGen;
		}
		set {
			_disableManaGen = value;
			manaBar.doChange = !value;
			if(null != stopManaGen) stopManaGen.SetActive(value);
		}
	}
	/// <summary>
	/// Auto play unlocks once maxClearStageOrder is 2 or more; at 1 it stays locked.
	/// </summary>
	public bool autoIsEnabled {
		get { 
			if(User.instance.maxClearStageOrder < 2) return false;
			return true;
		}
	}
	/// <summary>
	/// -1 means not yet read from PlayerPrefs; after the first read it caches 0 or 1.
	/// </summary>
	private int _autoUseCoin = -1;
	/// <summary>
	/// Setting it persists the choice under "AutoBoard" and starts or stops the AutoBoarder
	/// coroutine.
	/// </summary>
	public virtual bool autoUseCoin {
		get {
			if(_autoUseCoin == -1) {
				_autoUseCoin = PlayerPrefs.GetInt("AutoBoard", 0);
			}
			if(_autoUseCoin == 1) return true;
			return false;
		}
		set { 
			_autoUseCoin = value ? 1 : 0;
			PlayerPrefs.SetInt("AutoBoard", _autoUseCoin);
			if(value) StartAuto();
			else StopAuto();
		}
	}
	/// <summary>
	/// Unit slot index AutoUseCoin tries next; GetNextSlotIndex may leave it at -1, which
	/// AutoUseCoin resets to 0.
	/// </summary>
	public int currAutoCoinIdx;
	private IEnumerator autoBoarder;

	/// <summary>
	/// Clips the panel to the screen, sets the legend gauge max, mana bar and empty magic slots,
	/// then either creates fresh coins when coinReset is true or only rerandomizes the coins
	/// already placed.
	/// </summary>
	public virtual void Init(Board board, bool coinReset = true) {
		UIPanel panel = GetComponent<UIPanel>();
		if(null != panel) {
			panel.baseClipRegion = new Vector4(0, 0, UIManager.instance.screenSize.x, UIManager.instance.screenSize.y);
		}

		currBoard = board;
		// Passing 0 as maxGauge leaves maxLegendGauge as it was and only draws the gauge empty.
		if(currBoard.availableCoin <  Board.maxTotalUnitCoinCount) {
			InitLegendGauge(0, 0);
		}
		else {
			InitLegendGauge(0, CoinManager.instance.GetLegendCoin(currBoard).manaCost);
		}

		manaBar.Init(currBoard.maxMana, currBoard.startMana, currBoard.manaRecovery, false);

		for(int i = 0; i < magicSlots.Length; i++) {
			RemoveLegendMagic(i);
		}

		if(coinReset) {
			Coin[] deckCoins = CoinManager.instance.GetDeckUnitCoins(currBoard);

			for(int i = 0; i < unitSlots.Length; i++) {
				unitSlots[i].slotIndex = i;
				// Slot i unlocks only when availableCoin is at least i + 1, so availableCoin 3
				// unlocks slots 0 to 2, each filled from deckCoins[i].
				if(currBoard.availableCoin < (i + 1)) {
					unitSlots[i].isLocked = true;
				}
				else {
					unitSlots[i].isLocked = false;
					if(!unitSlots[i].isEmpty) unitSlots[i].RemoveCoin();
					unitSlots[i].InitSlot(this, CoinManager.instance.CreateCoin(deckCoins[i], unitSlots[i], false, Team.Ally), CoinSlotState.Random);
				}
			}
			legendSlot.slotIndex = Board.maxUnitCoinCount;
			// The legend slot unlocks only when availableCoin exceeds the number of unit slots.
			if(currBoard.availableCoin <= unitSlots.Length) {
				legendSlot.isLocked = true;
			}
			else {
				legendSlot.isLocked = false;
				if(!legendSlot.isEmpty) legendSlot.RemoveCoin();
				legendSlot.InitSlot(this, CoinManager.instance.CreateCoin(CoinManager.instance.GetLegendCoin(currBoard), legendSlot, false, Team.Ally), CoinSlotState.Random);
			}
		}
		else {
			// Existing coins are kept, and only unlocked, filled slots get a new random state.
			for(int i = 0; i < unitSlots.Length; i++) {
				if(!unitSlots[i].isLocked && !unitSlots[i].isEmpty) {
					unitSlots[i].InitState(CoinSlotState.Random);
				}
			}
			if(!legendSlot.isLocked && !legendSlot.isEmpty) {
				legendSlot.InitState(CoinSlotState.Random);
			}
		}

		// Passes update true so the saved auto setting reaches the toggle even though isStarted
		// may still be false.
		SetAutoCoin(autoUseCoin, true);
		// Resets the gauge value to 0; -1 keeps maxLegendGauge as set above.
		InitLegendGauge(0, -1);
	}
	/// <summary>
	/// Auto play restarts at slot 0, and isStarted must be true before UpdateEnableUnitCoins, which
	/// returns early otherwise.
	/// </summary>
	public virtual void StartBoard() {
		manaBar.doChange = true;
		currAutoCoinIdx = 0;
		isStarted = true;

		UpdateEnableUnitCoins();
		StartBugTalk();
	}
	/// <summary>
	/// Clears isStarted first, so the gauge coroutines stop at their next check and AutoUseCoin
	/// does nothing, then reinitializes without recreating coins.
	/// </summary>
	public virtual void StopBoard() {
		isStarted = false;
		Init(currBoard, false);
	}

	public void AddMana(int value) {
		manaBar.AddValue(value);
	}
	public bool UseMana(int value) {
		return manaBar.ReduceValue(value);
	}
	public bool CheckMana(int value) {
		if(manaBar.currIntValue >= value) return true;
		return false;
	}
	/// <summary>
	/// Any mana change refreshes the enable state of every slot.
	/// </summary>
	public void DoManaChanged() {
		UpdateEnableUnitCoins();
	}

	/// <summary>
	/// A legend coin needs a full gauge and other coins need mana for their current GetCoinMana
	/// cost; a rolling coin, a locked slot or an empty slot is never usable.
	/// </summary>
	public bool IsUsable(UICoinSlot slot) {
		if(!slot.isLocked && !slot.isEmpty) {
			UIUnitCoin coin = (slot as UIUnitCoinSlot).unitCoin;
			if(coin.coinInfo.rank == CoinRank.Legend) {
				if(CheckLegendGauge(maxLegendGauge) && coin.state != UICoinState.Rolling) {
					return true;
				}
			}
			else if(CheckMana(GetCoinMana(coin)) && coin.state != UICoinState.Rolling) return true;
		}
		return false;
	}
	/// <summary>
	/// Unit slots are searched before the legend slot; returns null when no slot has that location.
	/// </summary>
	public UICoinSlot GetCoinSlot(Location slotLoc) {
		for(int i = 0; i < unitSlots.Length; i++) {
			if(unitSlots[i].slotLocation == slotLoc) {
				return unitSlots[i];
			}
		}
		if(legendSlot.slotLocation == slotLoc) {
			return legendSlot;
		}
		return null;
	}
	/// <summary>
	/// A null slot refreshes every slot, otherwise only the matching one. A rolling coin stays
	/// enabled even without mana, and locked or empty slots keep their previous state.
	/// </summary>
	public void UpdateEnableUnitCoins(UICoinSlot slot = null) {
		if(!isStarted) return;
		for(int i = 0; i < unitSlots.Length; i++) {
			if(null == slot || slot == unitSlots[i]) {
				if(!unitSlots[i].isLocked && !unitSlots[i].isEmpty) {
					UIUnitCoin coin = (unitSlots[i] as UIUnitCoinSlot).unitCoin;
					if(CheckMana(GetCoinMana(coin)) || coin.state == UICoinState.Rolling) {
						unitSlots[i].SetEnable(true);
					}
					else if(coin.state == UICoinState.Rolling) {
						unitSlots[i].SetEnable(true);
					}
					else {
						unitSlots[i].SetEnable(false);
					}
				}
			}
		}
		if(null == slot || slot == legendSlot) {
			if(!legendSlot.isLocked && !legendSlot.isEmpty) {
				UIUnitCoin coin = (legendSlot as UIUnitCoinSlot).unitCoin;
				if(CheckLegendGauge(maxLegendGauge) || coin.state == UICoinState.Rolling) {
					legendSlot.SetEnable(true);
				}
				else {
					legendSlot.SetEnable(false);
				}
			}
		}
	}

	/// <summary>
	/// A running gauge animation is cancelled with StopAllCoroutines, which also stops every other
	/// coroutine on this component, including the bug talk loop and AutoBoarder.
	/// </summary>
	public void InitLegendGauge(int gauge, int maxGauge = -1) {
		if(gaugeChange != null) {
			StopAllCoroutines();
			gaugeChange = null;
		}
		legendGauge = gauge;
		nextLegendGauge = gauge;
		// Only a positive maxGauge replaces maxLegendGauge and draws the fill for gauge; the light
		// shows only when gauge has reached that max.
		if(maxGauge > 0) {
			maxLegendGauge = maxGauge;
			legendGaugeView.fillAmount = GetFillValue(gauge);
			if(null != legendGaugeLight) {
				if(gauge < maxGauge) {
					legendGaugeLight.GetComponent<UISprite>().alpha = 0f;
					legendGaugeLight.enabled = false;
				}
				else {
					legendGaugeLight.enabled = true;
					legendGaugeLight.PlayForward();
				}
			}
		}
		else {
			legendGaugeView.fillAmount = GetFillValue(0);
		}
	}
	/// <summary>
	/// Ignored while maxLegendGauge is 0 or less.
	/// </summary>
	public void AddLegendGauge(Location coinLoc, int value = 1) {
		if(maxLegendGauge > 0) StartCoroutine(ShowAddLegendGauge(coinLoc, value));
	}
	/// <summary>
	/// Fails when the gauge is short or any fill or drain animation is still running, so spending
	/// waits until the gauge settles.
	/// </summary>
	public bool UseLegendGauge(int use) {
		if(legendGauge >= use && gaugeChange == null) {
			gaugeChange = ShowReduceLegendGauge(use);
			StartCoroutine(gaugeChange);
			return true;
		}
		return false;
	}
	public bool CheckLegendGauge(int value) {
		if(legendGauge >= value) return true;
		return false;
	}
	/// <summary>
	/// Plays the matching slot's gauge line effect for 0.5 s, then raises nextLegendGauge and
	/// starts FillLegendGauge if no animation runs.
	/// </summary>
	private IEnumerator ShowAddLegendGauge(Location coinLoc, int value = 1) {
		GameObject showObject = null;
		if(!isVirtual) {
			for(int i = 0; i < unitSlots.Length; i++) {
				if(unitSlots[i].slotLocation == coinLoc) {
					showObject = unitSlots[i].gaugeLine;
					showObject.SetActive(true);
					showObject.GetComponent<UI2DSpriteAnimation>().Play();
					break;
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		if(!isVirtual && showObject != null) {
			showObject.SetActive(false);
		}

		if(!isStarted) yield break;
		// A running animation whose target is already reached, such as a finished drain, is
		// stopped and the gauge snapped to that target before adding.
		if(gaugeChange != null && nextLegendGauge <= legendGauge) {
			StopCoroutine(gaugeChange);
			gaugeChange = null;
			legendGauge = nextLegendGauge;
			legendGaugeView.fillAmount = GetFillValue(legendGauge);
		}
		// Capped at the max: with max 10, next 9 and value 3, next becomes 10.
		if(nextLegendGauge + value > maxLegendGauge) nextLegendGauge = maxLegendGauge;
		else nextLegendGauge += value;

		if(gaugeChange == null) {
			gaugeChange = FillLegendGauge();
			StartCoroutine(gaugeChange);
		}
	}
	/// <summary>
	/// Floors legendGauge from the current fill each frame, then advances fill by 0.4 of the band
	/// per second, so empty to full takes about 2.5 s; with max 10, a fill of 0.82 gives floor(0.5
	/// * 10) = 5.
	/// </summary>
	private IEnumerator FillLegendGauge() {
		while(legendGauge < nextLegendGauge) {
			if(!isStarted) yield break;

			legendGauge = Mathf.FloorToInt(((legendGaugeView.fillAmount - minGaugeFill) / (maxGaugeFill - minGaugeFill)) * maxLegendGauge);
			legendGaugeView.fillAmount += Time.deltaTime * 0.4f * (maxGaugeFill - minGaugeFill);
			if(!isVirtual && legendGaugeView.fillAmount >= maxGaugeFill) {
				legendGaugeLight.enabled = true;
				legendGaugeLight.PlayForward();
			}
			// Stops as soon as the target is reached without waiting another frame.
			if(legendGauge == nextLegendGauge) break;
			yield return null;
		}
		legendGaugeView.fillAmount = GetFillValue(legendGauge);
		UpdateEnableUnitCoins(legendSlot);

		gaugeChange = null;

		// Starts the UseLegendCoin tutorial once SetLegendOnBoard has been shown but UseLegendCoin
		// has not, and the gauge covers the legend coin's summonGauge.
		if(!isVirtual && !TutorialManager.instance.CheckTutorialShown(Tutorial.UseLegendCoin) && TutorialManager.instance.CheckTutorialShown(Tutorial.SetLegendOnBoard)) {
			UILegendCoin coin = (legendSlot as UIUnitCoinSlot).unitCoin as UILegendCoin;
			if(CheckLegendGauge(coin.summonGauge)) {
				TutorialManager.instance.InitTutorial(Tutorial.UseLegendCoin);
				TutorialManager.instance.StartTutorial();
			}
		}
	}
	/// <summary>
	/// Subtracts at once from legendGauge and nextLegendGauge, then drains the fill by the whole
	/// band per second until the ceiling of the fill-derived gauge reaches the new value. Virtual
	/// boards jump straight to the final fill.
	/// </summary>
	private IEnumerator ShowReduceLegendGauge(int value) {
		if(!isVirtual) {
			legendGaugeLight.GetComponent<UISprite>().alpha = 0f;
			legendGaugeLight.enabled = false;
		}
		int currReduceGauge = legendGauge;
		legendGauge -= value;
		nextLegendGauge = legendGauge;

		if(!isVirtual) {
			while(currReduceGauge > legendGauge) {
				if(!isStarted) yield break;

				currReduceGauge = Mathf.CeilToInt((legendGaugeView.fillAmount - minGaugeFill) / (maxGaugeFill - minGaugeFill) * maxLegendGauge);
				legendGaugeView.fillAmount -= Time.deltaTime * (maxGaugeFill - minGaugeFill);

				yield return null;
			}
		}
		
		legendGaugeView.fillAmount = GetFillValue(legendGauge);
		UpdateEnableUnitCoins(legendSlot);

		gaugeChange = null;
	}

	public void SetLegendMagic(UIUnit ownerUnit, Magic magic, int slotIdx, bool isAuto = false) {
		magicSlots[slotIdx].SetMagic(ownerUnit, magic, isAuto);
	}
	public void RemoveLegendMagic(int slotIdx) {
		magicSlots[slotIdx].RemoveMagic();
	}

	/// <summary>
	/// Unit slots are emptied unconditionally, the legend slot only when it holds a coin.
	/// </summary>
	public void RemoveAllCoins() {
		for(int i = 0; i < magicSlots.Length; i++) {
			RemoveLegendMagic(i);
		}
		for(int i = 0; i < unitSlots.Length; i++) {
			unitSlots[i].RemoveCoin();
		}
		if(!legendSlot.isEmpty) legendSlot.RemoveCoin();
	}
	/// <summary>
	/// Linear map with exact endpoints: with max 10, value 5 gives 0.68 + 0.28 * 5 / 10 = 0.82.
	/// </summary>
	private float GetFillValue(float value) {
		if(value == 0) return minGaugeFill;
		if(value == maxLegendGauge) return maxGaugeFill;

		return minGaugeFill + (maxGaugeFill - minGaugeFill) * value / maxLegendGauge;
	}

	/// <summary>
	/// The delegate target reads coin and unit through actionCoin and actionUnit during Execute;
	/// the result is false unless that target set actionResult.
	/// </summary>
	public bool DoBoardAction(UIUnitCoin coin, UIUnit unit) {
		actionCoin = coin;
		actionUnit = unit;
		actionResult = false;
		boardAction.Execute();
		actionCoin = null;
		actionUnit = null;
		return actionResult;
	}
	/// <summary>
	/// Reports success with no further board effect here.
	/// </summary>
	public void SimpleFlip() {
		actionResult = true;
	}
	/// <summary>
	/// Rolls just one filled unit coin, picked at random and excluding actionCoin; nothing rolls
	/// when no other coin is present.
	/// </summary>
	public virtual void FlipAllCoins() {
		List<UIUnitCoin> coins = new List<UIUnitCoin>();
		for(int i = 0; i < unitSlots.Length; i++) {
			UIUnitCoin coin = (unitSlots[i] as UIUnitCoinSlot).unitCoin;
			if(!unitSlots[i].isEmpty && coin != actionCoin) {
				coins.Add(coin);
			}
		}
		if(coins.Count > 0) {
			coins[Random.Range(0, coins.Count)].RollIdle(Vector2.right);
		}
		actionResult = true;
	}
	/// <summary>
	/// Relies on actionUnit, which is set only inside DoBoardAction.
	/// </summary>
	public void HealUnit() {
		actionUnit.SetHeal(actionUnit.maxLife, false);
		actionResult = true;
	}

	/// <summary>
	/// Legend coins, and coins not found in any unit slot, cost their base manaCost. A unit coin
	/// whose active side is at level 5 or more with a nonzero life rate pays GetMaxLevelCost
	/// instead.
	/// </summary>
	public int GetCoinMana(UIUnitCoin coin) {
		if(coin is UILegendCoin) return coin.coinInfo.manaCost;
		for(int i = 0; i < unitSlots.Length; i++) {
			UIUnitCoinSlot slot = unitSlots[i] as UIUnitCoinSlot;
			if(!slot.isEmpty && slot.unitCoin == coin) {
				if(coin.activeSide == UICoinState.Head) {
					if(slot.headLevel < 5 || slot.headLifeRate == 0f) {
						return coin.coinInfo.manaCost;
					}
					else {
						return GetMaxLevelCost(coin.coinInfo.manaCost);
					}
				}
				else if(coin.activeSide == UICoinState.Tail) {
					if(slot.tailLevel < 5 || slot.tailLifeRate == 0f) {
						return coin.coinInfo.manaCost;
					}
					else {
						return GetMaxLevelCost(coin.coinInfo.manaCost);
					}
				}
			}
		}
		return coin.coinInfo.manaCost;
	}
	/// <summary>
	/// The cost follows the configured action: with penalty 2 and base 6, SimpleFlip gives 4,
	/// FlipAllCoins gives 8 and any other action stays at 6.
	/// </summary>
	private int GetMaxLevelCost(int coinCost) {
		switch(boardAction.methodName) {
			case "SimpleFlip":
				return coinCost - maxLevelPenalty;
			case "FlipAllCoins":
				return coinCost + maxLevelPenalty;
			case "HealUnit":
				return coinCost;
			default:
				return coinCost;
		}
	}

	/// <summary>
	/// Restarts the talk loop from state 0 and replaces any running loop; does nothing without a
	/// bug.
	/// </summary>
	public void StartBugTalk(float interval = 10f) {
		if(bug == null) return;
		if(null != talkWaiter) StopCoroutine(talkWaiter);
		talkState = 0;
		talkWaiter = TalkWaiter(interval);
		StartCoroutine(talkWaiter);
	}
	public void PlayBugTalk(int state) {
		if(bug == null) return;
		bug.Talk(state);
	}
	/// <summary>
	/// After talkStartDelay it talks every interval seconds while the stage is in Play or Pause,
	/// asking StageManager for the next talk state each time.
	/// </summary>
	private IEnumerator TalkWaiter(float interval) {
		yield return new WaitForSeconds(talkStartDelay);
		while((StageManager.instance.currState == StageState.Play || StageManager.instance.currState == StageState.Pause)) {
			bug.Talk(talkState);
			yield return new WaitForSeconds(interval);
			talkState = StageManager.instance.ChangeTalkState(talkState);
		}
	}

	/// <summary>
	/// Stops any previous loop first, so only one AutoBoarder runs.
	/// </summary>
	protected void StartAuto() {
		StopAuto();
		autoBoarder = AutoBoarder();
		StartCoroutine(autoBoarder);
	}
	protected void StopAuto() {
		if(null != autoBoarder) StopCoroutine(autoBoarder);
	}
	/// <summary>
	/// Waits out Ready, then calls AutoUseCoin every 0.2 s during Play or Pause, ending early once
	/// auto is turned off.
	/// </summary>
	private IEnumerator AutoBoarder() {
		while(StageManager.instance.currState == StageState.Ready) {
			yield return null;
		}
		while(StageManager.instance.currState == StageState.Play || StageManager.instance.currState == StageState.Pause) {
			if(!autoUseCoin) yield break;
			AutoUseCoin();
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// The toggle's value is the inverse of isAuto. Before start and without update, only the
	/// toggle changes.
	/// </summary>
	public virtual void SetAutoCoin(bool isAuto, bool update = false) {
		if(!isStarted && !update) {
			autoToggle.value = !isAuto;
			return;
		}
		// While auto is locked, update calls show the locker and other calls open the AutoLockMsg
		// alert; the saved setting is left unchanged.
		if(!autoIsEnabled) {
			if(update) {
				autoToggle.value = true;
				autoLocker.SetActive(true);
			}
			else {
				autoToggle.value = false;
				UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("AutoLockMsg"));
			}
			return;
		}
		if(autoLocker.activeSelf) autoLocker.SetActive(false);
		autoUseCoin = isAuto;
		// In VirtualBoard and Raid modes the magic slots follow the auto setting too.
		if(EnemyController.instance.mode == EnemyMode.VirtualBoard || EnemyController.instance.mode == EnemyMode.Raid) {
			for(int i = 0; i < magicSlots.Length; i++) {
				magicSlots[i].SetMagicAuto(isAuto);
			}
		}
		// Uses a coin right away instead of waiting for the next AutoBoarder tick.
		AutoUseCoin();
		if(update) autoToggle.value = !isAuto;
	}
	/// <summary>
	/// Tries one unit slot per call in turn: a usable slot is clicked and the index advances, an
	/// empty one is skipped, and a filled but unusable one is retried on the next call, so auto
	/// waits for mana.
	/// </summary>
	public void AutoUseCoin() {
		if(isStarted) {
			if(currAutoCoinIdx < 0) currAutoCoinIdx = 0;
			UICoinSlot slot = unitSlots[currAutoCoinIdx];
			if(IsUsable(slot)) {
				currAutoCoinIdx = GetNextSlotIndex(currAutoCoinIdx);
				slot.OnClickSlot();
			}
			else if(slot.isEmpty) {
				currAutoCoinIdx = GetNextSlotIndex(currAutoCoinIdx);
			}

			// In these modes the legend coin is also used, but only while this team has no legend
			// unit on the field.
			if(EnemyController.instance.mode == EnemyMode.VirtualBoard || EnemyController.instance.mode == EnemyMode.Raid) {
				UIUnit legendUnit = UnitManager.instance.GetLegendUnit(team);
				if(IsUsable(legendSlot) && legendUnit == null) {
					legendSlot.OnClickSlot();
				}
			}
		}
	}

	/// <summary>
	/// With availableCoin 3 and current index 2, the index becomes 3, wraps to 0 and returns 0 if
	/// slot 0 holds a coin.
	/// </summary>
	private int GetNextSlotIndex(int currSlotIdx) {
		currSlotIdx++;
		for(int i = 0; i < Board.maxUnitCoinCount; i++) {
			// The index wraps at whichever is smaller, availableCoin or maxUnitCoinCount. It
			// returns -1 when every slot is empty, and AutoUseCoin then starts again from 0.
			if(currSlotIdx >= currBoard.availableCoin || currSlotIdx >= Board.maxUnitCoinCount) currSlotIdx = 0;
			if(unitSlots[currSlotIdx].isEmpty) {
				currSlotIdx++;
				continue;
			}
			else {
				return currSlotIdx;
			}
		}
		return -1;
	}

}
