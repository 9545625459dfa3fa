/*
 * Holds the column mappings for a DB2 bulk copy and keeps every mapping in it of one mapping kind.
 * Each add or insert first refuses changes while the lock set through WritingToServer is on. It
 * then passes the mapping's MappingType to VerifyValidMapping. There, the first accepted mapping
 * fixes the collection's kind, and later mappings must match it. Clear, and removals that leave
 * the list empty, reset the kind to Stage0 so that a new kind can be chosen.
 */
using System;
using System.Collections;
using System.Data;
using Database.Common;

namespace JalroNia.DB2
{
  public sealed class DB2BulkCopyColumnMappingCollection : CollectionBase
	{
    internal const string Revision = "$Revision:   1.1.5.0  $";
    /// <summary>
    /// While true, every mutating member throws; lookups and copying stay allowed.
    /// </summary>
    internal bool writeLocked;
    /// <summary>
    /// Kind shared by all stored mappings; Stage0 while empty or unset.
    /// </summary>
    internal ProcessStage mappingType;

    public DB2BulkCopyColumnMapping Add(DB2BulkCopyColumnMapping bulkCopyColumnMapping)
    {
      CheckWritingToServer();
      // The lock is checked before the kind, so a locked collection reports the in-progress error
      // even for a mismatched mapping.
      VerifyValidMapping(bulkCopyColumnMapping.MappingType);
      InnerList.Add(bulkCopyColumnMapping);
      return bulkCopyColumnMapping;
    }

    /// <summary>
    /// Each convenience overload builds the mapping and routes through Add(mapping), so the same
    /// lock and kind checks apply.
    /// </summary>
    public DB2BulkCopyColumnMapping Add(int sourceOrdinal, int destinationOrdinal)
    {
      DB2BulkCopyColumnMapping mapping = new DB2BulkCopyColumnMapping(sourceOrdinal, destinationOrdinal);
      return Add(mapping);
    }

    public DB2BulkCopyColumnMapping Add(int sourceOrdinal, string destinationColumn)
    {
      DB2BulkCopyColumnMapping mapping = new DB2BulkCopyColumnMapping(sourceOrdinal, destinationColumn);
      return Add(mapping);
    }

    public DB2BulkCopyColumnMapping Add(string sourceColumn, int destinationOrdinal)
    {
      DB2BulkCopyColumnMapping mapping = new DB2BulkCopyColumnMapping(sourceColumn, destinationOrdinal);
      return Add(mapping);
    }

    public DB2BulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
    {
      DB2BulkCopyColumnMapping mapping = new DB2BulkCopyColumnMapping(sourceColumn, destinationColumn);
      return Add(mapping);
    }

    public new void Clear()
    {
      CheckWritingToServer();
      base.Clear();
      mappingType = ProcessStage.Stage0;  // back to unknown
    }

    public bool Contains(DB2BulkCopyColumnMapping value)
    {
      return InnerList.IndexOf(value) != -1;
    }

    public void CopyTo(DB2BulkCopyColumnMapping[] array, int index)
    {
      InnerList.CopyTo(array, index);
    }

    public int IndexOf(DB2BulkCopyColumnMapping value)
    {
      return InnerList.IndexOf(value);
    }

    public void Insert(int index, DB2BulkCopyColumnMapping value)
    {
      CheckWritingToServer();
      VerifyValidMapping(value.MappingType);
      InnerList.Insert(index, value);
    }

    public void Remove(DB2BulkCopyColumnMapping value)
    {
      CheckWritingToServer();
      InnerList.Remove(value);
      // An absent value removes nothing, yet an already empty list still resets its kind.
      if (InnerList.Count == 0)
        mappingType = ProcessStage.Stage0;  // back to unknown

    }

    public new void RemoveAt(int index)
    {
      CheckWritingToServer();
      base.RemoveAt(index);
      if (InnerList.Count == 0)
        mappingType = ProcessStage.Stage0;  // back to unknown

    }

    public DB2BulkCopyColumnMapping this[int index]
    {
      get{ return (DB2BulkCopyColumnMapping)List[index]; }
    }


    private void CheckWritingToServer()
    {
      if (writeLocked)
        throw ExceptionFactory.CreateBulkCopyInProgressChangesProhibited();
    }

    private void VerifyValidMapping(ProcessStage dataType)
    {
      // Example: with the kind at Stage0, a first mapping of kind K sets it to K; a later mapping
      // of another kind throws before anything is stored.
      if (dataType == ProcessStage.Stage0)
        throw ExceptionFactory.CreateBulkCopyUndefinedColumnMapping();

      if (mappingType == ProcessStage.Stage0)
        mappingType = dataType;
      else if (mappingType != dataType)
        throw ExceptionFactory.CreateBulkCopyNonUniformColumnMapping();
    }

    internal bool WritingToServer
    {
      set{ writeLocked = value; }
    }

  }
}
