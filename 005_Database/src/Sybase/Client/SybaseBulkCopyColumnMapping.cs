/*
 * Pairs one source column with one destination column, and each side is given either by ordinal or
 * by name. Setting one form of a side clears the other, so a side holds either an ordinal with a
 * null name or a name with ordinal -1. The name getters turn null into an empty string, and the
 * ordinal setters refuse negative values. The typed constructors fix the mapping type from their
 * argument kinds, while a mapping built with no arguments works it out on the first read of
 * MappingType.
 */
using Database.Common;
using Sybase.Client;

namespace Sybase.Client
{
	// class to map columns in the source to columns in the destination.
	/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/category[@name="Class"]/*' />
	public sealed class SybaseBulkCopyColumnMapping 
	{
		internal const string RevisionTag = "$Revision:   1.0.4.0  $";
		private string destinationColumn;
		private int destinationOrdinal; 
		private string sourceColumn;
		private int sourceOrdinal;
		private SybaseParameterMode mappingType;
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/SybaseBulkCopyColumnMapping/ctor/*' />
		public SybaseBulkCopyColumnMapping() 
		{
			// -1 marks an ordinal as unset, and Mode0 marks the mapping type as not yet
			// determined.
			sourceOrdinal = -1;
			destinationOrdinal = -1;
			mappingType = SybaseParameterMode.Mode0;
		}
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/SybaseBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public SybaseBulkCopyColumnMapping(int sourceOrdinal, int destinationOrdinal) 
		{
			// Going through the property setters applies the negative check and clears the
			// matching name.
			SourceOrdinal = sourceOrdinal;
			DestinationOrdinal = destinationOrdinal;
			mappingType = SybaseParameterMode.Mode1;
		}
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/SybaseBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public SybaseBulkCopyColumnMapping(int sourceOrdinal, string destinationColumn) 
		{
			SourceOrdinal = sourceOrdinal;
			DestinationColumn = destinationColumn;
			mappingType = SybaseParameterMode.Mode3;
		}

		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/SybaseBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public SybaseBulkCopyColumnMapping(string sourceColumn, int destinationOrdinal) 
		{
			SourceColumn = sourceColumn;
			DestinationOrdinal = destinationOrdinal;
			mappingType = SybaseParameterMode.Mode2;
		}
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/SybaseBulkCopyColumnMapping/ctor_SourceDestination/*' />
		public SybaseBulkCopyColumnMapping(string sourceColumn, string destinationColumn) 
		{
			SourceColumn = sourceColumn;
			DestinationColumn = destinationColumn;
			mappingType = SybaseParameterMode.Mode4;
		}
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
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
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
		public int DestinationOrdinal 
		{
			get 
			{
				return destinationOrdinal;
			}
			set 
			{
				if (value < 0) 
				{
					throw ExceptionFactory.CreateIndexOutOfRange();
				}

				destinationColumn = null;
				destinationOrdinal = value;
			}
		}		
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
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
	
		/// <include file='docs/SybaseBulkCopyColumnMapping.xml' path='doc/category[@name="Property"]/*' />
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

		internal SybaseParameterMode MappingType 
		{
			get 
			{
				// Resolved only while the type is Mode0, then kept; later property changes do not
				// recompute it. A source ordinal gives Mode1 with a destination ordinal or Mode3
				// with a destination name. A source name gives Mode2 with a destination ordinal or
				// Mode4 with a destination name. If either side is unset, the type stays Mode0.
				if (SybaseParameterMode.Mode0 == mappingType) 
				{
					// set the type if its not already set
					if (-1 != sourceOrdinal) 
					{
						if (-1 != destinationOrdinal) 
						{
							mappingType = SybaseParameterMode.Mode1;
						}
						else if (!ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) 
						{
							mappingType = SybaseParameterMode.Mode3;
						}
					}
					else if (!ExceptionFactory.IsNullOrEmptyString(SourceColumn)) 
					{
						if (-1 != destinationOrdinal) 
						{
							mappingType = SybaseParameterMode.Mode2;
						}
						else if (!ExceptionFactory.IsNullOrEmptyString(DestinationColumn)) 
						{
							mappingType = SybaseParameterMode.Mode4;
						}
					}
				}
				
				return mappingType;
			}
		}
	}
}
