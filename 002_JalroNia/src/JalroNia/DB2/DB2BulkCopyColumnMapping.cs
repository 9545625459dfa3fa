/*
 * Pairs one source column with one destination column, naming each side either by zero-based
 * ordinal or by name. Setting one form of a side clears the other form, an ordinal of -1 meaning
 * unset. MappingType reports which of the four combinations is in use; constructors with arguments
 * fix it, and the parameterless one lets the getter infer it.
 */
using System;
using Database.Common;

namespace JalroNia.DB2 {
public sealed class DB2BulkCopyColumnMapping {
        internal const string RevisionTag = "$Revision:   1.0.5.0  $";

        private string destinationColumn;
        private int destinationOrdinal;
        private string sourceColumn;
        private int sourceOrdinal;
        /// <summary>
        /// Stage0 means not yet classified. The constructors set Stage1 for ordinal to ordinal,
        /// Stage2 for name to ordinal, Stage3 for ordinal to name and Stage4 for name to name.
        /// </summary>
        private ProcessStage mappingType;

        //*********************
        //***** Init ***********
        //*********************
        public DB2BulkCopyColumnMapping() {
                // -1 on both sides means no ordinal has been set.
                sourceOrdinal = -1;
                destinationOrdinal = -1;
                mappingType = ProcessStage.Stage0;
        }
        public DB2BulkCopyColumnMapping(int sourceOrdinal, int destinationOrdinal) {
                // These constructors go through the property setters, so a negative ordinal throws
                // and the opposite form of each side is cleared.
                SourceOrdinal = sourceOrdinal;
                DestinationOrdinal = destinationOrdinal;
                mappingType = ProcessStage.Stage1;
        }
        public DB2BulkCopyColumnMapping(int sourceOrdinal, string destinationColumn) {
                SourceOrdinal = sourceOrdinal;
                DestinationColumn = destinationColumn;
                mappingType = ProcessStage.Stage3;
        }
        public DB2BulkCopyColumnMapping(string sourceColumn, int destinationOrdinal) {
                SourceColumn = sourceColumn;
                DestinationOrdinal = destinationOrdinal;
                mappingType = ProcessStage.Stage2;
        }
        public DB2BulkCopyColumnMapping(string sourceColumn, string destinationColumn) {
                SourceColumn = sourceColumn;
                DestinationColumn = destinationColumn;
                mappingType = ProcessStage.Stage4;
        }

        //*********************
        //***** Properties *****
        //*********************
        public string DestinationColumn {
                // A null name reads as an empty string, so callers never get null back.
                get { return (destinationColumn != null) ? destinationColumn : String.Empty; }
                // Assigning a name, even null, marks the ordinal for this side as unset.
                set { destinationOrdinal = -1; destinationColumn = value; }
        }
        public int DestinationOrdinal {
                get { return destinationOrdinal; }
                set {
                        // Ordinals must be zero or greater; a valid ordinal replaces any name for
                        // this side.
                        if (value < 0) throw ExceptionFactory.CreateArgumentOutOfRange();
                        destinationColumn = null; destinationOrdinal = value;
                }
        }
        public string SourceColumn {
                get { return (sourceColumn != null) ? sourceColumn : String.Empty; }
                set { sourceOrdinal = -1; sourceColumn = value; }
        }
        public int SourceOrdinal  {
                get { return sourceOrdinal; }
                set {
                        if (value < 0) throw ExceptionFactory.CreateArgumentOutOfRange();
                        sourceColumn = null; sourceOrdinal = value;
                }
        }

        /// <summary>
        /// Only a Stage0 mapping is classified here: a source ordinal is checked before a source
        /// name, and the result is stored. For example, SourceColumn "Id" with DestinationOrdinal 2
        /// gives Stage2. If either side is still unset, it stays Stage0 and is checked again next
        /// time. A stored stage is not changed by later property assignments.
        /// </summary>
        internal ProcessStage MappingType {
                get {
                        if (mappingType == ProcessStage.Stage0) {
                                if (sourceOrdinal != -1) {
                                        if (destinationOrdinal != -1) {
                                                mappingType = ProcessStage.Stage1;
                                        } else if (! ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) {
                                                mappingType = ProcessStage.Stage3;
                                        }
                                } else if (! ExceptionFactory.IsNullOrEmptyString(SourceColumn)) {
                                        if (destinationOrdinal != -1) {
                                                mappingType = ProcessStage.Stage2;
                                        } else if (! ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) {
                                                mappingType = ProcessStage.Stage4;
                                        }
                                }
                        }
                        return mappingType;
                }
        }
}
}
