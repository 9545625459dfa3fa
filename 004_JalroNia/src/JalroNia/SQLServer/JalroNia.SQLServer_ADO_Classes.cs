/*
 * Declares the enums and event delegates used by the SQL Server provider code. They cover
 * bulk-copy option flags, parameter and row status codes, the public SQLServerDbType list, and
 * internal codes for authentication, encryption, protocol version, connection options, column
 * mapping and session state. None of these types has behavior of its own. Other code stores,
 * compares or casts their numeric values, so changing a member's number changes what that code
 * sees.
 */
using Ordering.Common;
using MiviTra.License;
using MiviTra.Utility;
using System;
using System.Data.Common;
using System.Transactions;
using JalroNia.SQLServer.Tds;
using System.Xml;
using System.Security.Permissions;

namespace JalroNia.SQLServer
{
    internal enum SQLServerAuthenticationMethod
    {
        /// <summary>
        /// Values are explicit and contiguous from 0 to 4; code that casts these to or from int
        /// depends on the exact numbers.
        /// </summary>
        True        = 0x0,
        False       = 0x1,
        Kerberos    = 0x2,
        NTLM        = 0x3,
        UserIDPassword = 0x4
    }

    /// <summary>
    /// Each option is a separate bit, so options combine with bitwise OR; for example KeepIdentity
    /// | TableLock is 0x5, and Default (0) means no option is set.
    /// </summary>
    [Flags]
    public enum SQLServerBulkCopyOptions
    {
	    Default			        = 0x0,
        KeepIdentity            = 0x1,
        CheckConstraints        = 0x2,
        TableLock               = 0x4,
        KeepNulls               = 0x8,
        FireTriggers            = 0x10,
        UseInternalTransaction  = 0x20,
        Truncate                = 0x40
    }

    public enum SQLServerCloseBehavior
    {
        Default     = 0x0,
        DoNotPool   = 0x1
    }

    /// <summary>
    /// Values are implicit and sequential from BigInt = 0, so Xml is 28; inserting a member
    /// anywhere but the end shifts the value of every later member.
    /// </summary>
    public enum SQLServerDbType
    {
        BigInt           = 0,
        Binary,
        Bit,
        Char,
        DateTime,
        Decimal,
        Float,
        Image,
        Int,
        Money,
        NChar,
        NText,
        Numeric,
        NVarChar,
        Real,
        SmallDateTime,
        SmallInt,
        SmallMoney,
        Text,
        Timestamp,
        TinyInt,
        UniqueIdentifier,
        VarBinary,
        VarChar,
        Variant,
        VarCharMax,
        NVarCharMax,
        VarBinaryMax,
        Xml
    }

    internal enum SQLServerEncryptionMethod
    {
        NoEncryption        = 0x0,
        SSL                 = 0x1,
        RequestSSL          = 0x2,
        LoginSSL            = 0x3
    }

    internal enum ProtocolVersion
    {
        Option0 = 0,
        Option1 = 117440512,
        Option2 = 117506048,
        Option3 = 1913192450
    }

    #region Private Helper/Utility Article
    internal enum ConnectionOption
    {
        Option0 = 0,
        Option1 = 1
    }

    /// <summary>
    /// Implicit values run from None = 0 to NameToName = 4, in declaration order.
    /// </summary>
    internal enum ColumnMappingMode
    {
        None,
        OrdinalToOrdinal,
        NameToOrdinal,
        OrdinalToName,
        NameToName
    }
    #endregion
}

namespace JalroNia.SQLServer
{
    #region Delegate and Enum Definitions

    /// <summary>
    /// Follows the (sender, event args) pattern, so handlers attach with += on events of this
    /// delegate type.
    /// </summary>
    public delegate void SQLServerInfoMessageEventHandler(object sender, SQLServerInfoMessageEventArgs e);

    public enum SQLServerParameterStatus
    {
        /// <summary>
        /// Value 1 has no member here, so a status cast from 1 prints as the number rather than a
        /// name.
        /// </summary>
        OK		        = 0x0,
        Null            = 0x2
    }

    public enum SQLServerRowStatus
    {
        /// <summary>
        /// Values are sequential codes 0, 1 and 2, not bit flags, so exactly one status applies per
        /// row.
        /// </summary>
        OK	            =  0x0,
        Failed          =  0x1,
        SchemaViolation =  0x2
    }

    public delegate void SQLServerRowUpdatedEventHandler(object sender, SQLServerRowUpdatedEventArgs e);

    public delegate void SQLServerRowUpdatingEventHandler(object sender, SQLServerRowUpdatingEventArgs e);

    public delegate void SQLServerRowsCopiedEventHandler(Object sender, SQLServerRowsCopiedEventArgs e);
    #endregion
}

namespace JalroNia.SQLServer.Tds
{
    internal enum SessionState
    {
        Option0 = 0x00,
        Option1 = 0x01
    }
}
