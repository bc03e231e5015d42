namespace AlnoVik.Enums
{
    /// <summary>
    /// Work-order actions queued for sync. Stored in SQLite by value and shown by name, so the
    /// order and the names must not change.
    /// </summary>
    public enum ePWOActions
    {
        All,
        Milestones,
        AddContingency,
        DeleteContingency,
        DocumentAddMiscellaneous,
        DocumentUpload,
        DocumentAcknowldge,
        DocumentSubmit
    }

    /// <summary>
    /// Where downloaded files go; the value is the index of the settings picker ("External",
    /// "Phone").
    /// </summary>
    public enum DataStorage
    {
        LocalStorage = 0,
        Phone = 1
    }

    /// <summary>
    /// The push-notification OS, sent to the server as its number.
    /// </summary>
    public enum Platform
    {
        Android = 1,
        iOS = 2
    }

    /// <summary>
    /// The offline tables of a work order.
    /// </summary>
    public enum ePWOTables
    {
        Milestones
    }

    /// <summary>
    /// Android SDK levels; the app needs at least JellyBean.
    /// </summary>
    public enum AndroidVersionCodes
    {
        JellyBean = 16
    }

    /// <summary>
    /// A work order's Internal_Status as the server sends it.
    /// </summary>
    public static class eSubcoInternalStatus
    {
        public const string Assigned = "Assigned";
        public const string AcceptedByTech = "AcceptedByTech";
        public const string RejectedByTech = "RejectedByTech";
        public const string InProgress = "InProgress";
        public const string Pending = "Pending";
        public const string Completed = "Completed";
    }
}
