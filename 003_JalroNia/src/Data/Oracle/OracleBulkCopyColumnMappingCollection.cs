using System;
using Database.Common;

namespace JalroNia.Oracle
{	
    using System.Collections;

    /// <summary>
    /// Holds the column mappings for one bulk copy; all entries share one mapping kind, and the
    /// list is frozen while rows are written to the server.
    /// </summary>
    public sealed class OracleBulkCopyColumnMappingCollection : CollectionBase
    {
        internal const String RevisionTag = "$Revision:   1.0.4.0  $";

        // return true if collection in sticky mode, with no modification allowed
        internal bool WriteLocked;

        // mapping type used by collection; at the start mapping type is undefined
        internal ColumnMappingType MappingKind;

        // internal constructor
        internal OracleBulkCopyColumnMappingCollection() : base()
        {}

        // add the mapping to the end of the collection and return it to the caller
        public OracleBulkCopyColumnMapping Add(OracleBulkCopyColumnMapping bulkCopyColumnMapping)
        {
            AssertWriteAccess();
            // The kind check runs before the item is stored, so a rejected mapping leaves the list
            // unchanged; but it may already have set the kind on an empty list.
            AssertMappingType(bulkCopyColumnMapping.MappingType);

            InnerList.Add(bulkCopyColumnMapping);
            return bulkCopyColumnMapping;
        }
        // add new mapping to the end of the collection
        // new instance is created with the specified parameters and returned to the caller
        public OracleBulkCopyColumnMapping Add(int sourceOrdinal, int destinationOrdinal)
        {
            // All four overloads delegate to the single Add so the lock and kind checks live in
            // one place.
            OracleBulkCopyColumnMapping bulkCopyColumnMapping = new OracleBulkCopyColumnMapping(sourceOrdinal, destinationOrdinal);

            return Add(bulkCopyColumnMapping);
        }

        // add new mapping to the end of the collection
        // new instance is created with the specified parameters and returned to the caller
        public OracleBulkCopyColumnMapping Add(int sourceOrdinal, String destinationColumn)
        {
            OracleBulkCopyColumnMapping bulkCopyColumnMapping = new OracleBulkCopyColumnMapping(sourceOrdinal, destinationColumn);

            return Add(bulkCopyColumnMapping);
        }

        // add new mapping to the end of the collection
        // new instance is created with the specified parameters and returned to the caller
        public OracleBulkCopyColumnMapping Add(String sourceColumn, int destinationOrdinal)
        {
            OracleBulkCopyColumnMapping bulkCopyColumnMapping = new OracleBulkCopyColumnMapping(sourceColumn, destinationOrdinal);

            return Add(bulkCopyColumnMapping);
        }
        
        // add new mapping to the end of the collection
        // new instance is created with the specified parameters and returned to the caller
        public OracleBulkCopyColumnMapping Add(String sourceColumn, String destinationColumn)
        {
            OracleBulkCopyColumnMapping bulkCopyColumnMapping = new OracleBulkCopyColumnMapping(sourceColumn, destinationColumn);

            return Add(bulkCopyColumnMapping);
        }

        // removes all items from the collection
        public new void Clear()
        {
            AssertWriteAccess();

            base.Clear();

            // Resetting the kind lets the next mapping choose a new one; without it an emptied
            // list would still refuse the other kind.
            MappingKind = ColumnMappingType.Undefined;
        }

        // indicates whether the mapping is present in the collection
        public bool Contains(OracleBulkCopyColumnMapping value)
        {
            // Uses IndexOf on the inner list, so matching follows the mapping's own equality.
            return (-1 != InnerList.IndexOf(value));
        }
        
        // copy items of the collection to a provided array
        public void CopyTo(OracleBulkCopyColumnMapping[] array, int index)
        {
            InnerList.CopyTo(array, index);
        }
        
        // returns zero-based index of the mapping item, or -1 if the mapping is not found
        public int IndexOf(OracleBulkCopyColumnMapping value)
        {
            return InnerList.IndexOf(value);
        }
        
        // inserts a new mapping at the specified position
        public void Insert(int index, OracleBulkCopyColumnMapping value)
        {
            AssertWriteAccess();
            AssertMappingType(value.MappingType);

            InnerList.Insert(index, value);
        }
        
        // removes the mapping from the collection
        public void Remove(OracleBulkCopyColumnMapping value)
        {
            AssertWriteAccess();

            InnerList.Remove(value);

            // The kind is reset only once the last item is gone; removing a value not in the list
            // leaves count and kind as they were.
            if (0 == InnerList.Count)
            {
                MappingKind = ColumnMappingType.Undefined;
            }
        }
        
        // removes the mapping which has specified location within the collection
        public new void RemoveAt(int index)
        {
            AssertWriteAccess();

            base.RemoveAt(index);

            if (0 == InnerList.Count)
            {
                MappingKind = ColumnMappingType.Undefined;
            }
        }

        // item property to return a mapping at a specified position
        public new OracleBulkCopyColumnMapping this[int index]
        {
            get
            {
                // The cast cannot fail for items added through this class, since every insert path
                // takes a typed mapping.
                return (OracleBulkCopyColumnMapping)(List[index]);
            }
        }

        /// <summary>
        /// Runs before any change so a locked list is never partly modified.
        /// </summary>
        private void AssertWriteAccess()
        {
            if (WriteLocked)
            {
                throw ExceptionFactory.CreateBulkCopyInProgressChangesProhibited();
            }
        }
        
        /// <summary>
        /// The first mapping added fixes the kind for the whole list; later mappings of another
        /// kind are rejected, so name and position mappings never mix.
        /// </summary>
        private void AssertMappingType(ColumnMappingType newMappingType)
        {
            // sanity, must be something there
            if (ColumnMappingType.Undefined == newMappingType)
            {
                throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();
            }

            // first mapping of the collection (undefined) determines the type
            if (ColumnMappingType.Undefined == MappingKind)
            {
                MappingKind = newMappingType;
            }
            // otherwise current type must match the new mapping type
            else if (MappingKind != newMappingType)
            {
                throw ExceptionFactory.CreateBulkCopyNonUniformColumnMapping();
            }

            // otherwise type is already set and new item matches previously set type
        }

        /// <summary>
        /// While set, every Add, Insert, Remove, RemoveAt and Clear throws; reads such as Contains,
        /// IndexOf and the indexer still work.
        /// </summary>
        internal bool WritingToServer
        {
            set
            {
                WriteLocked = value;
            }
        }
    }
}
