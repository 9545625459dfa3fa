using System;

namespace Sybase.Client  
{
    /// <summary>
    /// Specifies options for bulk copy operations.
    /// </summary>
    [Flags]
    public enum SybaseBulkCopyOptions
    {
        /// <summary>
        /// Default behavior, no options selected
        /// </summary>
        Default                 = 0,

        /// <summary>
        /// Preserve source identity values, don't let the database generate the IDENTITY values.
        /// </summary>
        KeepIdentity            = 0x0001,

        /// <summary>
        /// Check constraints while data is being inserted.
        /// </summary>
        CheckConstraints        = 0x0002,

        /// <summary>
        /// Obtain a bulk update lock for the duration of the bulk copy operation.
        /// </summary>
        TableLock               = 0x0004,

        /// <summary>
        /// Preserve null values in the destination table regardless of the settings for default values.
        /// </summary>
        KeepNulls               = 0x0008,

        /// <summary>
        /// When specified, cause the server to fire the insert triggers for the rows being inserted into the Database.
        /// </summary>
        FireTriggers            = 0x0010,

        /// <summary>
        /// Each batch of the bulk-copy operation will occur within a transaction.
        /// </summary>
        UseInternalTransaction  = 0x0020,

        /// <summary>
        /// Deletes all rows from table before inserting the new rows.
        /// </summary>
        Truncate                = 0x0040,
    }
}
