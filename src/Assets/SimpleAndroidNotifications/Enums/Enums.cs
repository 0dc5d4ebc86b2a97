namespace Assets.SimpleAndroidNotifications.Enums
{

	/// <summary>
	/// Used to set execute mode of the local notification.
	/// </summary>
	public enum NotificationExecuteMode
	{
		/// <summary>
		/// Local notification will be executed in the background with the other system events, this is a default mode.
		/// If your app is in the background when notification time comes and the device is in the low power or doze mode,
		/// notification may not be executed instantly and it will be delayed.
		/// </summary>
		Inexact,

		/// <summary>
		/// Local notification will be executed exactly on the specified time, this is the most accurate mode.
		/// If the specified time of this local notification comes and the app is in the background, it will be displayed after the app was minimized.
		/// Device won't be able to enter the doze mode while waiting for the exact time for local notification.
		/// </summary>
		Exact,

		/// <summary>
		/// Use this mode in case you need exact notification execution even if the device is in the doze mode.
		/// </summary>
		ExactAndAllowWhileIdle
	}


	/// <summary>
	/// Small icon of local notification.
	/// </summary>
	public enum NotificationIcon
	{
		/// <summary>
		/// Unit is the only member and is 0, so a default value selects it.
		/// </summary>
		Unit
	}

	/// <summary>
	/// Specifies importance of the local notification.
	/// </summary>
	public enum NotificationImportance
	{
		/// <summary>
		/// These numbers match Android's NotificationManager importance constants, so renumbering
		/// breaks that correspondence.
		/// </summary>
		Unspecified = -1000,
		/// <summary>
		/// None is a real level of 0. Unspecified, not None, stands for no chosen level.
		/// </summary>
		None = 0,
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Max = 5
	}



}
