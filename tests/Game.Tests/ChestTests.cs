// Chests in the lobby's chest tab: received into a slot, waited on or rushed with pink gems,
// slots unlocked with gems, opened into coins, gems and user experience.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ChestTests {
	/// <summary>
	/// The lobby with its main menu shown, its chest tab and the chest opening popup. Today's
	/// attendance reward, which the lobby's start hands out, is taken first.
	/// </summary>
	internal static MainUIManager Lobby() {
		MainUIManager ui = LobbyLayout.Open();
		ui.OpenDailyEventPopup();
		ui.mainUI.gameObject.SetActive(true);
		ui.userState = LobbyLayout.Child<UIExpView>(ui.transform);
		GameObject screen = new GameObject("ScreenBackground");
		screen.transform.SetParent(ui.uiRoot.transform, false);
		screen.AddComponent<UISprite>();
		// SetUserExp is named as the end handler of the effect's position tween, so it runs when
		// that tween finishes, and the first test therefore polls for the experience with RunUntil
		// instead of reading it right after the chest opens.
		ui.prefUserExpEffect = LobbyLayout.Prefab<UIUserExpEffect>(e => e.tweenPos.onFinished.Add(new EventDelegate(e, "SetUserExp"))).gameObject;
		// The existing prefabs are copied so that the five chest prefabs below are appended
		// without dropping them.
		List<GameObject> items = new List<GameObject>(ObjectManager.instance.prefItems);
		foreach (string objectId in new[] { "FreeChest", "OldChest", "SolidChest", "ShowyChest", "ShineChest" }) {
			UIChest chest = LobbyLayout.Prefab<UIChest>();
			// Reflection gives the private typeSpriteName field an array of five null names.
			typeof(UIChest).GetField("typeSpriteName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chest, new string[5]);
			chest.name = objectId;
			items.Add(chest.gameObject);
		}
		ObjectManager.instance.prefItems = items.ToArray();

		UIOpenChest open = ui.chestOpenPanel;
		open.gaugeBar = LobbyLayout.Child<UIGaugeBar>(open.transform);
		open.gaugeBar.bar.backgroundWidget = LobbyLayout.Child<UIWidget>(open.gaugeBar.transform);
		open.hammer.AddComponent<TweenAlpha>();
		open.hammer.AddComponent<TweenRotation>();
		foreach (GameObject view in open.chestItemObjects) {
			view.AddComponent<TweenPosition>();
			view.AddComponent<TweenScale>();
		}
		open.effectPanel = LobbyLayout.Child<UIPopupWindow>(open.transform);
		open.closeMessage.SetActive(false);
		open.audio = open.gameObject.AddComponent<AudioSource>();
		// Stack levels as a scene sets them: popups above the tabs, their effects and the
		// messages above them.
		open.uiLevel = 2;
		open.effectPanel.uiLevel = 3;
		ui.prefMsgPopup.GetComponent<UIMessagePopup>().uiLevel = 5;

		ui.invenView = LobbyLayout.Grid(ui.transform).gameObject.AddComponent<UIChestGridView>();
		ui.invenView.prefItem = LobbyLayout.Prefab<UIChestItem>().gameObject;
		return ui;
	}

	/// <summary>
	/// This returns null when no grid item has that slot number, so a chained Select would throw.
	/// </summary>
	static UIChestItem SlotView(MainUIManager ui, string slotNo) {
		foreach (UIChestItem item in ui.invenView.GetComponentsInChildren<UIChestItem>())
			if (item.slotInfo.slotNo == slotNo)
				return item;
		return null;
	}

	/// <summary>
	/// Usable, ChestNo and GetTime of the slot's row.
	/// </summary>
	internal static string[] StoredSlot(string slotNo) {
		// These are the three columns of the slot's row, and an emptied slot reads Y followed by
		// two empty strings, as the first test checks.
		return GameHarness.StoredRow(3, "select Usable, ChestNo, GetTime from TB_Local_ChestSlotList where SlotNo = @0;", slotNo);
	}

	/// <summary>
	/// This is the total number of copies held over all coins, compared before and after a chest
	/// opens.
	/// </summary>
	internal static int CoinsHad() {
		int count = 0;
		foreach (Coin coin in DataManager.instance.GetCoinAll())
			count += coin.haveCount;
		return count;
	}

	[Fact]
	public void AStageChestWaitsInAFreeSlotIsRushedWithPinkGemsAndBreaksIntoCoinsGemsAndExperience() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			Chest chest = DataManager.instance.GetChest("ChestFire2");
			Assert.True(chest.ApplyItem());
			// This is the ChestNo of Slot002, the slot the received chest is put in.
			Assert.Equal("ChestFire2", StoredSlot("Slot002")[1]);
			ui.ShowInventoryView();
			EngineHost.Step();

			// Not ready: a tap offers the rush for one pink gem per started ten minutes.
			long pink = User.instance.pinkGem.value;
			// A message starting with 6 prices the rush at 6 pink gems, so by the ten-minute rule
			// between 50 and 60 minutes are left on the chest.
			SlotView(ui, "Slot002").Select();
			Assert.False(ui.chestOpenPanel.isOpened);
			Assert.StartsWith("6", LobbyLayout.LastMessage());
			// Pressing OK takes the gems, exactly 6 are paid, and the slot must turn openable
			// within 5 seconds of frames.
			ServerScreens.PressOK();
			Assert.Equal(pink - 6, User.instance.pinkGem.value);
			Assert.True(EngineHost.RunUntil(() => ItemManager.instance.GetChestSlot("Slot002").isOpenable, 5f));

			long blue = User.instance.blueGem.value;
			int coins = CoinsHad();
			int exp = User.instance.experience;
			EngineHost.Step();
			SlotView(ui, "Slot002").Select();
			Assert.True(ui.chestOpenPanel.isOpened);
			// Opening adds exactly the chest's coinCount coins and between gemCountRange[0] and
			// gemCountRange[1] blue gems, with both ends included by InRange.
			ui.chestOpenPanel.MoveToNext();
			Assert.Equal(coins + chest.coinCount, CoinsHad());
			Assert.InRange(User.instance.blueGem.value - blue, chest.gemCountRange[0], chest.gemCountRange[1]);
			// The row is cleared, but the slot stays usable (Y).
			Assert.Equal(new[] { "Y", "", "" }, StoredSlot("Slot002"));
			Assert.True(ItemManager.instance.GetChestSlot("Slot002").isEmpty);

			Assert.True(EngineHost.RunUntil(() => User.instance.experience == exp + chest.userExp, 10f));
			Assert.Equal(exp + chest.userExp, DataManager.instance.GetUserInfo().experience);
		}
	}

	[Fact]
	public void SlotsAndRushesTheGemsCannotPayStayShutAndAFullInventoryTakesNoChest() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			Assert.True(DataManager.instance.GetChest("ChestFire1").ApplyItem());
			// 400 blue gems are short of the 500 that the locked Slot004 asks for, and 1 pink gem
			// is short of the rush offered for Slot002.
			User.instance.blueGem.value = 400;
			User.instance.pinkGem.value = 1;
			ui.ShowInventoryView();
			EngineHost.Step();

			SlotView(ui, "Slot004").Select();
			Assert.StartsWith("500", LobbyLayout.LastMessage());
			ServerScreens.PressOK();
			// A refused unlock takes no gems and leaves Usable as N.
			Assert.Equal(LocalizationManager.instance.GetText("BlueGemShortage"), LobbyLayout.LastMessage());
			Assert.Equal(400, User.instance.blueGem.value);
			Assert.Equal("N", StoredSlot("Slot004")[0]);

			SlotView(ui, "Slot002").Select();
			ServerScreens.PressOK();
			Assert.Equal(LocalizationManager.instance.GetText("PinkGemShortage"), LobbyLayout.LastMessage());
			Assert.Equal(1, User.instance.pinkGem.value);
			Assert.False(ItemManager.instance.GetChestSlot("Slot002").isOpenable);

			User.instance.blueGem.value = 600;
			SlotView(ui, "Slot004").Select();
			ServerScreens.PressOK();
			// 600 less the 500 unlock price leaves 100.
			Assert.Equal(100, User.instance.blueGem.value);
			Assert.Equal("Y", StoredSlot("Slot004")[0]);
			Assert.True(ItemManager.instance.GetChestSlot("Slot004").isUsable);

			// These two chests use up the free slots, Slot004 included, so GetEmptyChestSlot
			// returns null below.
			Assert.True(DataManager.instance.GetChest("ChestFire1").ApplyItem());
			Assert.True(DataManager.instance.GetChest("ChestFire1").ApplyItem());
			Chest oneTooMany = DataManager.instance.GetChest("ChestFire3");
			// With no empty slot the chest is refused, so ApplyItem returns false, the chest is
			// not marked applied and it gets no slot.
			Assert.False(oneTooMany.ApplyItem());
			Assert.False(oneTooMany.isApplied);
			Assert.Null(ItemManager.instance.GetEmptyChestSlot());
			Assert.Null(oneTooMany.slot);
		}
	}
}
