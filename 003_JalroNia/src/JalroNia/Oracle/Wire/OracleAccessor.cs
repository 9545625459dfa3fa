/*
 * Reads one column value of a fetched row from an OracleDataProvider into the column's NativeData
 * buffer and sets NativeDataLength; Int32.MaxValue there marks a null value. Each subclass has a
 * private constructor and a static SingletonInstance, and none keeps any fields, so one instance
 * per class is shared. In the fixed, null-by-define, LOB and ROWID families, the _92 class reads
 * nothing after the value, the _Before92 class reads an SB2 indicator and then skips an SB4, and
 * the OAll7 class reads only the SB2 indicator; a nonzero indicator makes the column null. Every
 * field the server sends must be consumed in order, or the reads for later columns start at the
 * wrong place.
 */
using System;
using System.Runtime;

namespace JalroNia.Oracle.Wire
{
    abstract class OracleAccessor
    {
        /// <summary>
        /// An implementation must leave the reader just past this column's fields and must always
        /// set NativeDataLength.
        /// </summary>
        internal abstract void ReadColumnValue(OracleColumn column, OracleDataProvider reader);
    }

    sealed class OracleFixedAccessorOAll8_92 : OracleAccessor
    {
        private OracleFixedAccessorOAll8_92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            // readCLRInBuf copies at most DefineMaxLength bytes into NativeData at
            // NativeDataOffset and returns the count. In this variant a count of 0 is the only
            // null signal, so an empty value and a null value end up the same.
            int length = reader.readCLRInBuf(column.NativeData, column.NativeDataOffset, column.DefineMaxLength);
            if (length == 0)
                column.NativeDataLength = Int32.MaxValue;
            else
                column.NativeDataLength = length;
        }

        internal static OracleAccessor SingletonInstance = new OracleFixedAccessorOAll8_92();
    }

    sealed class OracleFixedAccessorOAll8_Before92 : OracleAccessor
    {
        private OracleFixedAccessorOAll8_Before92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            int length = reader.readCLRInBuf(column.NativeData, column.NativeDataOffset, column.DefineMaxLength);
            short ind = reader.readSB2();
            // A nonzero indicator overrides the length just read; any bytes already copied stay in
            // NativeData.
            if (ind != 0)
                column.NativeDataLength = Int32.MaxValue;
            else
                column.NativeDataLength = length;
                
            reader.skipSB4(); // maxLen of the value
        }

        internal static OracleAccessor SingletonInstance = new OracleFixedAccessorOAll8_Before92();
    }

    sealed class OracleFixedAccessorOAll7 : OracleAccessor
    {
        private OracleFixedAccessorOAll7()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            int length = reader.readCLRInBuf(column.NativeData, column.NativeDataOffset, column.DefineMaxLength);
            short ind = reader.readSB2();
            if (ind != 0)
                column.NativeDataLength = Int32.MaxValue;
            else
                column.NativeDataLength = length;
        }

        internal static OracleAccessor SingletonInstance = new OracleFixedAccessorOAll7();
    }

    sealed class OracleNullByDefineOAll8_92 : OracleAccessor
    {
        private OracleNullByDefineOAll8_92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            // Reads nothing from the stream; the column is always set to null.
            column.NativeDataLength = Int32.MaxValue;
        }

        internal static OracleAccessor SingletonInstance = new OracleNullByDefineOAll8_92();
    }

    sealed class OracleNullByDefineOAll8_Before92 : OracleAccessor
    {
        private OracleNullByDefineOAll8_Before92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            column.NativeDataLength = Int32.MaxValue;
            // The value is always null here, but the indicator and length are still read so the
            // stream moves past them.
            reader.readSB2(); // OCI res indicator
            reader.skipSB4(); // column length returned from server
        }

        internal static OracleAccessor SingletonInstance = new OracleNullByDefineOAll8_Before92();
    }

    sealed class OracleNullByDefineOAll7 : OracleAccessor
    {
        private OracleNullByDefineOAll7()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            column.NativeDataLength = Int32.MaxValue;
            reader.readSB2(); // OCI res indicator
        }

        internal static OracleAccessor SingletonInstance = new OracleNullByDefineOAll7();
    }

    abstract class OracleLOBAccessor : OracleAccessor
    {
        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            // use clr instead custom data length code
            if (column.DefineType == OracleUtility.NATIVE2_XMLTYPE)
            {
                // toid
                int toidLength = reader.readSB4();
                if (toidLength > 0)
                    reader.readCLR(toidLength);

                // oid
                toidLength = reader.readSB4();
                if (toidLength > 0)
                    reader.readCLR(toidLength);

                // snapshot
                toidLength = reader.readSB4();
                if (toidLength > 0)
                    reader.readCLR(toidLength);

                short version = reader.readSB2();
                int valueLength = reader.readSB4();
                short flags = reader.readSB2();

                if (valueLength > 0)
                {
                    byte[] buffer = reader.readCLR(valueLength);
                    // Copies 86 bytes starting at offset 8 of the value. The value must therefore
                    // be at least 94 bytes long, and NativeData must have 86 bytes free past
                    // NativeDataOffset, or Array.Copy throws ArgumentException.
                    Array.Copy(buffer, 8, column.NativeData, column.NativeDataOffset, 86);
                    column.NativeDataLength = 86;
                }
                else
                    column.NativeDataLength = 0;
            }
            else
            {
                // Other LOB types: an SB2 of 0 or less gives length 0. Otherwise the count
                // returned by readCLRInBuf becomes the length, not the SB2 itself.
                int length = reader.readSB2();
                if (length > 0)
                    column.NativeDataLength = reader.readCLRInBuf(column.NativeData, column.NativeDataOffset, column.DefineMaxLength);
                else
                    column.NativeDataLength = 0;
            }
        }
    }

    sealed class OracleLobAccessorOAll8_92 : OracleLOBAccessor
    {
        private OracleLobAccessorOAll8_92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            base.ReadColumnValue(column, reader);

            // The base sets 0 for an empty value; with no indicator after it in this variant, 0 is
            // turned into null.
            if (column.NativeDataLength == 0)
                column.NativeDataLength = Int32.MaxValue;
        }

        internal static OracleAccessor SingletonInstance = new OracleLobAccessorOAll8_92();
    }

    sealed class OracleLobAccessorOAll8_Before92 : OracleLOBAccessor
    {
        private OracleLobAccessorOAll8_Before92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            base.ReadColumnValue(column, reader);

            // Read only after the base has consumed the value. A nonzero indicator overrides
            // whatever length the base set, including 0.
            short ind = reader.readSB2();
            if (ind != 0)
                column.NativeDataLength = Int32.MaxValue;

            reader.skipSB4(); // column length returned from server
        }

        internal static OracleAccessor SingletonInstance = new OracleLobAccessorOAll8_Before92();
    }

    sealed class OracleLobAccessorOAll7 : OracleLOBAccessor
    {
        private OracleLobAccessorOAll7()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            base.ReadColumnValue(column, reader);

            short ind = reader.readSB2();
            if (ind != 0)
                column.NativeDataLength = Int32.MaxValue;
        }

        internal static OracleAccessor SingletonInstance = new OracleLobAccessorOAll7();
    }

    abstract class OracleROWIDAccessor : OracleAccessor
    {
        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            uint uSegment1 = 0;
            uint uSegment2 = 0;
            uint uSegment3 = 0;
            uint uSegment4 = 0;

            // The very first byte indicates if layout is extended
            byte layout = reader.readByte();
            // A layout byte of 0 reads nothing more and leaves all four segments at 0, which the
            // check below treats as null.
            if (layout != 0) // Extended base64
            {
                uSegment1 = (uint)reader.readUB4();
                uSegment2 = (uint)reader.readUB2();

                reader.readByte(); // cstSegment flag

                uSegment3 = (uint)reader.readUB4();
                uSegment4 = (uint)reader.readUB2();
            }

            // Example: layout 0 gives null and leaves NativeData untouched. Layout 1 with segments
            // 5, 0, 0, 0 is converted, because only an all-zero set counts as null.
            if (uSegment1 == 0 && uSegment2 == 0 && uSegment3 == 0 && uSegment4 == 0)
            {
                // NULL value
                column.NativeDataLength = Int32.MaxValue;
                return;
            }
            // The converter writes into NativeData at NativeDataOffset, and its return value
            // becomes the length.
            column.NativeDataLength = OracleUtility.ConvertRowidSegmentsToBase64Ascii(uSegment1, uSegment2, uSegment3, uSegment4, column.NativeData, column.NativeDataOffset);
        }
    }

    sealed class OracleROWIDAccessorOAll8_92 : OracleROWIDAccessor
    {
        private OracleROWIDAccessorOAll8_92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            // Nothing follows the ROWID fields in this variant, so the base's result stands
            // unchanged.
            base.ReadColumnValue(column, reader);
        }

        internal static OracleAccessor SingletonInstance = new OracleROWIDAccessorOAll8_92();
    }

    sealed class OracleROWIDAccessorOAll8_Before92 : OracleROWIDAccessor
    {
        private OracleROWIDAccessorOAll8_Before92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            base.ReadColumnValue(column, reader);

            short ind = reader.readSB2();
            // A nonzero indicator overrides the converted length, and the ASCII already written
            // stays in NativeData.
            if (ind != 0)
            {
                column.NativeDataLength = Int32.MaxValue;
            }

            reader.skipSB4(); // column length returned from server
        }

        internal static OracleAccessor SingletonInstance = new OracleROWIDAccessorOAll8_Before92();
    }

    sealed class OracleROWIDAccessorOAll7 : OracleROWIDAccessor
    {
        private OracleROWIDAccessorOAll7()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            base.ReadColumnValue(column, reader);

            short ind = reader.readSB2();
            if (ind != 0)
            {
                column.NativeDataLength = Int32.MaxValue;
            }
        }

        internal static OracleAccessor SingletonInstance = new OracleROWIDAccessorOAll7();
    }

    sealed class OracleLongAccessorOAll8_92 : OracleAccessor
    {
        private OracleLongAccessorOAll8_92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            // The array that readCLR returns replaces the column's NativeData reference, so
            // NativeDataOffset and DefineMaxLength play no part for LONG values, and the length is
            // simply that array's length.
            column.NativeData = reader.readCLR(4000);
            column.NativeDataLength = column.NativeData.Length;

            // the server sends the return code for long as 2 bytes ie return code
            // and the remaining bytes ie retval which is 0 for null values
            reader.readSB2(); // OCI return code not used
            reader.readSB2();

            // As in the other _92 readers, an empty value is the null signal here; neither SB2
            // read above is consulted.
            if (column.NativeDataLength == 0)
                column.NativeDataLength = Int32.MaxValue;
        }

        internal static OracleAccessor SingletonInstance = new OracleLongAccessorOAll8_92();
    }

    sealed class OracleLongAccessorOAll8_Before92 : OracleAccessor
    {
        private OracleLongAccessorOAll8_Before92()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            column.NativeData = reader.readCLR(4000);
            column.NativeDataLength = column.NativeData.Length;

            short ind = reader.readSB2();
            // The indicator, not the length, decides null in this variant, so an empty value with
            // a zero indicator keeps length 0.
            if (ind != 0)
            {
                column.NativeDataLength = Int32.MaxValue;
            }

            reader.skipSB4(); // column length returned from server
        }

        internal static OracleAccessor SingletonInstance = new OracleLongAccessorOAll8_Before92();
    }

    sealed class OracleLongAccessorOAll7 : OracleAccessor
    {
        private OracleLongAccessorOAll7()
        {
        }

        internal override void ReadColumnValue(OracleColumn column, OracleDataProvider reader)
        {
            column.NativeData = reader.readCLR(4000);
            column.NativeDataLength = column.NativeData.Length;

            short ind = reader.readSB2();
            if (ind != 0)
            {
                column.NativeDataLength = Int32.MaxValue;
            }
        }

        internal static OracleAccessor SingletonInstance = new OracleLongAccessorOAll7();
    }
}
