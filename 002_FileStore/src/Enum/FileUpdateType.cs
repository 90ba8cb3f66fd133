using System;

namespace FileStore.Enum
{
    /// <summary>
    /// FileUpdateType Enum
    /// </summary>
    public enum FileUpdateType
    {
        /// <summary>
        /// This is the zero value, so it is also the default for any field of this type.
        /// </summary>
        DOWNLOADSTATUS = 0
    }
}
