/*
 * Holds one result-set column's descriptor fields and its fetched value, and turns that value into
 * what a data reader asks for. Most calls branch on ColumnDb2DbType. Blob, Clob and DbClob values
 * are lob objects kept in dataObj and are read through those objects; a locator-based Blob or Clob
 * makes a server round trip on its first access. Other types are returned as stored or handed to
 * the CommonColumn base. A null reference and DBNull both count as SQL NULL.
 */
using System;
using System.Text;
using MiviTra.Utility;
using MiviTra.Common;
using SQLState = MiviTra.Common.CommonConstants.SQLState;
using JalroNia.DB2.DRDA;


namespace JalroNia.DB2 
{
	/// <summary> 
	///	DB2Column is an object that represents one column in a result set
	/// It contains all information about this column including column descriptor
	/// information from the server and the data value for this column. The column
	/// descriptor information is used internally.
	/// </summary>
	internal class DB2Column : CommonColumn
	{
		internal const string footprint = "$Revision:   1.10  $";

		internal int fdocaLen;
		internal int fdocaScale;
		internal DRDAType fdocaType;
		internal int ColumnCCSID;
		internal DB2Type ColumnDb2Type;
		internal DB2DbType ColumnDb2DbType;
		internal string ColumnLabel;
		internal System.Text.Encoding ColumnEncoding;
		internal bool IsBinary = false;
		internal bool IsMixed = false;
		internal bool IsGraphic = false;
		/// <summary>
		/// Fetched value: a DB2BlobImpl, DB2ClobImpl or DB2DbClobImpl for the matching lob type,
		/// otherwise the value itself; null and DBNull both mean NULL.
		/// </summary>
		internal object dataObj = null;

		internal byte[] longDataBuffer = null;
		internal int lobLength;

		internal bool hasExtendedData = false;
		internal bool readExtendedData = false;

		internal DB2Column ()
		{
		}

		internal override object getData()
		{
			object oData = null;

			// NULL returns early, so the lob casts below only ever see a non-null object.
			if (dataObj == null || dataObj == System.DBNull.Value)
				return System.DBNull.Value;

			// Lob objects resolve here to bytes or a string; a Blob or Clob whose locator reads
			// back nothing yields DBNull rather than null.
			switch (ColumnDb2DbType)
			{
				case DB2DbType.Blob:
					oData = ((DB2BlobImpl)dataObj).getData();
					break;
				
				case DB2DbType.Clob:
					oData = ((DB2ClobImpl)dataObj).getData();
					break;

				case DB2DbType.DbClob:
					oData = ((DB2DbClobImpl)dataObj).getData();
					break;
				
				default:
					oData = dataObj;
					break;
			}

			return oData;
		}

		internal override string getString()
		{
			// Unlike getData, a NULL value raises InvalidCastException here instead of returning
			// DBNull.
			if (dataObj == null || dataObj == System.DBNull.Value)
			   throw CEM.CreateExceptionByType(typeof(System.InvalidCastException));	

			String oData;

			switch (ColumnDb2DbType)
			{
				case DB2DbType.Char:
				case DB2DbType.Graphic:
				case DB2DbType.LongVarChar:
				case DB2DbType.LongVarGraphic:
				case DB2DbType.VarChar:
					// Character and graphic types are expected to be stored as strings already, so
					// they are cast directly.
					oData = (String)dataObj;
					break;

				case DB2DbType.Clob:
					oData = (String)((DB2ClobImpl)dataObj).getData();
					break;

				case DB2DbType.DbClob:
					oData = (String)((DB2DbClobImpl)dataObj).getData();
					break;

				default:
					oData = base.getString();
					break;
			}

			return oData;
		}

		internal override bool isNull()
		{
			return (dataObj == null || dataObj == System.DBNull.Value);
		}

		internal override long getChars(long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			switch (ColumnDb2DbType)
			{
				case DB2DbType.Clob:
                    // The column's encoding is passed on, and a Clob falls back to the
                    // connection's server encoding when it is null; the return value is a count of
                    // chars, not bytes.
                    return ((DB2ClobImpl)dataObj).GetChars(fieldOffset, buffer, bufferOffset, length, ColumnEncoding);
				case DB2DbType.DbClob:
                    return ((DB2DbClobImpl)dataObj).GetChars(fieldOffset, buffer, bufferOffset, length, ColumnEncoding);
			}
			return base.getChars(fieldOffset, buffer, bufferOffset, length);
		}

		internal override long GetBytes(long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			switch(ColumnDb2DbType)
			{
				case DB2DbType.Blob:
					return((DB2BlobImpl)dataObj).getBytes(fieldOffset, buffer, bufferOffset, length);
			}
			return base.GetBytes(fieldOffset, buffer, bufferOffset, length);
		}

		internal override int getProviderType() 
		{
			return (int)ColumnDb2DbType;
		}

		internal virtual void setLongDataBuffer()
		{
			switch (ColumnDb2DbType)
			{
				case DB2DbType.LongVarBinary:
				case DB2DbType.LongVarChar:
				case DB2DbType.VarBinary:
				case DB2DbType.VarChar:
					break;
			}
		}

	}	
}
