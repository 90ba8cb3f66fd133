namespace NixService.Response
{
    /// <summary>
    /// Depicts item's status available in local settings.
    /// </summary>
    public enum EntityStatus
    {
        /// <summary>
        /// For this user item is currently unapproved
        /// </summary>
        UNAPPROVED,

        /// <summary>
        /// For this user item is approved
        /// </summary>
        APPROVED,

        /// <summary>
        /// For this user item is blocked
        /// </summary>
        BLACKLISTED,

        /// <summary>
        /// For this user item is preapproved
        /// Cannot be set from server, only for normal users
        /// </summary>
        PREAPPROVED,

        /// <summary>
        /// For this user item is in repair mode
        /// Cannot be set from server, only for normal users
        /// </summary>
        REPAIR,

        /// <summary>
        /// For this user item is not present
        /// Cannot be set by server
        /// </summary>
        NOTPRESENT = 9,
    }
}
