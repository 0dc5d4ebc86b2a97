// The free chest of the shop (slot Slot000); buying with gems in the lobby's shop tab.
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests {
	/// <summary>
	/// The shop tab as the main menu shows it (its tab view opened, then ShowShopView), on its
	/// first tab: the free chest, chests, soul stones and coins.
	/// </summary>
	static UIShop OpenShop(MainUIManager ui) {
		UIShop shop = UIShop.instance;
		shop.itemGrid = LobbyLayout.Grid(shop.transform);
		shop.packageGrid = LobbyLayout.Grid(shop.transform);
		shop.prefFreeChest = LobbyLayout.Prefab<UIFreeChestItem>().gameObject;
		shop.prefShopItem = LobbyLayout.Prefab<UIShopItem>(item => {
			item.nextTimeView = LobbyLayout.Child<UIAlarmTimeView>(item.transform);
			item.refreshTimeView = LobbyLayout.Child<UIAlarmTimeView>(item.transform);
		}).gameObject;
		shop.prefShopPackage = LobbyLayout.Prefab<UIShopPackage>().gameObject;
		shop.recmdPackage = LobbyLayout.Child<UIShopPackage>(shop.transform);
		shop.recmdPackage.packImage.gameObject.AddComponent<UIButton>();
		shop.Open();
		ui.ShowShopView();
		EngineHost.Step();
		return shop;
	}

	static UIShopItem Offer(UIShop shop, string shopNo) {
		foreach (UIShopItem offer in shop.itemGrid.GetComponentsInChildren<UIShopItem>())
			if (offer.item != null && offer.item.itemNo == shopNo)
				return offer;
		return null;
	}

	/// <summary>
	/// PurchaseCount and LastTime of the shop row.
	/// </summary>
	static string[] StoredOffer(string shopNo) {
		return GameHarness.StoredRow(2, "select PurchaseCount, LastTime from TB_Local_ShopList where ShopNo = @0;", shopNo);
	}

	[Fact]
	public void TheFreeChestOpensOnceAndANewOneWaitsFourHoursWithItsAlarm() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = ChestTests.Lobby();
			UIShop shop = OpenShop(ui);
			int coins = ChestTests.CoinsHad();
			shop.GetFreeChest().Select();
			Assert.True(ui.chestOpenPanel.isFreeChest);
			ui.chestOpenPanel.MoveToNext();
			Assert.Equal(coins + 3, ChestTests.CoinsHad());
			Assert.True(EngineHost.RunUntil(() => ui.chestOpenPanel.closeMessage.activeSelf, 10f));
			ui.chestOpenPanel.MoveToNext();

			ChestSlot slot = ItemManager.instance.GetChestSlot("Slot000");
			Assert.Equal("ChestNone0", slot.chest.itemNo);
			Assert.False(ItemManager.instance.FreeChestIsOpenable());
			string[] stored = ChestTests.StoredSlot("Slot000");
			Assert.Equal("ChestNone0", stored[1]);
			Assert.InRange(DateTime.ParseExact(stored[2], "yyyy/MM/dd HH:mm:ss", null), DateTime.Now.AddMinutes(-1), DateTime.Now);
			var alarm = Assert.Single(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled, n => n.Id == 0);
			Assert.Equal(LocalizationManager.instance.GetText("FreeChestOpenMsg"), alarm.Message);
			Assert.InRange(alarm.Time, DateTime.Now.AddHours(4).AddMinutes(-1), DateTime.Now.AddHours(4));
			// The chest alarm turned off and on again (UISetting) brings the free chest's alert back.
			NoticeManager.instance.enableChestNotice = false;
			NoticeManager.instance.enableChestNotice = true;
			Assert.Single(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled, n => n.Id == 0);

			// The new free chest is taken only when its time is over: no gems rush it.
			EngineHost.Step();
			shop.GetFreeChest().Select();
			Assert.False(ui.chestOpenPanel.isOpened);
			Assert.False(shop.GetFreeChest().chestBtn.isEnabled);
		}
	}

	[Fact]
	public void GemsBuyASoulStoneOfTheDayTwiceAndAChestThatOpensAtOnce() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = ChestTests.Lobby();
			UIShop shop = OpenShop(ui);

			UIShopItem stones = Offer(shop, "Shop0004");
			SoulStone stone = stones.item.shopItem as SoulStone;
			Unit unit = stone.unit;
			int cost = (int)stones.item.saleCost;
			long blue = User.instance.blueGem.value;
			long exp = unit.experience;
			for (int i = 1; i <= 2; i++) {
				stones.Select();
				Assert.True(shop.itemDesc.isOpened);
				shop.itemDesc.Purchase();
				Assert.Equal(blue - cost * i, User.instance.blueGem.value);
				Assert.Equal(exp + stone.currCount * i, DataManager.instance.GetUnit(unit.no).experience);
				Assert.Equal(i.ToString(), StoredOffer("Shop0004")[0]);
			}
			Assert.True(shop.resultDesc.isOpened);

			long pink = User.instance.pinkGem.value;
			Offer(shop, "Shop0003").Select();
			shop.itemDesc.Purchase();
			Assert.Equal(pink - 30, User.instance.pinkGem.value);
			Assert.True(ui.chestOpenPanel.isOpened);
			Assert.Equal("ChestFire2", ui.chestOpenPanel.chest.itemNo);
			Assert.Null(ui.chestOpenPanel.slot);
			Assert.Empty(ItemManager.instance.GetOwnedChests().FindAll(c => c.itemNo == "ChestFire2"));
			Offer(shop, "Shop0003").Select();
			shop.itemDesc.Purchase();
			Assert.Equal(pink - 60, User.instance.pinkGem.value);
			// The pink gems spent are reported to the server, each spend once; the local history is then cleared.
			Assert.True(EngineHost.RunUntil(() => DataManager.instance.GetGemHistories().Count == 0, 10f));
			Assert.Equal(2, game.server.state.payments.Count);
			Assert.All(game.server.state.payments, p => Assert.Equal(User.instance.userId, p.userid));
			Assert.All(game.server.state.payments, p => Assert.Equal("-30", p.gemamount));
		}
	}

	[Fact]
	public void OffersRefuseWhatTheGemsCannotPayAndWhatIsSoldOutUntilTheirDailyRenewal() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = ChestTests.Lobby();
			// Yesterday the coin offer of the day was bought to its limit.
			DbAccess.instance.ExecuteQuery("update TB_Local_ShopList set PurchaseCount = 3, LastTime = @0 where ShopNo = @1;",
				DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd HH:mm:ss"), "Shop0002");
			DbAccess.instance.CloseSqlConnection(false);
			UIShop shop = OpenShop(ui);

			Assert.Equal(0, Offer(shop, "Shop0002").item.currCount);
			Assert.Equal(new[] { "0", DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss") }, StoredOffer("Shop0002"));

			User.instance.pinkGem.value = 29;
			Offer(shop, "Shop0003").Select();
			shop.itemDesc.Purchase();
			Assert.Equal(LocalizationManager.instance.GetText("PinkGemShortage"), LobbyLayout.LastMessage());
			Assert.Equal(29, User.instance.pinkGem.value);
			Assert.False(ui.chestOpenPanel.isOpened);

			// The recommended pack bought to its limit: the banner moves on to the next pack, which
			// can be bought.
			shop.SelectTab(shop.shopTabs[2]);
			UIButton banner = shop.recmdPackage.packImage.GetComponent<UIButton>();
			Assert.Equal("Shop0017", shop.recmdPackage.item.itemNo);
			StoreStandIn.ApproveNextPurchase();
			shop.recmdPackage.Select();
			shop.packDesc.Purchase();
			Assert.False(banner.isEnabled);
			shop.SelectTab(shop.shopTabs[2]);
			Assert.Equal("Shop0014", shop.recmdPackage.item.itemNo);
			Assert.True(banner.isEnabled);

			// A package: bought once, its items applied, then sold out.
			User.instance.pinkGem.value = 100;
			long blue = User.instance.blueGem.value;
			int coins = ChestTests.CoinsHad();
			shop.SelectTab(shop.shopTabs[2]);
			UIShopPackage package = shop.packageGrid.GetComponentInChildren<UIShopPackage>();
			Assert.Equal("Shop0014", package.item.itemNo);
			package.Select();
			shop.packDesc.Purchase();
			Assert.Equal(50, User.instance.pinkGem.value);
			Assert.Equal(blue + 500, User.instance.blueGem.value);
			Assert.Equal(coins + 2, ChestTests.CoinsHad());
			Assert.Equal("1", StoredOffer("Shop0014")[0]);
			shop.packDesc.Close();
			package.Select();
			Assert.False(shop.packDesc.isOpened);
		}
	}
}
