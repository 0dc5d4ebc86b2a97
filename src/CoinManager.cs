using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the user's boards and their decks, makes the coin objects shown on slots and lists, and
/// extracts coins. While the tutorial stage runs, its fixed coins stand in for the current deck.
/// </summary>
public class CoinManager : MonoBehaviour {
	public static CoinManager instance { get; private set; }

	private List<Board> boards;
	private Coin[] tutorialCoins;

	void Awake() {
		instance = this;
	}

	public void InitBoards() {
		boards = DataManager.instance.GetBoardsAll();
		// Their decks are read with them, as the deck's JSON (PvP, raid) takes a board's unitDeck.
		for (int i = 0; i < boards.Count; i++)
			boards[i].InitDeck();
	}

	public List<Board> GetBoardsAll() {
		if (boards == null)
			InitBoards();
		return boards;
	}

	public Board GetBoard(string boardNo) {
		List<Board> list = GetBoardsAll();
		for (int i = 0; i < list.Count; i++) {
			if (list[i].boardNo == boardNo)
				return list[i];
		}
		return null;
	}

	/// <summary>
	/// The deck of that board (null: the current one), Board.maxTotalUnitCoinCount coins with blank
	/// coins in empty slots; the legend coin is last. A board that is not one of the player's (an
	/// opponent's, from the server) gives its own deck.
	/// </summary>
	public Coin[] GetDeckUnitCoins(Board board) {
		if (tutorialCoins != null && (board == null || board == Board.currBoard))
			return tutorialCoins;
		if (board != null && !GetBoardsAll().Contains(board))
			return board.unitDeck;
		return DataManager.instance.GetDeckUnitCoins(board);
	}

	public Coin GetLegendCoin(Board board) {
		return GetDeckUnitCoins(board)[Board.maxUnitCoinCount];
	}

	/// <summary>
	/// Puts the coin in that deck slot, taking it out of another slot of the same deck; a null
	/// coin empties the slot. The deck is saved.
	/// </summary>
	public void ReplaceCoin(Board board, int slotIndex, Coin coin) {
		if (board == null)
			board = Board.currBoard;
		Coin[] deck = DataManager.instance.GetDeckUnitCoins(board);
		for (int i = 0; coin != null && i < deck.Length; i++) {
			if (deck[i].coinNo == coin.coinNo)
				deck[i] = new Coin();
		}
		deck[slotIndex] = (coin != null) ? coin : new Coin();
		board.SetDeck(deck);
	}

	/// <summary>
	/// Whether the coin is in the deck of that board, or with a null board in any deck.
	/// </summary>
	public bool IsLocated(Coin coin, Board board) {
		if (coin == null || string.IsNullOrEmpty(coin.coinNo))
			return false;
		List<Board> list = (board != null) ? new List<Board> { board } : GetBoardsAll();
		for (int b = 0; b < list.Count; b++) {
			Coin[] deck = GetDeckUnitCoins(list[b]);
			for (int i = 0; i < deck.Length; i++) {
				if (deck[i].coinNo == coin.coinNo)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Empty slots among those the current board opens.
	/// </summary>
	public int GetEmptySlotCount() {
		Coin[] deck = GetDeckUnitCoins(null);
		int open = System.Math.Min(Board.currBoard.availableCoin, deck.Length);
		int count = 0;
		for (int i = 0; i < open; i++) {
			if (string.IsNullOrEmpty(deck[i].coinNo))
				count++;
		}
		return count;
	}

	/// <summary>
	/// Extra coins are the copies of a unit coin beyond the one kept.
	/// </summary>
	private static bool HasExtra(Coin coin) {
		return coin.kind == CoinKind.Unit && coin.haveCount > 1;
	}

	public bool HasExtraCoins() {
		return DataManager.instance.GetCoinAll().Exists(HasExtra);
	}

	/// <summary>
	/// Extracts every extra copy; with apply false the caller applies the items.
	/// </summary>
	public List<Item> ExtractExtraCoins(bool apply) {
		List<Item> items = new List<Item>();
		List<Coin> coins = DataManager.instance.GetCoinAll();
		for (int i = 0; i < coins.Count; i++) {
			if (HasExtra(coins[i])) {
				List<Item> extracted = coins[i].Extract(coins[i].haveCount - 1, apply);
				if (extracted != null)
					items.AddRange(extracted);
			}
		}
		return items;
	}

	/// <summary>
	/// Extracts the picked number of each coin, applying what it gives.
	/// </summary>
	public List<Item> ExtractCoins(Dictionary<Coin, int> coins) {
		List<Item> items = new List<Item>();
		foreach (KeyValuePair<Coin, int> pick in coins) {
			List<Item> extracted = pick.Key.Extract(pick.Value, true);
			if (extracted != null)
				items.AddRange(extracted);
		}
		return items;
	}

	/// <summary>
	/// The coin object for a coin, on the slot if one is given; null for a blank coin.
	/// </summary>
	public UICoinBase CreateCoin(Coin coin, UICoinSlot slot = null, bool isEnemy = false, Team team = Team.Ally) {
		if (coin == null || string.IsNullOrEmpty(coin.coinNo))
			return null;
		Transform parent = (slot != null) ? slot.transform : null;
		GameObject obj = (coin.kind == CoinKind.Magic)
			? ObjectManager.instance.CreateMagicCoinObject(coin, parent)
			: ObjectManager.instance.CreateUnitCoinObject(coin, parent);
		if (obj == null)
			return null;
		UICoinBase uiCoin = obj.GetComponent<UICoinBase>();
		uiCoin.coinInfo = coin;
		uiCoin.slot = slot;
		uiCoin.team = isEnemy ? Team.Enemy : team;
		return uiCoin;
	}

	/// <summary>
	/// Slots of the shown board whose coin has that unit on a face.
	/// </summary>
	public List<UIUnitCoinSlot> GetLinkedSlots(string unitNo) {
		List<UIUnitCoinSlot> linked = new List<UIUnitCoinSlot>();
		UIBoard board = UIBoard.instance;
		if (board == null)
			return linked;
		List<UICoinSlot> slots = new List<UICoinSlot>(board.unitSlots);
		slots.Add(board.legendSlot);
		for (int i = 0; i < slots.Count; i++) {
			UIUnitCoinSlot slot = slots[i] as UIUnitCoinSlot;
			if (slot != null && !slot.isEmpty && (slot.headNo == unitNo || slot.tailNo == unitNo))
				linked.Add(slot);
		}
		return linked;
	}

	/// <summary>
	/// Fixed coins used as the current deck (the tutorial stage); null goes back to the real deck.
	/// </summary>
	public void InitCoins(string[] coinIds) {
		if (coinIds == null) {
			tutorialCoins = null;
			return;
		}
		tutorialCoins = new Coin[System.Math.Max(Board.maxTotalUnitCoinCount, coinIds.Length)];
		for (int i = 0; i < tutorialCoins.Length; i++) {
			if (i < coinIds.Length && !string.IsNullOrEmpty(coinIds[i]))
				tutorialCoins[i] = DataManager.instance.GetCoin(coinIds[i]);
			else
				tutorialCoins[i] = new Coin();
		}
	}
}
