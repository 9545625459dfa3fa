/*
 * Describes one pairing of a source column with a destination column, each side given either by
 * zero-based ordinal or by name. Setting a side's name resets its ordinal to -1, and setting its
 * ordinal clears its name, so only the last one set counts. ReadDestination in SQLServerBulkCopy
 * uses an ordinal when it isn't -1 and falls back to the name otherwise.
 */
namespace JalroNia.SQLServer
{
    using MiviTra.Common;

    public sealed class SQLServerBulkCopyColumnMapping
    {
        internal const string RevisionTag = "$Revision:   1.0.4.0  $";
        private string _DestinationColumn;
        private int _DestinationOrdinal;
        private string _SourceColumn;
        private int _SourceOrdinal;
        private ColumnMappingMode _MappingType;

        /// <summary>
        /// Leaves both ordinals at -1 and the mode None, so MappingType can work the mode out once
        /// the properties are set.
        /// </summary>
        public SQLServerBulkCopyColumnMapping()
        {
            this._SourceOrdinal = -1;
            this._DestinationOrdinal = -1;
            this._MappingType = ColumnMappingMode.None;
        }

        /// <summary>
        /// Each constructor with arguments goes through the property setters, so a negative ordinal
        /// throws here too. It fixes the mode at construction, and later setter calls don't change
        /// it.
        /// </summary>
        public SQLServerBulkCopyColumnMapping(int sourceOrdinal, int destinationOrdinal)
        {
            this.SourceOrdinal = sourceOrdinal;
            this.DestinationOrdinal = destinationOrdinal;
            this._MappingType = ColumnMappingMode.OrdinalToOrdinal;
        }

        public SQLServerBulkCopyColumnMapping(int sourceOrdinal, string destinationColumn)
        {
            this.SourceOrdinal = sourceOrdinal;
            this.DestinationColumn = destinationColumn;
            this._MappingType = ColumnMappingMode.OrdinalToName;
        }

        public SQLServerBulkCopyColumnMapping(string sourceColumn, int destinationOrdinal)
        {
            this.SourceColumn = sourceColumn;
            this.DestinationOrdinal = destinationOrdinal;
            this._MappingType = ColumnMappingMode.NameToOrdinal;
        }

        public SQLServerBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            this.SourceColumn = sourceColumn;
            this.DestinationColumn = destinationColumn;
            this._MappingType = ColumnMappingMode.NameToName;
        }

        public string DestinationColumn
        {
            get
            {
                // Returns an empty string, never null, when no name was set or an ordinal replaced
                // it.
                if (this._DestinationColumn != null)
                {
                    return this._DestinationColumn;
                }
                return string.Empty;
            }
            set
            {
                this._DestinationOrdinal = -1;
                this._DestinationColumn = value;
            }
        }

        public int DestinationOrdinal
        {
            get
            {
                return this._DestinationOrdinal;
            }
            set
            {
                // -1 means not set, so any negative value is rejected.
                if (value < 0)
                {
                    throw CEM.CreateIndexOutOfRange();
                }
                this._DestinationColumn = null;
                this._DestinationOrdinal = value;
            }
        }

        internal ColumnMappingMode MappingType
        {
            get
            {
                // The mode is inferred only while it is None. For example, SourceOrdinal 2 with
                // DestinationColumn "Id" gives OrdinalToName. A side with neither an ordinal nor a
                // non-empty name leaves it None, and the check runs again on the next read. Once a
                // mode is found, it is cached.
                if (this._MappingType == ColumnMappingMode.None)
                {
                    if (this._SourceOrdinal != -1)
                    {
                        if (this._DestinationOrdinal != -1)
                        {
                            this._MappingType = ColumnMappingMode.OrdinalToOrdinal;
                        }
                        else if (!CEM.IsNullOrEmptyString(this.DestinationColumn))
                        {
                            this._MappingType = ColumnMappingMode.OrdinalToName;
                        }
                    }
                    else if (!CEM.IsNullOrEmptyString(this.SourceColumn))
                    {
                        if (this._DestinationOrdinal != -1)
                        {
                            this._MappingType = ColumnMappingMode.NameToOrdinal;
                        }
                        else if (!CEM.IsNullOrEmptyString(this.DestinationColumn))
                        {
                            this._MappingType = ColumnMappingMode.NameToName;
                        }
                    }
                }
                return this._MappingType;
            }
        }

        public string SourceColumn
        {
            get
            {
                if (this._SourceColumn != null)
                {
                    return this._SourceColumn;
                }
                // Returns an empty string, never null, when no name was set or an ordinal replaced
                // it.
                return string.Empty;
            }
            set
            {
                this._SourceOrdinal = -1;
                this._SourceColumn = value;
            }
        }

        public int SourceOrdinal
        {
            get
            {
                return this._SourceOrdinal;
            }
            set
            {
                // -1 means not set, so any negative value is rejected.
                if (value < 0)
                {
                    throw CEM.CreateIndexOutOfRange();
                }
                this._SourceColumn = null;
                this._SourceOrdinal = value;
            }
        }
    }
}
