namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// What the client asks of the device it runs on; the platform layer implements it.
    /// </summary>
    public interface IPlatformFunctions
    {
        /// <summary>
        /// repeatMs is optional and defaults to 0. dueTimestamp is an int timestamp, not a
        /// DateTime.
        /// </summary>
        void AddNotificationPush(NotificationTypes type, string message, int dueTimestamp, int repeatMs = 0);
        string GetRechargePlatformCode();
        void RestartApp(int delayMs);
    }

    /// <summary>
    /// The local notifications the client schedules.
    /// </summary>
    public enum NotificationTypes
    {
        FreeGacha,
        FriendTree,
        MagnificentMatch,
        MagnificentMatchEnd,
    }
}
