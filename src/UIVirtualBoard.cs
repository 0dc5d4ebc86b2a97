/// <summary>
/// The PvP opponent's board: a hidden copy of a board that always plays its coins by itself, for
/// its own team, without touching the player's auto-play setting.
/// </summary>
public class UIVirtualBoard : UIBoard {
	public override bool autoUseCoin {
		get { return true; }
		set {
			if (value) StartAuto();
			else StopAuto();
		}
	}

	/// <summary>
	/// Takes over the settings and widgets of the board component it replaces; the slots and the
	/// board's own delegates are pointed at this board.
	/// </summary>
	public void CopyFrom(UIBoard board) {
		maxLevelPenalty = board.maxLevelPenalty;
		minGaugeFill = board.minGaugeFill;
		maxGaugeFill = board.maxGaugeFill;
		manaBar = board.manaBar;
		magicSlots = board.magicSlots;
		unitSlots = board.unitSlots;
		legendSlot = board.legendSlot;
		legendGaugeView = board.legendGaugeView;
		legendGaugeLight = board.legendGaugeLight;
		team = board.team;
		bug = board.bug;
		autoToggle = board.autoToggle;
		autoLocker = board.autoLocker;
		stopManaGen = board.stopManaGen;
		isVirtual = true;

		if (board.boardAction != null)
			boardAction = new EventDelegate(this, board.boardAction.methodName);
		if (manaBar != null && manaBar.onIntValueChange != null && manaBar.onIntValueChange.target == board)
			manaBar.onIntValueChange = new EventDelegate(this, manaBar.onIntValueChange.methodName);
		for (int i = 0; i < magicSlots.Length; i++)
			magicSlots[i].board = this;
		for (int i = 0; i < unitSlots.Length; i++)
			unitSlots[i].board = this;
		legendSlot.board = this;
	}

	/// <summary>
	/// Coins are made for the player's team: they are handed to this board's team.
	/// </summary>
	public override void Init(Board board, bool coinReset = true) {
		base.Init(board, coinReset);
		for (int i = 0; i < unitSlots.Length; i++)
			SetCoinTeam(unitSlots[i]);
		SetCoinTeam(legendSlot);
	}

	public override void StartBoard() {
		base.StartBoard();
		StartAuto();
	}

	public override void SetAutoCoin(bool isAuto, bool update = false) {
		for (int i = 0; i < magicSlots.Length; i++)
			magicSlots[i].SetMagicAuto(true);
	}

	private void SetCoinTeam(UICoinSlot slot) {
		UIUnitCoin coin = (slot as UIUnitCoinSlot).unitCoin;
		if (coin != null)
			coin.team = team;
	}
}
