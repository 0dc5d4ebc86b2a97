using UnityEngine;

/// <summary>
/// Developer simulator scene: plays a regular stage or a dungeon (isDungeon) with StageIdleManager
/// and lets the developer put any coin on the board.
/// </summary>
public class SimulatorManager : MonoBehaviour {
	public static SimulatorManager instance { get; private set; }

	public bool isDungeon;
	// Unit slot of the board that ReplaceCoin fills.
	public int slotIndex;

	private UIBoard board;

	protected void Awake() {
		instance = this;
	}

	protected void OnDestroy() {
		if(instance == this)
			instance = null;
	}

	public void InitBoard(UIBoard board) {
		this.board = board;
	}

	/// <summary>
	/// Puts a copy of the coin in the chosen slot; null only removes the slot's coin.
	/// </summary>
	public void ReplaceCoin(UICoinBase coin) {
		UICoinSlot slot = board.unitSlots[slotIndex];
		slot.RemoveCoin();
		if(coin != null)
			slot.InitSlot(board, CoinManager.instance.CreateCoin(coin.coinInfo, slot, false, Team.Ally), CoinSlotState.Random);
	}
}
