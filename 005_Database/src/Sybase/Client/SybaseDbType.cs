/*
 * Names the Sybase data types a field can be bound to: thirty-one members, numbered 0 to 30, with
 * the three unsigned integer types taking the last values after BigInt.
 */
using System;

namespace Sybase.Client
{
    /// <summary>
    /// Specifies Sybase specific data type of a field, property, for use in data binding. 
    /// </summary>
    public enum SybaseDbType
    {
        /// <summary>
        /// Every value is written out, so moving a member does not change its number.
        /// </summary>
        Binary = 0,
        Bit = 1,
        Char = 2,
        Date = 3,
        DateTime = 4,
        Decimal = 5,
        Float = 6,
        Image = 7,
        Int = 8,
        Money = 9,
        Numeric = 10,
        NChar = 11,
        NVarChar = 12,
        Real = 13,
        SmallDateTime = 14,
        SmallInt = 15,
        SmallMoney = 16,
        SysName = 17,
        Text = 18,
        Time = 19,
        Timestamp = 20,
        UniChar = 21,
        UniVarChar = 22,
        TinyInt = 23,
        VarBinary = 24,
        VarChar = 25,
        UniText = 26,
        BigInt = 27,
        UnsignedSmallInt = 28,
        UnsignedInt = 29,
        UnsignedBigInt = 30
    }
}
