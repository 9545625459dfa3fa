/*
 * Holds the result columns of a command in a fixed array, built either empty from a count or from
 * OracleColumnInfo descriptions, and exposes them by position or by name. Before fetching,
 * DefineSizes walks the columns once. It registers each one with an OALL7 function object when one
 * is given, adds up the fixed row size, flags LONG data, sizes a shared char encoding buffer and
 * sets accessors. allocateArrayFetchBuffers then lays out every column's buffer in one byte array
 * using that encoding buffer, and setCurrentRow points all columns at the same row. Name lookup
 * builds a hash on first use and keeps the case-insensitive matches it finds.
 */
using System;
using System.Collections;
using System.Globalization;
using JalroNia.Oracle.Wire;
using MiviTra.Common;
namespace JalroNia.Oracle
{
	internal sealed class OracleColumnCollection
	{
		internal const string footprint = "$Revision:   1.18  $";

        /// <summary>
        /// Every slot starts null and must be filled through the indexer setter before the columns
        /// are used.
        /// </summary>
        internal OracleColumnCollection(int columnCount) {
			m_columnArray = new OracleColumn[columnCount];
		}
		internal int Count
		{
			get
			{
				if ( m_columnArray == null ) {
					return 0;
				}
				else {
					return m_columnArray.Length;
				}
			}
		}
		internal OracleColumn[] Array
		{
			get
			{
				return m_columnArray;
			}
		}

		internal OracleColumnCollection(OracleSession session, OracleColumnInfo[] columnsInfo) {
			m_columnArray = new OracleColumn[columnsInfo.Length];
			for (int i = 0; i < columnsInfo.Length; i++) {
				OracleColumnInfo colInfo = columnsInfo[i];
				// Each column gets the shared session plus the stored type, length, precision,
				// scale, nullability and charset of its description.
				m_columnArray[ i ] = new OracleColumn(session, colInfo.NativeType, colInfo.ColumnName, colInfo.MaxLength, colInfo.Precision, colInfo.Scale, colInfo.Nullable, colInfo.CharSetId, colInfo.CharSetForm);
			}
		}

		internal OracleColumnInfo[] ColumnsInfo
		{
			get
			{
				// Builds a new array on every read, with one entry per column taken from that
				// column's ColumnInfo.
				OracleColumnInfo[] columnsInfo = new OracleColumnInfo[m_columnArray.Length];
				for (int i = 0; i < Array.Length; i++ ) {
					OracleColumn column = Array[i];
					columnsInfo[i] = column.ColumnInfo;
				}
				return columnsInfo;
			}
		}

		internal OracleColumn this[int index]
		{
			get
			{
				// Bounds are checked only on read. The setter below indexes the array directly, so
				// an out-of-range index there raises IndexOutOfRangeException.
				if ( ( index < 0 ) || ( m_columnArray == null ) || ( index >= m_columnArray.Length ) )
					throw CEM.CreateInvalidColumnIndex();
				return m_columnArray[ index ];
			}
			set
			{
				m_columnArray[ index ] = value;
			}
		}
		internal OracleColumn this[string index]
		{
			get
			{
				// IndexOf returns -1 for an unknown name, which the getter turns into the
				// invalid-column exception. The setter passes -1 to the array and fails there.
				return this[ IndexOf( index ) ];
			}
			set
			{
				this[ IndexOf( index ) ] = value;
			}
		}
		internal void allocateArrayFetchBuffers( int fetchArrayRows, byte[] data, int timeout ) {
			// Buffers are rebuilt only when the row count changes. The running position threads
			// through the columns in array order, so each column's buffer starts where the
			// previous one ended. m_fetchArrayRows starts at 0, so a first call with 0 rows
			// allocates nothing.
			if ( fetchArrayRows != m_fetchArrayRows ) {
				int position = 0;
				foreach ( OracleColumn column in Array ) {
					position = column.allocateFetchArrayBuffer( fetchArrayRows, m_encodingBuffer, data, position, timeout );
				}
				m_fetchArrayRows = fetchArrayRows;
			}
		}
		internal void setCurrentRow( int currentRow ) {
			foreach ( OracleColumn column in Array ) {
				column.CurrentRow = currentRow;
			}
		}

		internal bool IncludesKeyInfo
		{
			get
			{
				return m_includesKeyInfo;
			}
			set
			{
				m_includesKeyInfo = value;
			}
		}
		internal int DefineSizes( TTIFUN_OALL7 oall7 ) {
			int colCnt = Array.Length;
			int rowSize = 0; // accumulates the size of the result buffer
			int maxCharsNeededForEncoding = 0;
			int colNumber = 0; // used for defineCol callback
			bool setAccessor;
			// Accessors are set on the first call, or when the last setup used OAll7 and this call
			// has none. After an OAll8 setup, a later call with an oall7 object leaves the
			// accessors as they are.
			if ( m_accessorType is AccessorType.None ) {
				setAccessor = true;
			}
			else if ( m_accessorType is AccessorType.OAll7 && oall7 is null ) {
				setAccessor = true;
			}
			else
				setAccessor = false;
			bool useOAll7 = ( oall7 is null ) ? false : true;
			foreach ( OracleColumn column in Array ) {
				if ( oall7 != null ) {
					// The column numbers passed to defineCol are 1-based, in array order.
					colNumber++;
					oall7.defineCol( colNumber, column.DefineType, column.DefinePrecision, column.DefineScale, column.DefineMaxLength, column.DefineCharSetId, column.DefineCharSetForm );
				}
				OracleDbType providerType = column.ProviderType;
				// LONG and LONG RAW are left out of the row size and the encoding need, and they
				// set a flag that never clears. For example, columns with define lengths 10 and 22
				// plus one LONG give rowSize 32 and ContainsLongData true.
				if ( providerType == OracleDbType.Long || providerType == OracleDbType.LongRaw ) {
					m_containsLongData = true;
				}
				else {
					rowSize += column.DefineMaxLength;
					maxCharsNeededForEncoding = Math.Max(maxCharsNeededForEncoding,column.MaxCharsNeededForEncoding);
				}
				if ( setAccessor ) {
					column.SetAccessor( useOAll7 );
				}
			}
			m_accessorType = useOAll7 ? AccessorType.OAll7 : AccessorType.OAll8;
			// The buffer is replaced only when some column needs characters; otherwise any earlier
			// buffer, or null, is kept.
			if ( maxCharsNeededForEncoding != 0 ) {
				m_encodingBuffer = new char[ maxCharsNeededForEncoding ];
			}
			m_fixedRowSize = rowSize;
			return rowSize;
		}
		internal int FixedRowSize
		{
			get
			{
				return m_fixedRowSize;
			}
		}
		internal bool ContainsLongData
		{
			get
			{
				return m_containsLongData;
			}
		}
		internal int IndexOf( string columnName ) {
			if ( m_columnArray == null )
				return -1;
			// The name table is built once from the columns present at that time. If names are
			// duplicated, the hash keeps the last index, while the linear search below returns the
			// first. A null name makes Hashtable.ContainsKey throw ArgumentNullException.
			if ( m_nameHash == null ) {
				int length = m_columnArray.Length;
				m_names = new string[ length ];
				m_nameHash = new Hashtable( length );
				for ( int i = 0; i < length; i++ ) {
					m_names[ i ] = m_columnArray[ i ].ColumnName;
					m_nameHash[ m_names[ i ] ] = i;
				}
			}
			if ( m_nameHash.ContainsKey( columnName ) )
				return (int)m_nameHash[ columnName ];
			// The fallback first ignores case under the current culture, then also ignores kana
			// type and width.
			int index = linearIndexOf( columnName, CompareOptions.IgnoreCase );
			if ( index == -1 )
				index = linearIndexOf( columnName, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth );
			return index;
		}
		private int linearIndexOf( string name, CompareOptions options ) {
			int length = m_names.Length;
			CompareInfo cmpInfo = CultureInfo.CurrentCulture.CompareInfo;
			for ( int i = 0; i < length; i++ )
				if ( cmpInfo.Compare( m_names[ i ], name, options ) == 0 ) {
					// Caches the spelling that was looked up, so repeating the same lookup hits
					// the hash. A miss is not cached, and each miss scans the names twice.
					m_nameHash[ name ] = i;
					return i;
				}
			return -1;
		}
		private enum AccessorType {None, OAll7, OAll8}

		private bool m_includesKeyInfo;
        private int m_fetchArrayRows;
		private int m_fixedRowSize;
		private bool m_containsLongData;
		private char[] m_encodingBuffer;
		private AccessorType m_accessorType;

		// A storage element where it is possible to change one column without having to rebuild the whole
		// collection.
		private OracleColumn[] m_columnArray;
		private Hashtable m_nameHash;
        private string[] m_names;
	}
}
