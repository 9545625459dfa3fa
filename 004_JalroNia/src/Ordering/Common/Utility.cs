/*
 * Defines internal settings enums for bulk loading, connection pool order, pool size limits,
 * schema output flags and statement caching. It also defines a union that views the same 8 bytes
 * as either a long or a double.
 */
namespace Ordering.Common
{
    #region Enumeration Types

    internal enum CommonBulkLoadProtocol
    {
        Auto = 0,
        Bulk = 1,
        Standard = 2
    }

    internal enum CommonConnectionPoolBehavior
    {
        Fifo,
        LeastRecentlyUsed,
        Lifo,
        MostRecentlyUsed,
        MostFrequentlyUsed,
        LeastFrequentlyUsed
    }

    internal enum CommonMaxPoolSizeBehavior
    {
        HardCap = 0,
        SoftCap = 1
    }

    [System.Flags]
    internal enum CommonSchemaOptions
    {
        /// <summary>
        /// Each schema option is its own bit, so options combine with bitwise OR.
        /// </summary>
        ShowDescriptions = (1 << 0),
        IncludeSynonyms = (1 << 1),
        ShowColumnDefaults = (1 << 2),
        ShowParameterDefaults = (1 << 3),
        FixParameterDirections = (1 << 4),
        ShowProcedureDefinitions = (1 << 5),
        ShowViewDefinitions = (1 << 6),
        ShowObjectsIgnoringPermissions = (1 << 7),
        /// <summary>
        /// This alias has the same bit as ShowObjectsIgnoringPermissions, so either name sets or
        /// tests flag 128.
        /// </summary>
        IgnoreUserPermissions = ShowObjectsIgnoringPermissions,
        /// <summary>
        /// ~0 is -1 with every bit set, so ShowAll includes every current flag and any added later.
        /// </summary>
        ShowAll = ~0
    }

    internal enum CommonStatementCacheMode
    {
        ExplicitOnly = 0,
        Auto = 1
    }

    #endregion

    #region Private Helper/Utility Article
    /// <summary>
    /// Both fields start at offset 0 and share the same 8 bytes. Writing AsDouble and reading
    /// AsLong gives the raw IEEE 754 bits; for example, 1.0 reads as 0x3FF0000000000000.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    struct NumericUnion
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        internal long AsLong;
        [System.Runtime.InteropServices.FieldOffset(0)]
        internal double AsDouble;
    }

    #endregion
}
