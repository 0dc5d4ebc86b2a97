// Deck building on the equipped board: a coin placed from its info popup onto a slot,
// replaced, taken off; the deck is kept in TB_Local_DeckInfo.
using UnityEngine;
using Xunit;

public class DeckTests {
	/// <summary>
	/// The lobby's board tab and the coin info popup, with a unit view for each face.
	/// </summary>
	static MainUIManager Lobby() {
		MainUIManager ui = BoardTests.Lobby();
		ui.coinInfoPanel = LobbyLayout.Screen<UICoinInfoView>(ui.transform);
		ui.coinInfoPanel.uiLevel = 2;
		ui.coinInfoPanel.coinUnitViews = new UIUnitView[2];
		for (int i = 0; i < 2; i++) {
			ui.coinInfoPanel.coinUnitViews[i] = LobbyLayout.Screen<UIUnitView>(ui.coinInfoPanel.transform);
			ui.coinInfoPanel.coinUnitViews[i].uiLevel = 3;
			ui.coinInfoPanel.coinUnitViews[i].unitExp = LobbyLayout.Child<UIExpBar>(ui.coinInfoPanel.coinUnitViews[i].transform);
		}
		return ui;
	}

	static string[] StoredDeck(string boardNo) {
		string[] deck = new string[Board.maxTotalUnitCoinCount];
		string[] columns = { "UnitCoin1", "UnitCoin2", "UnitCoin3", "UnitCoin4", "LegendCoin" };
		for (int i = 0; i < deck.Length; i++)
			deck[i] = GameHarness.Stored("select " + columns[i] + " from TB_Local_DeckInfo where DeckNo = @0;", boardNo);
		return deck;
	}

	/// <summary>
	/// One more of the coin, as a chest or the shop hands it out.
	/// </summary>
	static Coin Had(string coinNo) {
		Coin coin = DataManager.instance.GetCoin(coinNo);
		Assert.True(new CoinItem(coin, 1).ApplyItem());
		return coin;
	}

	/// <summary>
	/// The locate button of the coin's info popup: the board tab opens to pick the slot.
	/// </summary>
	static void Locate(MainUIManager ui, Coin coin) {
		ui.OpenCoinInfoPopup(coin);
		Assert.True(ui.coinInfoPanel.replaceBtn.isEnabled);
		ui.coinInfoPanel.LocateCoin();
		Assert.Equal(MainUIMode.Replace, ui.uiMode);
	}

	[Fact]
	public void ACoinIsPlacedOnAnEmptySlotReplacesAnotherAndIsTakenOff() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			UIMainBoard board = ui.boardView.visibleBoard;
			Assert.Equal(new[] { "Coin0001", "Coin0002", "", "", "" }, StoredDeck("Board00"));

			Locate(ui, Had("Coin0003"));
			(board.unitSlots[2] as UIMainCoinSlot).ShowSelectButtons();
			Assert.Equal(MainUIMode.Normal, ui.uiMode);
			Assert.Equal(new[] { "Coin0001", "Coin0002", "Coin0003", "", "" }, StoredDeck("Board00"));
			Assert.Equal("Unit001", board.unitSlots[2].headNo);

			Locate(ui, Had("Coin0004"));
			(board.unitSlots[0] as UIMainCoinSlot).ShowSelectButtons();
			Assert.Equal(new[] { "Coin0004", "Coin0002", "Coin0003", "", "" }, StoredDeck("Board00"));
			Assert.False(CoinManager.instance.IsLocated(DataManager.instance.GetCoin("Coin0001"), null));

			(board.unitSlots[1] as UIMainCoinSlot).ShowSelectButtons();
			board.unitSlots[1].GetComponentInChildren<UICoinButtons>().ReleaseCoin();
			Assert.Equal(new[] { "Coin0004", "", "Coin0003", "", "" }, StoredDeck("Board00"));
			Assert.True(board.unitSlots[1].isEmpty);
			Assert.Equal(3, CoinManager.instance.GetEmptySlotCount());
		}
	}

	[Fact]
	public void PlacedUnhadOrMisrankedCoinsAndOtherBoardsSlotsAreRefused() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			UIMainBoard board = ui.boardView.visibleBoard;
			ui.OpenCoinInfoPopup(DataManager.instance.GetCoin("Coin0001"));
			Assert.False(ui.coinInfoPanel.replaceBtn.isEnabled);
			ui.OpenCoinInfoPopup(DataManager.instance.GetCoin("Coin0011"));
			Assert.False(ui.coinInfoPanel.replaceBtn.isEnabled);
			ui.coinInfoPanel.Close();

			// The unit tab in replace mode, after a slot of the board was picked.
			Coin legend = Had("Coin0031");
			ui.SelectSlot(board.unitSlots[2]);
			ui.uiMode = MainUIMode.Replace;
			UICoinGridItem cell = LobbyLayout.Child<UICoinGridItem>(ui.transform);
			cell.usedLayer.AddComponent<UISprite>();
			string[] refusals = { "AlreadyLocated", "LegendCoinMsg", "NotLegendCoinMsg" };
			Coin[] coins = { DataManager.instance.GetCoin("Coin0001"), legend, Had("Coin0003") };
			for (int i = 0; i < coins.Length; i++) {
				if (i == 2)
					ui.SelectSlot(board.legendSlot);
				cell.coin = CoinManager.instance.CreateCoin(coins[i]);
				cell.SelectCoin();
				Assert.Equal(LocalizationManager.instance.GetText(refusals[i]), LobbyLayout.LastMessage());
			}
			Assert.Equal(new[] { "Coin0001", "Coin0002", "", "", "" }, StoredDeck("Board00"));

			// Placing a unit coin, the board locks its legend slot: a tap there places nothing.
			ui.uiMode = MainUIMode.Normal;
			Locate(ui, coins[2]);
			Assert.True(board.legendSlot.isLocked);
			(board.legendSlot as UIMainCoinSlot).ShowSelectButtons();
			Assert.Equal(MainUIMode.Replace, ui.uiMode);
			Assert.Equal(new[] { "Coin0001", "Coin0002", "", "", "" }, StoredDeck("Board00"));

			// The slots of a board not equipped only show what they hold.
			ui.uiMode = MainUIMode.Normal;
			ui.boardView.SetCrystalBoard();
			(ui.boardView.visibleBoard.unitSlots[0] as UIMainCoinSlot).ShowSelectButtons();
			Assert.Equal(LocalizationManager.instance.GetText("NotEquippedBoard"), LobbyLayout.LastMessage());
			Assert.Equal(new[] { "", "", "", "", "" }, StoredDeck("Board01"));
		}
	}
}
