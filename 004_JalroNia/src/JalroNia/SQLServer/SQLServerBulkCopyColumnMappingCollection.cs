/*
 * Holds the column mappings for a SQL Server bulk copy as a typed list over CollectionBase. Every
 * mapping added or inserted must share one ColumnMappingMode with the rest: the first one sets the
 * mode, and emptying the collection resets it to None. While WritingToServer is set to true, Add,
 * Insert, Remove, RemoveAt and Clear throw before touching the list.
 */
using System.Collections;
using MiviTra.Common;

namespace JalroNia.SQLServer {
    public sealed class SQLServerBulkCopyColumnMappingCollection : CollectionBase {
        internal const string RevisionMarker = "$Revision:   1.1.4.0  $";
        /// <summary>
        /// When true, CheckModifications throws, so the list can't change during a write.
        /// </summary>
        internal bool ServerWriteActive;
        /// <summary>
        /// None while the collection is empty; otherwise the mode that every entry shares.
        /// </summary>
        internal ColumnMappingMode MappingMode;

        internal SQLServerBulkCopyColumnMappingCollection() {
        }

        /// <summary>
        /// Write-only; code outside reads ServerWriteActive directly.
        /// </summary>
        internal bool
            WritingToServer {
                set { ServerWriteActive = value; }
            }

        public SQLServerBulkCopyColumnMapping
            this[int index] {
                // The cast holds for entries added through this class, since every Add and Insert
                // here takes a typed mapping.
                get { return (SQLServerBulkCopyColumnMapping) List[index]; }
            }

        public SQLServerBulkCopyColumnMapping Add(SQLServerBulkCopyColumnMapping
                                                     bulkCopyColumnMapping) {
            CheckModifications();
            // Runs before InnerList.Add, so a mapping whose mode doesn't match throws and never
            // enters the list. A null argument fails here, on the property access.
            DefineMappingType(bulkCopyColumnMapping.MappingType);
            InnerList.Add(bulkCopyColumnMapping);
            return bulkCopyColumnMapping;
        }

        public void Clear() {
            CheckModifications();
            base.Clear();
            // Reset after the list is emptied, so the next Add may set any mode.
            MappingMode = ColumnMappingMode.None;
        }

        public SQLServerBulkCopyColumnMapping Add(int sourceOrdinal,
                                                  int destinationOrdinal) {
            var m = new SQLServerBulkCopyColumnMapping(sourceOrdinal,
                                                       destinationOrdinal);
            return Add(m);
        }

        public SQLServerBulkCopyColumnMapping Add(int sourceOrdinal,
                                                  string destinationColumn) {
            var m = new SQLServerBulkCopyColumnMapping(sourceOrdinal,
                                                       destinationColumn);
            return Add(m);
        }

        public SQLServerBulkCopyColumnMapping Add(string sourceColumn,
                                                  int destinationOrdinal) {
            var m = new SQLServerBulkCopyColumnMapping(sourceColumn,
                                                       destinationOrdinal);
            return Add(m);
        }

        public SQLServerBulkCopyColumnMapping Add(string sourceColumn,
                                                  string destinationColumn) {
            var m = new SQLServerBulkCopyColumnMapping(sourceColumn,
                                                       destinationColumn);
            return Add(m);
        }

        public bool Contains(SQLServerBulkCopyColumnMapping value) {
            // ArrayList.IndexOf compares with Equals, so this finds a match by that rule.
            return !(InnerList.IndexOf(value) == -1);
        }

        public void CopyTo(SQLServerBulkCopyColumnMapping[] array, int index) {
            InnerList.CopyTo(array, index);
        }

        public int IndexOf(SQLServerBulkCopyColumnMapping value) {
            return InnerList.IndexOf(value);
        }

        public void Insert(int index, SQLServerBulkCopyColumnMapping value) {
            CheckModifications();
            DefineMappingType(value.MappingType);
            InnerList.Insert(index, value);
        }

        public void Remove(SQLServerBulkCopyColumnMapping value) {
            CheckModifications();
            InnerList.Remove(value);
            // Removing a value not in the list changes nothing. The mode resets only when the last
            // entry is gone.
            if (InnerList.Count == 0) MappingMode = ColumnMappingMode.None;
        }

        public void RemoveAt(int index) {
            CheckModifications();
            base.RemoveAt(index);
            if (InnerList.Count == 0) MappingMode = ColumnMappingMode.None;
        }

        void CheckModifications() {
            if (ServerWriteActive) throw CEM.CreateBulkCopyInProgressChangesProhibited();
        }

        void DefineMappingType(ColumnMappingMode mappingType) {
            // A mapping with no mode is rejected outright.
            if (mappingType == ColumnMappingMode.None)
                throw CEM.CreateBulkCopyUndefinedColumnMapping();
            // For example, if the list holds mappings of mode A, adding a mode B mapping throws.
            // After every entry is removed, the mode is None again, so B is then accepted.
            if (MappingMode == ColumnMappingMode.None)
                MappingMode = mappingType;
            else if (MappingMode != mappingType)
                throw CEM.CreateBulkCopyNonUniformColumnMapping();
        }
    }
}
