// J30: a chest's ready time scheduled as a local notification when the chest is received, and
// cancelled when it is rushed open (NoticeManager on the notifications stand-in).
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class NotificationTests {
	[Fact]
	public void ReceivedChestIsAnnouncedAtItsReadyTimeAndTheAlertIsCancelledWhenRushed() {
		using (GameHarness game = GameHarness.Launch()) {
			NotificationManager.CancelAll();
			Chest chest = DataManager.instance.GetChest("ChestFire2");
			Assert.True(ItemManager.instance.AddChest(chest));
			Assert.Equal("Slot002", chest.slot.slotNo);

			var alert = Assert.Single(NotificationManager.Scheduled);
			Assert.Equal(2, alert.Id);
			Assert.InRange((alert.Time - chest.getTime.AddSeconds(chest.openTime)).TotalSeconds, -5, 5);
			Assert.Equal(Application.productName, alert.Title);
			Assert.Equal(chest.name + LocalizationManager.instance.GetText("ChestOpenMsg"), alert.Message);

			// What the rush (UIChestItem.ReduceTime) calls before opening the chest.
			NoticeManager.instance.RemoveChestNotice(chest);
			Assert.Empty(NotificationManager.Scheduled);
		}
	}

	[Fact]
	public void FreeChestHasItsOwnTextAndAChestAlreadyOpenIsNotAnnounced() {
		using (GameHarness game = GameHarness.Launch()) {
			NotificationManager.CancelAll();
			// The chest of the init data's Slot001 was received long ago: it is open.
			Chest open = ItemManager.instance.chestInventory.Find(s => s.slotNo == "Slot001").chest;
			NoticeManager.instance.AddChestNotice(open);
			Assert.Empty(NotificationManager.Scheduled);

			ChestSlot freeSlot = ItemManager.instance.chestInventory.Find(s => s.slotNo == "Slot000");
			ItemManager.instance.RemoveChest(freeSlot);
			Assert.True(ItemManager.instance.AddChest(DataManager.instance.GetChest("ChestNone0"), freeSlot));
			var alert = Assert.Single(NotificationManager.Scheduled);
			Assert.Equal(0, alert.Id);
			Assert.Equal(LocalizationManager.instance.GetText("FreeChestOpenMsg"), alert.Message);
		}
	}
}
