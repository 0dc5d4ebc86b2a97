/*
 * Holds a notification's integer id, which defaults to zero, and its string payload.
 */
namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationCallback
    {
        public int Id = 0;
        public string Data;
    }
}
