// The item bag and the collection book, popups of the lobby.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemBagTests {
	[Fact]
	public void TheBagListsTheStoredItemsAndClosingItClearsTheNewOnes() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			// InitMainView refreshes the lobby, so the bag button's new icon shows for the item
			// just added.
			ItemManager.instance.AddItem(Item.Create("Item0203", 2));
			ui.InitMainView();
			Assert.True(ui.itemBagPanel.newIcon.activeSelf);

			ui.OpenItemBagPopup();
			UIBagItem[] cells = ui.itemBagPanel.bagGrid.GetComponentsInChildren<UIBagItem>();
			// The grid always builds maxRowView × maxColumn cells; cells past the stored items
			// have a null item.
			Assert.Equal(ui.itemBagPanel.maxRowView * ui.itemBagPanel.maxColumn, cells.Length);
			List<string> listed = new List<string>();
			foreach (UIBagItem cell in cells)
				if (cell.item != null)
					listed.Add(cell.item.itemNo);
			// The listed items follow the grid's cell order, with the empty cells skipped.
			Assert.Equal(new[] { "Item0101", "Item0201", "Item0202", "Item0203", "Item0300", "Item0401" }, listed);
			Assert.True(Array.Find(cells, c => c.item != null && c.item.itemNo == "Item0203").newIcon.activeSelf);
			Assert.Equal(2, Array.Find(cells, c => c.item != null && c.item.itemNo == "Item0203").item.currCount);

			// Closing the bag clears the new flag on each item, and with it the lobby's icon.
			ui.itemBagPanel.Close();
			Assert.False(ItemManager.instance.IsNew("Item0203"));
			Assert.False(ui.itemBagPanel.newIcon.activeSelf);
		}
	}

	[Fact]
	public void TheCollectionBookLightsEveryCoinEverOwned() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			Coin coin = DataManager.instance.GetCoin("Coin0011");
			// Adding one coin and extracting it leaves haveCount at zero, yet the coin counts as
			// owned once.
			coin.Add(1);
			coin.Extract(1);

			ui.OpenCollectionBook();
			UICollectionBook book = (UICollectionBook)ui.collectionPanel;
			List<UICoinGridItem> items = book.coinGrid.gridItems;
			// The book lays out seven coins. The cast below works because the book's grid was
			// built from a UICollectionGridItem prefab.
			Assert.Equal(7, items.Count);
			UICoinGridItem owned = items.Find(i => i.coin.coinInfo.coinNo == "Coin0011");
			Assert.Equal(0, owned.coin.coinInfo.haveCount);
			// Coin0011's active layer is off, like Coin0001's; only Coin0021's is on. Its count
			// label is empty and its number label shows the coin's name.
			Assert.False(owned.activeLayer.activeSelf);
			Assert.Equal(string.Empty, owned.coinCountLabel.text);
			Assert.Equal(coin.coinName, ((UICollectionGridItem)owned).coinNumberLabel.text);
			Assert.False(items.Find(i => i.coin.coinInfo.coinNo == "Coin0001").activeLayer.activeSelf);
			Assert.True(items.Find(i => i.coin.coinInfo.coinNo == "Coin0021").activeLayer.activeSelf);
		}
	}
}
