// Stand-in of the SimpleAndroidNotifications plug-in's NotificationParams: the settings of one
// Android local notification, as NoticeManager fills them.
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications.Enums;

namespace Assets.SimpleAndroidNotifications.Data {
	public class NotificationParams {
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string Ticker;
		public bool Sound;
		public bool Vibrate;
		public bool Light;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
		public NotificationExecuteMode ExecuteMode;
	}
}
