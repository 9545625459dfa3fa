using Database.Common;

namespace JalroNia.Oracle
{
	// class to map columns in the source to columns in the destination.
	/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/category[@name="Class"]/*' />
	public sealed class OracleBulkCopyColumnMapping 
	{
		internal const string RevisionTag = "$Revision:   1.0.4.0  $";
		private string destinationColumn;
		private int destinationOrdinal; 
		private string sourceColumn;
		private int sourceOrdinal;
		private ColumnMappingType mappingType;
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/OracleBulkCopyColumnMapping/ctor/*' />
		public OracleBulkCopyColumnMapping() 
		{
			sourceOrdinal = -1;
			destinationOrdinal = -1;
			mappingType = ColumnMappingType.Undefined;
		}
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/OracleBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public OracleBulkCopyColumnMapping(int sourceOrdinal, int destinationOrdinal) 
		{
			SourceOrdinal = sourceOrdinal;
			DestinationOrdinal = destinationOrdinal;
			mappingType = ColumnMappingType.ByOrdinals;
		}
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/OracleBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public OracleBulkCopyColumnMapping(int sourceOrdinal, string destinationColumn) 
		{
			SourceOrdinal = sourceOrdinal;
			DestinationColumn = destinationColumn;
			mappingType = ColumnMappingType.DesByName;
		}

		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/OracleBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public OracleBulkCopyColumnMapping(string sourceColumn, int destinationOrdinal) 
		{
			SourceColumn = sourceColumn;
			DestinationOrdinal = destinationOrdinal;
			mappingType = ColumnMappingType.SrcByName;
		}
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/OracleBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public OracleBulkCopyColumnMapping(string sourceColumn, string destinationColumn) 
		{
			SourceColumn = sourceColumn;
			DestinationColumn = destinationColumn;
			mappingType = ColumnMappingType.ByNames;
		}
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
		public string DestinationColumn 
		{
			get 
			{
				if (null != destinationColumn) 
				{
					return destinationColumn;
				}
				return string.Empty;
			}
			set 
			{
				destinationOrdinal = -1;
				destinationColumn = value;
			}
		}		
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
		public int DestinationOrdinal 
		{
			get 
			{
				return destinationOrdinal;
			}
			set 
			{
				// Negative ordinals are rejected; -1 is reserved internally to mean that a name is
				// used instead.
				if (value < 0) 
				{
					throw ExceptionFactory.CreateIndexOutOfRange();
				}

				destinationColumn = null;
				destinationOrdinal = value;
			}
		}		
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
		public string SourceColumn 
		{
			get 
			{
				if (null != sourceColumn) 
				{
					return sourceColumn;
				}
				return string.Empty;
			}
			set 
			{
				sourceOrdinal = -1;
				sourceColumn = value;
			}
		}		
	
		/// <include file='docs/OracleBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
		public int SourceOrdinal 
		{
			get 
			{
				return sourceOrdinal;
			}
			set 
			{
				if (value < 0) 
				{
					throw  ExceptionFactory.CreateIndexOutOfRange();
				}
				
				sourceColumn = null;
				sourceOrdinal = value;
			}
		}		

		internal ColumnMappingType MappingType 
		{
			// A mapping built with the default constructor gets its type worked out on first read
			// from whichever side values are set, and keeps it after that; it stays Mode0 if
			// either side is still unset.
			get 
			{
				if (ColumnMappingType.Undefined == mappingType) 
				{
					// set the type if its not already set
					if (-1 != sourceOrdinal) 
					{
						if (-1 != destinationOrdinal) 
						{
							mappingType = ColumnMappingType.ByOrdinals;
						}
						else if (!ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) 
						{
							mappingType = ColumnMappingType.DesByName;
						}
					}
					else if (!ExceptionFactory.IsNullOrEmptyString(SourceColumn)) 
					{
						if (-1 != destinationOrdinal) 
						{
							mappingType = ColumnMappingType.SrcByName;
						}
						else if (!ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) 
						{
							mappingType = ColumnMappingType.ByNames;
						}
					}
				}
				
				return mappingType;
			}
		}
	}
}
