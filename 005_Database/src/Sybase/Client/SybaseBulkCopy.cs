/*
 * Copies rows from a data reader, a DataRow array or a DataTable into a destination table over a
 * SybaseConnection. Each WriteToServer overload checks its argument and the connection, wraps its
 * source in a DataSourceBase and flags the column mappings as in use. It then calls load while
 * holding a lock on the connection's session, and if load fails and the connection's recheck
 * accepts the failure, load is tried once more. WriteRow encodes one row: fixed-width columns
 * inline, large columns in a trailing section with a descriptor, and text and image values after
 * that, all sized from a ColumnMetadata. Progress is reported through the SybaseRowsCopied event,
 * whose Abort flag is read back.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;

using Database.Common;
using MiviTra.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Class"]/*' />
	public sealed partial class SybaseBulkCopy : IDisposable
	{
		internal const string RevisionTag = "$Revision:   1.13.3.1  $";

		/// <summary>
		/// Type codes compared with ColumnMetadata.GetTypeCode in WriteRow to decide which large
		/// columns get their data written after the row.
		/// </summary>
		private const byte TdsImage = 34;
		private const byte TdsText = 35;
		private const byte TdsUniText = 174;

		SybaseConnection conn;
		SybaseBulkCopyColumnMappingCollection colMappings;
		SybaseBulkCopyOptions options;
		int batchSize;
		SybaseTransaction transaction;
		string destinationTable;
		int notifyAfter;

		/// <summary>
		/// In seconds; used as the command timeout in ClearTable and as the receive timeout while
		/// the server's response is read.
		/// </summary>
		int timeout = 60;
		/// <summary>
		/// True only when this object created the connection from a string; only then does it open
		/// and dispose that connection.
		/// </summary>
		bool connOwner;
		SybaseRowsCopiedEventHandler rowsCopiedEvent;
		/// <summary>
		/// Filled by WriteRow with one converted value per destination column, so it must have at
		/// least as many slots as the destination has columns.
		/// </summary>
		object[] loadRow;
		int rowsCopied;

        private byte[] decimalBuffer = new byte[12];
		private TdsReader.DecimalBytes decimalBytes = new TdsReader.DecimalBytes();
		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Constructor"]/*' />
		public SybaseBulkCopy (
			SybaseConnection connection)
		{
			if (connection == null) 
			{
				throw ExceptionFactory.CreateArgumentNullWithMessage("connection");
			}
		
			conn = connection;
			colMappings = new SybaseBulkCopyColumnMappingCollection();
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Constructor"]/*' />
		public SybaseBulkCopy (
			SybaseConnection connection,
			SybaseBulkCopyOptions copyOptions) : this(connection)
		{
			this.options = copyOptions;
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Constructor"]/*' />
		public SybaseBulkCopy (
			string connectionString) : this(new SybaseConnection(connectionString))
		{
			if (connectionString == null) 
			{
				throw ExceptionFactory.CreateArgumentNullWithMessage("connectionString");
			}
			
			conn = new SybaseConnection(connectionString);
			connOwner = true;

			colMappings = new SybaseBulkCopyColumnMappingCollection();
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Constructor"]/*' />
		public SybaseBulkCopy (
			string connectionString,
			SybaseBulkCopyOptions copyOptions) : this(connectionString)
		{
			this.options = copyOptions;
		}

		/// <summary>
		/// Disposes the connection only if this object owns it and it is open. The reference is
		/// dropped either way, so later WriteToServer calls fail in ValidateConnection.
		/// </summary>
		private void Close(bool disposing)
		{
			if (disposing) 
			{
				if (conn != null) 
				{
					if (connOwner) 
					{
						if (conn.State == ConnectionState.Open) 
						{
							conn.Dispose();
						}
					}
					conn = null;
				}
			}
		}

		void IDisposable.Dispose()
		{
			Close(true);
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Method"]/*' />
		public void Close()
		{
			Close(true);
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Event"]/*' />
		public event SybaseRowsCopiedEventHandler SybaseRowsCopied
		{
			add 
			{
				rowsCopiedEvent += value;
			}
			remove 
			{
				rowsCopiedEvent -= value;
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Method"]/*' />
		public void WriteToServer(IDataReader reader)
		{
			// The trace cookie stays 0 when tracing is off, so the finally block closes only a
			// trace that was opened.
			int cookie = 0;
		
			if (TraceLogger.Level > 0) 
			{
				object[] objs = { reader };
				cookie= TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, objs);
			}

			try 
			{
				if (reader == null) 
				{
					throw ExceptionFactory.CreateArgumentNullWithMessage("reader");
				}
			
				this.ValidateConnection();
			
				CommonColumnCode schema = DataUtilities.DetectReaderKind(reader);
				// Set before loading and cleared in the finally block, even when loading fails.
				colMappings.WritingToServer = true;
						
                DataSourceBase drd = new DataReaderSource(reader, schema);
				TdsConnection dbTds = conn.Session;
				// Serializes this copy with any other code that locks the same session object.
				lock(dbTds) 
				{	
					try 
					{
						this.load(drd);						
					}
					catch (SybaseException ex) 
					{
						// Only one retry is made. If recheckConnection accepts the first failure,
						// load runs again, and a second failure is passed to
						// HandleConnectionFailure and rethrown; otherwise the first exception is
						// rethrown unchanged.
						if (conn.recheckConnection(ex)) 
						{
							try 
							{
								this.load(drd);
							}
							catch (SybaseException ex2) 
							{
								conn.HandleConnectionFailure(ex2);
								throw;
							}
						}
						else 
						{
							throw;
						}
					}
					finally 
					{
						// Runs after the first attempt and after any retry, whether they succeed
						// or throw.
						drd.CheckLicense();
					}
				}			
			}
			finally
			{
				colMappings.WritingToServer = false;
				if (cookie != 0) 
				{
					TraceLogger.TraceExit("BulkCopy::WriteToServer", 0, cookie, this);
				}
			}
		}	
		
		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Method"]/*' />
		public void WriteToServer(DataRow[] rows)
		{
			int cookie = 0;

			if (TraceLogger.Level > 0) 
			{
				cookie= TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, rows);
			}

			try 
			{
			
				if (rows == null) 
				{
					throw ExceptionFactory.CreateArgumentNullWithMessage("rows");
				}

				// An empty array returns without touching the connection or the mappings flag.
				if (rows.Length > 0) 
				{
					this.ValidateConnection();
					colMappings.WritingToServer = true;
				
					DataSourceBase drd = new DataRowArraySource(rows);
					TdsConnection dbTds = conn.Session;
					lock(dbTds)
					{
						try 
						{
							this.load(drd);
						}
						catch (SybaseException ex) 
						{
							if (conn.recheckConnection(ex)) 
							{
								try 
								{
									this.load(drd);
								}
								catch (SybaseException ex2) 
								{
									conn.HandleConnectionFailure(ex2);
									throw;
								}
							}
							else 
							{
								throw;
							}
						}
						finally 
						{
							drd.CheckLicense();
						}
					}
				}
			}
			finally
			{
				colMappings.WritingToServer = false;
				if (cookie != 0) 
				{
					TraceLogger.TraceExit("BulkCopy::WriteToServer", 0, cookie, this);
				}
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Method"]/*' />
		public void WriteToServer(DataTable table)
		{
			// Passes the default DataRowState, whose value is zero, to the overload below.
			this.WriteToServer(table, default(DataRowState));
		}
	
		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Method"]/*' />
		public void WriteToServer(
			DataTable table, 
			DataRowState rowState)
		{
			int cookie = 0;

			if (TraceLogger.Level > 0) 
			{
				object[] objs = { table };
				cookie= TraceLogger.TraceEnter("BulkCopy::WriteToServer", this, objs);
			}

			try 
			{
				if (table == null) 
				{
					throw ExceptionFactory.CreateArgumentNullWithMessage("table");
				}
			
				this.ValidateConnection();
				colMappings.WritingToServer = true;
			
				DataSourceBase drd = new DataTableRowSource(table, rowState);
				TdsConnection dbTds = conn.Session;
				lock(dbTds)
				{
					try 
					{
						this.load(drd);
					}
					catch (SybaseException ex) 
					{
						if (conn.recheckConnection(ex)) 
						{
							try 
							{
								this.load(drd);
							}
							catch (SybaseException ex2) 
							{
								conn.HandleConnectionFailure(ex2);
								throw;
							}
						}
						else 
						{
							throw;
						}
					}
					finally 
					{
						drd.CheckLicense();
					}
				}
			}
			finally
			{
				colMappings.WritingToServer = false;
				if (cookie != 0) 
				{
					TraceLogger.TraceExit("BulkCopy::WriteToServer", 0, cookie, this);
				}
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Property"]/*' />
		public int BatchSize 
		{
			get 
			{
				return batchSize;
			}
			set 
			{
				// Only negative values are refused; zero is accepted.
				if (0 > value) 
				{
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BatchSize");
				}
				batchSize = value;
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Property"]/*' />
		public int BulkCopyTimeout 
		{
			get 
			{
				return timeout;
			}
			set 
			{
				if (0 > value) 
				{
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("BulkCopyTimeout");
				}
				timeout = value;
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Property"]/*' />
		public SybaseBulkCopyColumnMappingCollection 
			ColumnMappings
		{
			get 
			{
				return colMappings;
			}
		}

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Property"]/*' />
		public string DestinationTableName 
		{
			get 
			{
				return destinationTable;
			}
			set 
			{
				// Both null and the empty string are refused, so once set, the name used by
				// ClearTable and BuildInsertBulkCommand is never empty.
				if (value == null) 
				{
					throw ExceptionFactory.CreateArgumentNullWithMessage("DestinationTableName");
				}
				if (0 == value.Length)  
				{
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("DestinationTableName");
				}
				destinationTable = value;
			}
		}				

		/// <include file='docs/SybaseBulkCopy.xml' path='doc/category[@name="Property"]/*' />
		public int NotifyAfter 
		{
			get 
			{
				return notifyAfter;
			}
			set 
			{
				if (0 > value) 
				{
					throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("NotifyAfter");
				}
				notifyAfter = value;
			}
		}

		// Returns true if an abort is requested.
		private bool hostNotification(long rowsCopied)
		{
			// The handler is copied to a local before the null check, so a handler removed between
			// the check and the call cannot cause a null call. All subscribers share one args
			// object, so the result is whatever Abort holds after the last handler returns.
			bool abort = false;
			SybaseRowsCopiedEventHandler handler = rowsCopiedEvent;
			if (null != handler) 
			{
				SybaseRowsCopiedEventArgs rdataCopied = new SybaseRowsCopiedEventArgs(rowsCopied);
				handler(this, rdataCopied);
				abort = rdataCopied.Abort;
			}
			return abort;
		}

		private bool IsOptionSet(SybaseBulkCopyOptions option)
		{
			// True only when every bit of option is also set in options: with options A|B, asking
			// for A gives true and asking for A|C gives false. options keeps its zero default when
			// no options are passed to the constructor.
			return option == (option & options);
		}

		private string BuildInsertBulkCommand(ColumnMetadata destMd)
		{
			StringBuilder sb = new StringBuilder();
			// The table name is appended exactly as given, with no quoting.
			sb.Append("INSERT BULK ");
			sb.Append(destinationTable);
			return sb.ToString();
		}

		private void WriteRow (TdsWriter rstream, DataSourceBase drd, ColumnMetadata destMd) 
		{
			// Pre-convert the values we are about to transcribe.
			bool noStrings = true; // no non-null value found so far
			// Each value is first converted to the CLR type of its destination column, and columns
			// with no source get DBNull. noStrings stays true only when every converted value is
			// DBNull; then the length pass below is skipped and the row length stays 2.
			for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
			{
				if (destMd.GetOrdinal(destOrdinal) == -1) 
				{
					loadRow[destOrdinal] = System.DBNull.Value;
				}
				else 
				{
					SybaseDbType destType = destMd.GetDbType(destOrdinal);

					object tempValue = drd.GetValue(destMd.GetOrdinal(destOrdinal));
					loadRow[destOrdinal] = convert(tempValue, GetClrType(destType));
					if (loadRow[destOrdinal] != System.DBNull.Value) 
					{
						noStrings = false;
					}
				}
			}
			// The row length starts at 2. Each column with positive size adds its metadata length,
			// and each other column is counted as a large column instead.
			int txlen = 2;
			int lobCount = 0;

			// Compute the length of the row
			if (!noStrings) 
			{
				for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
				{
					int width = destMd.GetSize(destOrdinal);

					if (width > 0) 
					{
						txlen += destMd.GetLength(destOrdinal);
					}
					else   // LOB, no need to insert in row data
					{
						lobCount += 1;
					}
				}
			}

			byte[] blobDesc = null;
			int[] blobIndex = null, blobSizes = null, blobRowRefs = null;
			// Large columns follow the fixed data and a two-byte length. Each one records its
			// offset in the row, and txlen grows by the size GetBlobSize reports. Example: one
			// fixed column of length 4 and one 10-byte large column give txlen 6, then 8, so the
			// large column's offset is 8 and txlen becomes 18.
			if (lobCount != 0) 
			{
				blobIndex = new int[lobCount];
				blobSizes = new int[lobCount];
				blobRowRefs = new int[lobCount];
				txlen += 2;

				int size = 0;
				lobCount = 0;
				for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
				{
					if (destMd.GetSize(destOrdinal) < 0) // LOB, no need to insert in row data
					{
						blobIndex[lobCount] = destOrdinal;
						blobRowRefs[lobCount] = txlen;
						size = this.GetBlobSize(destMd, loadRow[destOrdinal], destOrdinal);
						blobSizes[lobCount] = size;

						txlen += size;
						lobCount++;
					}
				}
				// Taken before the trailing-empty adjustment, so it covers every large column.
				int totalBlobBytes = txlen;

				// Adjust lobCount if trailing lob columns have zero length.
				for (int ordinal = blobIndex.Length - 1; ordinal >= 0; ordinal--) 
				{
					if (blobSizes[ordinal] != 0)
						break;
					lobCount--;
				}

				// lobCount has been reduced by the trailing large columns whose size is zero. When
				// none remain, the two bytes added for the large-column length are taken back and
				// no descriptor is built.
				if (lobCount == 0) 
				{
					txlen -= 2;
				}
				else 
				{
					// total blob descriptor section length is...
					int totalLength = lobCount + (totalBlobBytes / 256) + 1;
					// Continuing the example: totalBlobBytes is 18, so totalLength above is 1 + 0
					// + 1 = 2, and the last large column's size of 10 is under 256, which adds one
					// byte for a total of 3.
					if (size < 256)
						totalLength += 1;

					blobDesc = new byte[totalLength];

					// Encode blob descriptor section...
					int i = totalLength - 1;
					// The section is filled from its last byte backwards: first the low byte of
					// each large column's offset, then the low byte of the total. Next comes a
					// marker holding the column's one-based position for each 256-byte boundary an
					// offset crosses, and then lobCount+1 in any bytes left. In the example the
					// bytes become 2, 18, 8, and txlen ends at 21.
					for (int ordinal = 0; ordinal < lobCount; ordinal++) 
					{
						blobDesc[i--] = (byte)(blobRowRefs[ordinal] % 256);
					}
					blobDesc[i--] = (byte)(totalBlobBytes % 256);

					// for each 256 bytes, set a marker indicating the column ordinal.
					int totalOffset = 0;
					for (int ordinal = 0; ordinal < lobCount; ordinal++) 
					{
						int rowRef = blobRowRefs[ordinal];
						int count = rowRef / 256 - totalOffset;
						totalOffset += count;
						while (count > 0) 
						{
							blobDesc[i--] = (byte)(ordinal+1);
							count--;
						}
					}

					// Fill the remainder of the blob descriptor section, if any, with terminal markers
					while (i >= 0) 
					{
						blobDesc[i--] = (byte)(lobCount+1);
					}

					txlen += totalLength;
				}
			}

			// write out row length
			rstream.WriteInt16(txlen);
			// After the row length come the count of large columns kept and a zero byte; the
			// values of columns with positive size follow in column order.
			rstream.WriteByte(lobCount);
			rstream.WriteByte(0);

			for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
			{
				if (destMd.GetSize(destOrdinal) > 0) 
				{
					store(rstream, destMd, loadRow[destOrdinal], destOrdinal);
				}
			}

			if (lobCount != 0) 
			{
				// The large-column part repeats the row length, then writes the non-null values of
				// columns with negative size, then the descriptor bytes.
				rstream.WriteInt16(txlen);
				for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
				{
					if (destMd.GetSize(destOrdinal) < 0 && loadRow[destOrdinal] != System.DBNull.Value) 
					{
						store(rstream, destMd, loadRow[destOrdinal], destOrdinal);
					}
				}
				// Write blob descriptor section into row
				rstream.WriteBytes(blobDesc);
			}

			int columnsPosted = 0;
			// Every large column advances columnsPosted, so it stays that column's position among
			// the large columns and indexes blobRowRefs. Only non-null text, unicode text and
			// image values get a record here: a zero short, the type code, the size byte and the
			// row offset, then image bytes after a four-byte length, or text written through
			// WriteString, with unicode text in big-endian form.
			for (int destOrdinal = 0; destOrdinal < destMd.Columns; destOrdinal++) 
			{
				if (destMd.GetSize(destOrdinal) < 0) 
				{
					byte destType = destMd.GetTypeCode(destOrdinal);
				
					if (destType != TdsImage &&
						destType != TdsText &&
						destType != TdsUniText) 
					{
						columnsPosted += 1;
					}
					else if (loadRow[destOrdinal] == System.DBNull.Value) 
					{
						columnsPosted += 1;
					}
					else
					{
						rstream.WriteInt16(0);	// Not a NULL
						rstream.WriteByte(destType);
						rstream.WriteByte(destMd.GetSize(destOrdinal));
						rstream.WriteInt16(blobRowRefs[columnsPosted++]);

						byte typeCopy = destType;
						switch (typeCopy) 
						{
							case TdsImage:
								rstream.WriteInt32(((byte[])loadRow[destOrdinal]).Length);
								rstream.WriteBytes((byte[])loadRow[destOrdinal]);
								break;
							case TdsText:
								rstream.WriteString((string)loadRow[destOrdinal], 4);
								break;
							case TdsUniText:
								rstream.WriteString((string)loadRow[destOrdinal], 4, Encoding.BigEndianUnicode);
								break;
							default:
								break;
						}
					}
				}
			}
		}

		/*
		 *  SybaseBulkCopy helper functions
		 */

		private void ValidateConnection()
		{
			// Checks run in this order: the connection must exist, an owned connection is opened
			// if it is not already open, and a set transaction must belong to this connection.
			if (conn == null) 
            {
                throw ExceptionFactory.CreateBadConnection();
            }

			if (connOwner && ConnectionState.Open != conn.State)
            {
                conn.Open();
            }
		
			if (transaction != null && conn != transaction.Connection)
            {
                throw ExceptionFactory.CreateTransactionConnectionMismatch();
            }
		}

		private object convert(object value, Type t)
		{
			// DBNull, and values already of the target type, pass through unchanged. A char array
			// bound for a string is built directly; anything else goes through Convert.ChangeType,
			// which throws when the value cannot be converted.
			if (value != System.DBNull.Value) 
			{
				Type src = value.GetType();
				if (src != t) 
				{
					if (typeof(string) == t && typeof(char[]) == src)
					{
						// faster
						value = new string((char[])value);
					} 
					else 
					{
						value = System.Convert.ChangeType(value, t);
					}
				}
			}
			return value;
		}

		decimal ScaleDecimal(decimal value, int scale)
		{
			// Multiplies by ten to the power of scale, so 1.25 with scale 2 gives 125; scale 0
			// returns the value untouched.
			return scale == 0 ? value : decimal.Multiply(value, new decimal(Math.Pow(10,scale)));
		}
		private TokenStreamParser load(JalroNia.Sybase.TdsSecurity.TdsConnection dbtds, TdsReader resultStream, TdsWriter rstream)
		{
			// The request is ended before the receive timeout is set and the response is read, and
			// the returned parser wraps that response.
			rstream.EndMessage();
			dbtds.SetReceiveTimeout(timeout);
			resultStream.ReadResponse();
			return new TokenStreamParser(dbtds, resultStream);
		}
		internal void ClearTable()
		{
			// Deletes every row of the destination table, using this object's transaction and
			// timeout; a SybaseException is rethrown as an invalid-destination error naming the
			// table.
			using (SybaseCommand cmd = conn.CreateCommand()) 
			{
				cmd.Transaction = transaction;
				cmd.CommandTimeout = timeout;

				cmd.CommandText = "DELETE FROM " + destinationTable;
				
				try 
				{
					cmd.ExecuteNonQuery();
				} 
				catch (SybaseException ex) 
				{
					throw ExceptionFactory.CreateBulkCopyInvalidDestinationWithInner(destinationTable, ex);
				}
			}
		}
	}
}
