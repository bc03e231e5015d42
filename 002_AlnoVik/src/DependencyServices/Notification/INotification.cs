namespace AlnoVik.DependencyServices.Notification
{
    /// <summary>
    /// Implemented per platform: push registration and local notifications. A notification
    /// with the same id replaces the previous one.
    /// </summary>
    public interface INotification
    {
        void RegisterRemoteNotification();
        void LocalNotification(string title, string message, int notificationId, bool inProgress);
        /// <summary>
        /// Tapping the notification opens the file.
        /// </summary>
        void LocalNotification(string title, string message, int notificationId, string filePath);
        void NotificationWOAttachment(string title, string woRef, int notificationId);
        void NotificationWOAttachment(string title, string woRef, int notificationId, bool inProgress);
    }
}
