// A chest's ready time scheduled as a local notification when the chest is received, and
// cancelled when it is rushed open (NoticeManager on the notifications stand-in). The free chest's
// own text is asserted in ShopTests, a chest already open left out in SettingsTests' chest alarm.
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
}
