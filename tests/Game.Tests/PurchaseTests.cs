// In-app purchase of a gem pack from the shop's description popup through IAPManager on the
// billing stand-in, which answers unpaid unless the test itself approves the next purchase; a paid
// purchase grants the gems and sends the payment to the server with addPayment.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests {
	static long PinkGemsInDatabase() {
		return long.Parse(GameHarness.Stored("select PinkGem from TB_Local_UserInfo;"));
	}

	/// <summary>
	/// The lobby's shop tab showing one offer, with the description and result popups it opens.
	/// </summary>
	static UIShopItem ShopOffer(string shopNo) {
		LobbyLayout.Open();
		UIShop shop = UIShop.instance;
		shop.Open();
		UIShopItem offer = LobbyLayout.Child<UIShopItem>(shop.transform);
		offer.nextTimeView = LobbyLayout.Child<UIAlarmTimeView>(offer.transform);
		offer.refreshTimeView = LobbyLayout.Child<UIAlarmTimeView>(offer.transform);
		offer.item = ItemManager.instance.GetShopItem(shopNo);
		return offer;
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndAnApprovedOneGrantsTheGemsAndSendsThePayment() {
		using (GameHarness game = GameHarness.Launch()) {
			UIShopItem offer = ShopOffer("Shop0008");
			UIShop shop = UIShop.instance;
			long gems = Money.pinkGem.value;

			offer.Select();
			Assert.True(shop.itemDesc.isOpened);
			shop.itemDesc.Purchase();
			EngineHost.Run(1f);
			Assert.False(shop.itemDesc.isOpened);
			Assert.False(shop.resultDesc.isOpened);
			Assert.Equal(gems, Money.pinkGem.value);
			Assert.False(UIManager.instance.isLoading);
			Assert.Empty(game.server.state.payments);
			Assert.Empty(DataManager.instance.GetGemHistories());

			StoreStandIn.ApproveNextPurchase();
			offer.Select();
			shop.itemDesc.Purchase();
			Assert.True(shop.resultDesc.isOpened);
			Assert.Equal(gems + 160, Money.pinkGem.value);
			Assert.Equal(gems + 160, PinkGemsInDatabase());
			Assert.False(UIManager.instance.isLoading);

			// The store's payment reaches the server; the local history is then cleared.
			Assert.True(EngineHost.RunUntil(() => game.server.state.payments.Any(p => p.invoiceno.StartsWith("StandIn-")) &&
				DataManager.instance.GetGemHistories().Count == 0, 30f));
			var payment = game.server.state.payments.Single(p => p.invoiceno.StartsWith("StandIn-"));
			Assert.Equal(User.instance.userId, payment.userid);
			Assert.Equal("160", payment.gemamount);
		}
	}

	[Fact]
	public void PurchaseNeedsAnInitialisedStoreAndAUserTheServerAccepts() {
		using (GameHarness game = GameHarness.Launch()) {
			SettingsTests.GivePopups();
			ShopItem pack = ItemManager.instance.GetShopItem("Shop0009");
			long gems = Money.pinkGem.value;
			int results = 0;
			EventDelegate.Callback onResult = delegate { results++; pack.ApplyItem(); };
			StoreStandIn.ApproveNextPurchase();

			// A store not initialised yet sells nothing.
			IAPManager notReady = new GameObject("IAPManager").AddComponent<IAPManager>();
			Assert.False(notReady.IsInitialized());
			notReady.BuyItem("Shop0009", onResult);

			// A user the server refused is told so, and the store is not asked.
			User.instance.serverEnabled = false;
			IAPManager.instance.BuyItem("Shop0009", onResult);
			Assert.Contains(LocalizationManager.instance.GetText("ServerFailure"), SettingsTests.OpenMessages());
			Assert.False(UIManager.instance.isLoading);
			Assert.Equal(0, results);
			Assert.Equal(gems, Money.pinkGem.value);

			// A user not loaded yet is loaded from the server first; the approval still holds.
			User.instance.serverEnabled = true;
			User.instance.isLoaded = false;
			IAPManager.instance.BuyItem("Shop0009", onResult);
			Assert.True(EngineHost.RunUntil(() => results == 1, 30f));
			Assert.True(User.instance.isLoaded);
			Assert.Equal(gems + 1000, Money.pinkGem.value);
			Assert.True(EngineHost.RunUntil(() => DataManager.instance.GetGemHistories().Count == 0, 30f));
		}
	}

	[Fact]
	public void PaymentTheServerDidNotGetIsKeptAndSentAgainAtTheNextLobbyStart() {
		using (GameHarness game = GameHarness.Launch()) {
			SettingsTests.GivePopups();
			ShopItem pack = ItemManager.instance.GetShopItem("Shop0008");
			int port = new System.Uri(game.server.url).Port;
			game.server.Stop();
			StoreStandIn.ApproveNextPurchase();
			IAPManager.instance.BuyItem("Shop0008", delegate { pack.ApplyItem(); });
			EngineHost.Run(8f);
			// The store's payment and the pink gem history wait on the device.
			Assert.Equal(2, DataManager.instance.GetGemHistories().Count);

			game.server.Start(port);
			ItemManager.instance.UpdatePayments();
			Assert.True(EngineHost.RunUntil(() => DataManager.instance.GetGemHistories().Count == 0, 30f));
			Assert.Contains(game.server.state.payments, p => p.invoiceno.StartsWith("StandIn-") && p.gemamount == "160");
			Assert.Equal(2, game.server.state.payments.Count);
		}
	}
}
