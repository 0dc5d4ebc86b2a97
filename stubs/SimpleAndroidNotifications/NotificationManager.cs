// Stand-in of the SimpleAndroidNotifications plug-in's NotificationManager (Android local
// notifications). There is no device here: it keeps what is scheduled (id, time, title, message)
// so the game's schedule can be read back through Scheduled. A notification whose time has come
// counts as displayed.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Data;

namespace Assets.SimpleAndroidNotifications {
	public static class NotificationManager {
		private static readonly List<(int Id, DateTime Time, string Title, string Message)> scheduled =
			new List<(int Id, DateTime Time, string Title, string Message)>();

		public static IReadOnlyList<(int Id, DateTime Time, string Title, string Message)> Scheduled {
			get { return scheduled.AsReadOnly(); }
		}

		/// <summary>A notification with the same id replaces the earlier one.</summary>
		public static void SendCustom(NotificationParams notificationParams) {
			Cancel(notificationParams.Id);
			scheduled.Add((notificationParams.Id, DateTime.Now + notificationParams.Delay,
				notificationParams.Title, notificationParams.Message));
		}

		public static void Cancel(int id) {
			scheduled.RemoveAll(n => n.Id == id);
		}

		public static void CancelAll() {
			scheduled.Clear();
		}

		public static void CancelAllDisplayed() {
			DateTime now = DateTime.Now;
			scheduled.RemoveAll(n => n.Time <= now);
		}
	}
}
