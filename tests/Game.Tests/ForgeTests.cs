// The assemble forge, from the lobby's forge tab.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the forge tab's assembly against the stock the game keeps. The part and coin counts are
/// read before and after each step.
/// </summary>
public class ForgeTests {
	/// <summary>
	/// Adds up haveCount over every bronze unit coin, so it gives the number of coins owned, not
	/// the number of coin kinds.
	/// </summary>
	static int BronzeCoins() {
		int count = 0;
		foreach (Coin coin in DataManager.instance.GetCoinAll())
			if (coin.kind == CoinKind.Unit && coin.rank == CoinRank.Bronze)
				count += coin.haveCount;
		return count;
	}

	static UIAssembleForge OpenForge(MainUIManager ui) {
		// The forge is the UIAssembleForge that LobbyLayout placed at the Forge index of the tab
		// views; Open shows it.
		UIAssembleForge forge = (UIAssembleForge)ui.tabViews[(int)MainMenu.Forge];
		forge.Open();
		return forge;
	}

	[Fact]
	public void ThreeBatchesTurnThreePartsIntoThreeBronzeCoins() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			UIAssembleForge forge = OpenForge(ui);
			Assert.Equal("Method0001", forge.currMethod.methodNo);
			int parts = GameHarness.StoredCount("Item0101"), coins = BronzeCoins();

			// The assertions expect three batches after two AddCount calls, so the count starts at
			// one. Each batch takes one Item0101 and yields one bronze unit coin.
			forge.AddCount();
			forge.AddCount();
			forge.Assemble();
			// Two seconds lets the forge views' use tweens end, and each one hands its view to
			// UseItem.
			EngineHost.Run(2f);
			forge.ShowResult();
			Assert.Equal(parts - 3, GameHarness.StoredCount("Item0101"));
			Assert.Equal(coins + 3, BronzeCoins());
			Assert.True(forge.resultPanel.isOpened);
			Assert.False(forge.blockLayer.activeSelf);
		}
	}

	[Fact]
	public void NoMoreBatchesThanThePartsAndNoAssemblingWithAPartMissing() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			UIAssembleForge forge = OpenForge(ui);
			// Twelve presses try to go past the stock; the count stops at the stored Item0101
			// count.
			for (int i = 0; i < 12; i++)
				forge.AddCount();
			Assert.Equal(GameHarness.StoredCount("Item0101"), forge.inputView.item.currCount);

			forge.methodGrid.GetComponentsInChildren<UIMethod>()[1].Select();
			Assert.Equal("Method0002", forge.currMethod.methodNo);
			Assert.False(forge.assembleBtn.isEnabled);
			forge.Assemble();
			Assert.Equal("Don't selected the input.", LobbyLayout.LastMessage());

			// One Item0102 is added and all Fire elements are used (as many as Item0201's stored
			// count). The second method's input is then usable while a material is missing.
			ItemManager.instance.AddItem(Item.Create("Item0102", 1));
			ItemManager.instance.UseItem(ItemType.Element, "Fire", GameHarness.StoredCount("Item0201"));
			// Selecting the first method and then the second again makes the views show the stock
			// changed above.
			forge.methodGrid.GetComponentsInChildren<UIMethod>()[0].Select();
			forge.methodGrid.GetComponentsInChildren<UIMethod>()[1].Select();
			Assert.True(forge.inputView.isUsable);
			Assert.False(forge.assembleBtn.isEnabled);
			forge.Assemble();
			EngineHost.Run(2f);
			Assert.Equal("Not enough the items.", LobbyLayout.LastMessage());
			// The failed assembly consumed nothing, so the one Item0102 is still there.
			Assert.Equal(1, GameHarness.StoredCount("Item0102"));
		}
	}
}
