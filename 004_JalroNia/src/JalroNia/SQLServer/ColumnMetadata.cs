/*
 * Holds the destination table's column descriptions as parallel arrays indexed by destination
 * column position, built once per copy from the server's result-set columns. ReadDestination in
 * SQLServerBulkCopy creates it. BuildInsertBulkCommand, WriteMetadata, WriteColumnType and
 * WriteColumnValue then read it through the per-column getters. Every column carries the same
 * collation bytes. Each column's ordinal entry names the source column that feeds it; -1 means the
 * column is left out of INSERT BULK, the metadata token and every row.
 */
namespace JalroNia.SQLServer
{
    using MiviTra.Common;

    internal sealed class ColumnMetadata
    {
        private string[] columnNames;
        private string[] typeNames;
        private SQLServerDbType[] dbTypes;
        private string[] collationNames;
        private byte[][] collations;
        private System.Text.Encoding[] encodings;
        /// <summary>
        /// ColumnSize as the server reported it. For NChar and NVarChar this is a character count,
        /// which WriteColumnType doubles into bytes.
        /// </summary>
        private int[] maxLengths;
        private int[] scales;
        private int[] precisions;
        /// <summary>
        /// Taken from each column's encoding and narrowed to 16 bits.
        /// </summary>
        private ushort[] codePages;
        private int columnCount;
        /// <summary>
        /// The caller's array itself is kept. Entry i is the source ordinal for destination column
        /// i, or -1.
        /// </summary>
        private int[] ordinals;

        /// <summary>
        /// The destination's columns as the server described them, with the session collation and
        /// the source column that feeds each (-1: not sent).
        /// </summary>
        internal ColumnMetadata(SQLServerColumnCollection columns, byte[] collation, int[] sourceOrdinals)
        {
            this.columnCount = columns.Count;
            this.columnNames = new string[columnCount];
            this.typeNames = new string[columnCount];
            this.dbTypes = new SQLServerDbType[columnCount];
            this.collationNames = new string[columnCount];
            this.collations = new byte[columnCount][];
            this.encodings = new System.Text.Encoding[columnCount];
            this.maxLengths = new int[columnCount];
            this.scales = new int[columnCount];
            this.precisions = new int[columnCount];
            this.codePages = new ushort[columnCount];
            this.ordinals = sourceOrdinals;
            for (int i = 0; i < columnCount; i++)
            {
                SQLServerColumn column = columns[i];
                this.columnNames[i] = column.ColumnName;
                this.typeNames[i] = column.NativeTypeName;
                this.dbTypes[i] = column.ProviderType;
                // Every column refers to the one collation array passed in, not to a per-column
                // value.
                this.collations[i] = collation;
                this.encodings[i] = columns.tdsColumns[i].m_encoding;
                this.codePages[i] = (ushort)this.encodings[i].CodePage;
                this.maxLengths[i] = column.ColumnSize;
                this.precisions[i] = column.Precision;
                this.scales[i] = column.Scale;
            }
        }

        internal int ColumnCount
        {
            get
            {
                return this.columnCount;
            }
        }

        internal string GetTypeName(int column)
        {
            return this.typeNames[column];
        }

        internal string GetColumnName(int column)
        {
            return this.columnNames[column];
        }

        internal byte[] GetCollationBytes(int column)
        {
            return this.collations[column];
        }

        internal string GetCollationName(int column)
        {
            return this.collationNames[column];
        }

        internal SQLServerDbType GetDbType(int column)
        {
            return this.dbTypes[column];
        }

        internal int GetMaxLength(int column)
        {
            return this.maxLengths[column];
        }

        internal System.Text.Encoding GetEncoding(int column)
        {
            return this.encodings[column];
        }

        /// <summary>
        /// -1 means the destination column gets no value from the source; every writer loop skips
        /// such columns.
        /// </summary>
        internal int GetOrdinal(int column)
        {
            return this.ordinals[column];
        }

        internal int GetScale(int column)
        {
            return this.scales[column];
        }

        internal int GetPrecision(int column)
        {
            return this.precisions[column];
        }

        internal ushort GetCodePage(int column)
        {
            return this.codePages[column];
        }
    }
}
