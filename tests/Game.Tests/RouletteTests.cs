// The daily roulette of the shop tab (UIRullet on ItemManager's Rullet): one spin a day, the
// ad spin refused (the ads stand-in is never ready), rerolls free three times and then for pink
// gems.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RouletteTests {
	/// <summary>
	/// The lobby with its shop tab open, and the wheel opened from it as a popup above the tab:
	/// eight reward slots on a wheel body, an arrow body.
	/// </summary>
	static UIRullet OpenWheel() {
		LobbyLayout.Open();
		SoundManager.instance.soundList = new AudioClip[0];
		UIShop shop = UIShop.instance;
		UIRullet wheel = shop.rulletPanel;
		shop.uiLevel = 1;
		wheel.uiLevel = 2;
		wheel.rulletRigid = LobbyLayout.Child<Rigidbody2D>(wheel.transform);
		wheel.arrowRigid = LobbyLayout.Child<Rigidbody2D>(wheel.transform);
		wheel.rulletItemViews = new Transform[8];
		for (int i = 0; i < 8; i++)
			wheel.rulletItemViews[i] = new GameObject("Slot" + i).transform;
		shop.Open();
		shop.OpenRullet();
		EngineHost.Step();
		return wheel;
	}

	static int[] StoredWheel() {
		return Array.ConvertAll(GameHarness.StoredRow(3, "select RulletNo, UseCount, InitCount from TB_Local_RulletInfo;"), int.Parse);
	}

	[Fact]
	public void DailySpinGrantsTheSlotTheWheelStopsOnAndTheAdSpinIsRefused() {
		using (GameHarness game = GameHarness.Launch()) {
			UIRullet wheel = OpenWheel();
			Rullet rullet = ItemManager.instance.rullet;
			Assert.True(wheel.playBtn.gameObject.activeSelf);
			Assert.False(wheel.uiLock);

			wheel.TurnRullet();
			Assert.True(wheel.uiLock);
			Assert.True(EngineHost.RunUntil(() => !wheel.uiLock, 30f));

			Item won = wheel.GetRulletItem(wheel.rulletRigid.transform.localEulerAngles.z);
			Assert.Same(won, rullet.rulletItems.Single(i => i.isApplied));
			Assert.Equal(new[] { rullet.rulletNo, 1, 0 }, StoredWheel());
			// Spun today: the play button gives way to the ad button.
			Assert.False(wheel.playBtn.gameObject.activeSelf);
			Assert.True(wheel.adsBtn.gameObject.activeSelf);

			// No ad is ever ready here: the ad spin does not turn the wheel.
			wheel.TurnRulletByAds();
			EngineHost.Run(1f);
			Assert.False(wheel.uiLock);
			Assert.Equal(1, rullet.useCount);
			Assert.Equal(1, StoredWheel()[1]);
		}
	}

	[Fact]
	public void RerollsAreFreeThreeTimesThenCostPinkGemsUpToSixAndANewDayStartsOver() {
		using (GameHarness game = GameHarness.Launch()) {
			UIRullet wheel = OpenWheel();
			Rullet rullet = ItemManager.instance.rullet;
			for (int i = 0; i < Rullet.freeInitCount; i++) {
				int before = rullet.rulletNo;
				wheel.RenewalRullet();
				Assert.NotEqual(before, rullet.rulletNo);
			}
			Assert.Equal(3, rullet.initCount);
			Assert.Equal("10", wheel.initCostLabel.text);

			// Short of pink gems: nothing changes.
			Money.pinkGem.Use("Test", Money.pinkGem.value);
			wheel.RenewalRullet();
			Assert.Equal(LocalizationManager.instance.GetText("PinkGemShortage"), LobbyLayout.LastMessage());
			Assert.Equal(3, rullet.initCount);

			Money.pinkGem.Add("Test", 10 + 60 + 100, true);
			for (int i = 0; i < Rullet.pinkGemInitCount; i++)
				wheel.RenewalRullet();
			Assert.Equal(0, Money.pinkGem.value);
			Assert.Equal(6, rullet.initCount);
			Assert.False(wheel.initBtn.isEnabled);
			Assert.Equal(new[] { rullet.rulletNo, 0, 6 }, StoredWheel());

			// Spun and rerolled yesterday: opening the wheel today starts the counts over.
			wheel.TurnRullet();
			Assert.True(EngineHost.RunUntil(() => !wheel.uiLock, 30f));
			rullet.initDate = DateTime.Today.AddDays(-1);
			wheel.Close();
			UIShop.instance.OpenRullet();
			Assert.Equal(new[] { rullet.rulletNo, 0, 0 }, StoredWheel());
			Assert.True(wheel.playBtn.gameObject.activeSelf);
			Assert.True(wheel.initBtn.isEnabled);
		}
	}
}
