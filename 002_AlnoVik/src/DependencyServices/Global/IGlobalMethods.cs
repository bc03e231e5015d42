namespace AlnoVik.DependencyServices.Global
{
    /// <summary>
    /// Implemented per platform: device facts and application-wide actions.
    /// </summary>
    public interface IGlobalMethods
    {
        void CloseApplication();
        void ResetNotificationBadge();
        string GetDeviceId();
        string GetMacAddress();
        string GetDeviceInfo();
        /// <summary>
        /// A .NET date format pattern, as it is passed to DateTime.ToString.
        /// </summary>
        string GetDeviceDateFormat();
        string GetAppVersion();
        int GetSDKVersion();
    }
}
