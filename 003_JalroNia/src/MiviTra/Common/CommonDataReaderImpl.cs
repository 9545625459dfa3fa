/*
 * Provides the shared core of a forward-only data reader. It tracks whether the reader is open and
 * positioned on a row, and leaves movement and closing to subclasses through abstract hooks.
 * Column questions are answered from a CommonColumnCollection. The constructor registers the
 * reader with its connection and makes it its command's open reader; Close or Dispose undo both
 * links and clear state, after which members that check state throw. Read and NextResult apply the
 * SchemaOnly, SingleRow and SingleResult flags before calling into the subclass, and calls that
 * reach the session are serialized by locking the connection object.
 */
using System; 
using System.Data; 
using MiviTra.Common; 
using System.Globalization;
  
namespace MiviTra.Common
{ 
  /// <summary>
  /// Subclasses supply doClose, doNextResult, doRead, getRecordsAffected and getHasRows; every
  /// other member is built here on m_columns, m_rowValid, m_fOpen and m_numRowsRead.
  /// </summary>
  internal abstract class CommonDataReaderImpl 
  { 
    internal const string footprint = "$Revision:   1.15  $";

    // constants for the names of the DataTable column names holding the data for the schema table
    internal const string m_sColumnName = "ColumnName";
    internal const string m_sColumnOrdinal = "ColumnOrdinal";
    internal const string m_sColumnSize = "ColumnSize";
    internal const string m_sNumericPrecision = "NumericPrecision";
    internal const string m_sNumericScale = "NumericScale";
    internal const string m_sIsUnique = "IsUnique";
    internal const string m_sIsKey = "IsKey";
    internal const string m_sBaseServerName = "BaseServerName";
    internal const string m_sBaseCatalogName = "BaseCatalogName";
    internal const string m_sBaseColumnName = "BaseColumnName";
    internal const string m_sBaseSchemaName = "BaseSchemaName";
    internal const string m_sBaseTableName = "BaseTableName";
    internal const string m_sDataType = "DataType";
    internal const string m_sAllowDBNull = "AllowDBNull";
    internal const string m_sProviderType = "ProviderType";
    internal const string m_sIsAliased = "IsAliased";
    internal const string m_sIsExpression = "IsExpression";
    internal const string m_sIsIdentity = "IsIdentity";
    internal const string m_sIsAutoIncrement = "IsAutoIncrement";
    internal const string m_sIsRowVersion = "IsRowVersion";
    internal const string m_sIsHidden = "IsHidden";
    internal const string m_sIsLong = "IsLong";
    internal const string m_sIsReadOnly = "IsReadOnly";

    /// <summary>
    /// Cached result of GetSchemaTable for the current result set; NextResult, Close and Dispose
    /// set it to null so the next call rebuilds it from the current columns.
    /// </summary>
    protected DataTable m_schemaTable;


    /// <summary>
    /// Compares by the current culture and treats case, kana type and full/half width differences
    /// as equal, so "ABC" and "abc" compare as 0.
    /// </summary>
    private int _cultureAwareCompare(string strA, string strB)
    {
    	return CultureInfo.CurrentCulture.CompareInfo.Compare(strA, strB, CompareOptions.IgnoreKanaType | CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth);
    }
    /// <summary>
    /// Both links are made before any other use: the command records this reader as its open reader
    /// and the connection adds it to its list, and Close and Dispose later undo both. The
    /// connection and command are dereferenced here, so neither may be null.
    /// </summary>
    internal CommonDataReaderImpl(CommonConnectionImpl connection, CommonCommandImpl command,
	    CommandBehavior behavior)
    {
      m_connectionImpl = connection;
      m_commandImpl = command;
      m_behavior 	= behavior;
      command.OpenReader = this;
      connection.addReader(this);                                       //181403
    }

    protected abstract void doClose();
    protected abstract bool doNextResult();
    protected abstract bool doRead();
    protected abstract int getRecordsAffected();
    protected abstract bool getHasRows();


    /// <summary>
    /// True from construction until Close or Dispose; checkState, FieldCount, GetDataTypeName and
    /// GetFieldType test it.
    /// </summary>
    protected bool m_fOpen = true;
    protected CommonConnectionImpl m_connectionImpl = null;
    protected CommonCommandImpl m_commandImpl = null;
    /// <summary>
    /// Null means there is no column information: FieldCount then returns 0 and GetSchemaTable
    /// builds nothing.
    /// </summary>
    protected CommonColumnCollection m_columns = null;
    protected CommandBehavior m_behavior = 0;
    protected bool m_disposed = false;
    /// <summary>
    /// True only after a Read that returned true; NextResult, Close and Dispose clear it, and the
    /// value getters throw while it is false.
    /// </summary>
    protected bool m_rowValid = false;
    /// <summary>
    /// Successful Reads in the current result set. NextResult resets it to 0, and with SingleRow
    /// behavior a value of 1 stops further reading.
    /// </summary>
    private int m_numRowsRead = 0;

    internal int Depth
    {
      get
      {
        checkState();
        return 0; // No support for nested readers
      }
    }

    internal bool IsClosed
    {
      get
      {
        return !m_fOpen;
      }
    }

    internal int RecordsAffected
    {
      get
      {
	// Neither checkState nor the connection lock is used here; the subclass answers directly.
	int recordAffected = getRecordsAffected();
	return recordAffected;
      }
    }


    internal bool HasRows
    {
      								//181403
      get
      {
   	bool ret = false;
        checkState();

        // SchemaOnly never reports rows, and with SingleRow it reports false once the one allowed
        // row was read, matching what Read would then return; in every other case the subclass is
        // asked under the connection lock.
        if ((CommandBehavior.SchemaOnly & m_behavior) != 0)	//056110
	  ret = false;
	else if ((CommandBehavior.SingleRow & m_behavior) !=0 && m_numRowsRead == 1) //056110
          ret = false;
	else 
        {
 	  lock(m_connectionImpl)					//181403
          {
	  ret = getHasRows();
          }
	}
	return ret;
      }
    }

    /// <summary>
    /// When m_connectionImpl is already null (after Close or Dispose) only tracing happens.
    /// Otherwise, under the connection lock, the subclass closes first, then the reader detaches
    /// from connection and command, closes the connection when CloseConnection was requested, and
    /// clears its fields.
    /// </summary>
    internal void Close()
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::Close", this);

      if (m_connectionImpl != null)
      {
        lock(m_connectionImpl)						//181403
        {
          doClose();
	  m_connectionImpl.removeReader(this);				//181403
	  // in connection pooling mode close connection when data reader is closed.
 	  if ((CommandBehavior.CloseConnection & m_behavior) != 0)	//BUG#1054196 - connection should be closed even when data reader is closed before reaching EOF.
	    m_connectionImpl.closeConnection(false);

   /* BUG 2853823 - if the reader is closed, set its command's reader to null */
	  m_commandImpl.OpenReader = null;

	  // Clearing these makes IsClosed true, makes checkState throw, and makes the value getters
	  // throw because no row is valid.
	  m_rowValid = false;
	  m_fOpen = false;
	  m_connectionImpl = null;
	  m_commandImpl = null;
	  //When reader.Close is called we should not allow a call to reader.Read.
          m_columns = null;
	  m_schemaTable = null;
        }
      }
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::Close", this, null, entryID);
    }

    /// <summary>
    /// The lock and Dispose(true) are only reached while a connection is still attached;
    /// finalization is suppressed either way. Unlike Close, this path does not call doClose.
    /// </summary>
    internal void Dispose()
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::Dispose", this);

      if (m_connectionImpl != null)
      {
        lock(m_connectionImpl)						//181403
        {
          Dispose(true); // sets m_connectionImpl to null;
        }
      }
      GC.SuppressFinalize(this);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::Dispose", this, null, entryID);
    }



    /// <summary>
    /// With SingleResult it never advances: it drops the columns and returns false. Otherwise the
    /// subclass moves to the next result under the connection lock.
    /// </summary>
    internal bool NextResult()
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::NextResult", this);

      checkState();

      bool ret;

      m_schemaTable = null;		//184623 - blow out old schematable.	

      if ((CommandBehavior.SingleResult & m_behavior) != 0) 
      {
	if (m_columns != null)
          m_columns = null;
	ret = false;
      }
      else 
      { 
 	lock(m_connectionImpl)						//181403
        {
        ret = doNextResult();
        }
      } 

      // Either way the reader now sits before the first row, so Read is needed before values can
      // be fetched, and the SingleRow limit starts again for this result set.
      m_rowValid = false; 
      m_numRowsRead = 0;					//056110

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::NextResult", this, ret, entryID);
      return ret; 

    }

    /// <summary>
    /// Returns false without calling the subclass for SchemaOnly, or for SingleRow once a row was
    /// read. Example with SingleRow: the first Read returns the subclass result and, if true,
    /// raises the count to 1; the second Read returns false.
    /// </summary>
    internal bool Read()
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::Read", this);

      bool ret = false;
      checkState(); 

      if ((CommandBehavior.SchemaOnly & m_behavior) != 0) 
        ret = false;
      else if ((CommandBehavior.SingleRow & m_behavior) != 0 && m_numRowsRead == 1)		//056110
        ret = false;
      else { 
	lock(m_connectionImpl)						//181403
        {
        ret =  doRead(); 
	}
        // Final numRowsRead = 1 bug #3218303 Exception: numRowsRead changed  to 2 after Reader.Read
	if (ret) 
	  ++m_numRowsRead;						//056110
      }

      // m_rowValid mirrors the last Read, so after Read returns false the value getters throw
      // until another Read succeeds.
      m_rowValid = ret;
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::Read", this, ret, entryID, 
			"NumRowsRead = " + m_numRowsRead);

      return ret; 
    }
   

    /// <summary>
    /// Built lazily once per result set and cached. When m_columns is null and nothing is cached it
    /// returns null. Each column becomes one row, and ColumnOrdinal is its position in
    /// m_columns.Array counted from 0.
    /// </summary>
    internal DataTable GetSchemaTable()
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetSchemaTable", this);

      int index = 0; 
      checkState(); 
                                                                      //182842
      if (m_schemaTable == null && m_columns != null) 
      { 
        m_schemaTable = new DataTable("SchemaTable");

        m_schemaTable.Columns.Add(m_sColumnName, typeof(string));
        m_schemaTable.Columns.Add(m_sColumnOrdinal, typeof(int)); 
        m_schemaTable.Columns.Add(m_sColumnSize, typeof(int));
        m_schemaTable.Columns.Add(m_sNumericPrecision, typeof(short));  
        m_schemaTable.Columns.Add(m_sNumericScale, typeof(short));
        m_schemaTable.Columns.Add(m_sIsUnique, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsKey, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sBaseServerName, typeof(string)); 
        m_schemaTable.Columns.Add(m_sBaseCatalogName, typeof(string)); 
        m_schemaTable.Columns.Add(m_sBaseColumnName, typeof(string)); 
        m_schemaTable.Columns.Add(m_sBaseSchemaName, typeof(string)); 
        m_schemaTable.Columns.Add(m_sBaseTableName, typeof(string));
        m_schemaTable.Columns.Add(m_sDataType, typeof(object)); 
        m_schemaTable.Columns.Add(m_sAllowDBNull, typeof(bool));
        m_schemaTable.Columns.Add(m_sProviderType, typeof(int));
        m_schemaTable.Columns.Add(m_sIsAliased, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsExpression, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsIdentity, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsAutoIncrement, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsRowVersion, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsHidden, typeof(bool)); 
        m_schemaTable.Columns.Add(m_sIsLong, typeof(bool));
        m_schemaTable.Columns.Add(m_sIsReadOnly, typeof(bool));

        foreach (CommonColumn column in m_columns.Array) 
        { 
	  DataRow row = m_schemaTable.NewRow(); 
	  // Null names are left unset, so those cells hold DBNull rather than a null string; the same
	  // applies to the base names below. BaseServerName is never set.
	  if (column.ColumnName != null) 
	    row[m_sColumnName] = column.ColumnName; 
	  row[m_sColumnOrdinal] = index; 
	  row[m_sColumnSize] = column.ColumnSize;
	  row[m_sNumericPrecision] = column.Precision;
	  row[m_sNumericScale] = column.Scale;

	  // Three-state flags go through setTertiaryColumn, which leaves the cell DBNull when the
	  // column reports DEFAULT.
	  setTertiaryColumn(row, m_sIsUnique, column.IsUnique);                 //187420
	  setTertiaryColumn(row, m_sIsKey, column.IsKeyColumn);

	  if (column.BaseCatalogName != null) 
	    row[m_sBaseCatalogName] = column.BaseCatalogName; 
	  if (column.BaseColumnName != null) 
	    row[m_sBaseColumnName] = column.BaseColumnName; 
	  if (column.BaseSchemaName != null) 
	    row[m_sBaseSchemaName] = column.BaseSchemaName; 
	  if (column.BaseTableName != null) 
	    row[m_sBaseTableName] = column.BaseTableName; 
          row[m_sDataType] = column.ExposedType;
	  setTertiaryColumn(row, m_sAllowDBNull, column.AllowDBNull); 
          // The Native Type that the column is based off
	  row[m_sProviderType] = column.getProviderType();
	  setTertiaryColumn(row, m_sIsAliased, column.IsAliased); 
	  setTertiaryColumn(row, m_sIsExpression, column.IsExpression); 
	  // i.e. IDENTITY()            
	  setTertiaryColumn(row, m_sIsIdentity, column.IsIdentity);
	  setTertiaryColumn(row, m_sIsAutoIncrement, column.IsAutoIncrement);
	  setTertiaryColumn(row, m_sIsRowVersion, column.IsRowVersion); // timestamp
	  setTertiaryColumn(row, m_sIsHidden, column.IsHidden);
	  setTertiaryColumn(row, m_sIsLong, column.IsLong); 
	  setTertiaryColumn(row, m_sIsReadOnly, column.IsReadOnly);

	  m_schemaTable.Rows.Add(row);

	  index++; 
        }
      }

      // Tracing records both the exit and the table contents.
      if (CommonTrace.EnableTrace > 0) {
        CommonTrace.writeExit("DataReader::GetSchemaTable", this, m_schemaTable, entryID);
	CommonTrace.writeDataTable(m_schemaTable);
      }

      return m_schemaTable; 
    }

    /// <summary>
    /// Throws NotSupportedException once closed rather than the NullReferenceException that
    /// checkState raises; an open reader without columns reports 0.
    /// </summary>
    internal int FieldCount
    {
      get
      {
 	//187420
        if (!m_fOpen)
	  throw CEM.CreateExceptionByType(typeof(System.NotSupportedException));
	if (m_columns == null)
	  return 0;
	else							//182481
	return (int)m_columns.Count;
      }
    }

    /// <summary>
    /// Needs an open reader but not a current row, so names can be read before the first Read.
    /// </summary>
    internal string GetName(int i)
    {
      int entryID = 0; 
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetName", this, i);
      checkState(); 
      string ret;

      CommonColumn column = m_columns[i];
      ret = column.ColumnName;

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetName", this, ret, entryID);
      return ret;
    }

    /// <summary>
    /// Like GetFieldType, it needs no current row and throws NotSupportedException once closed.
    /// </summary>
    internal string GetDataTypeName(int i)
    {
      //187420
      if (!m_fOpen)
        throw CEM.CreateExceptionByType(typeof(System.NotSupportedException));
      CommonColumn column = m_columns[i];
      return column.NativeTypeName;
    }

    internal Type GetFieldType(int i) 
    { 
      //187420
      if (!m_fOpen || m_columns == null)	//182481 
        throw CEM.CreateExceptionByType(typeof(System.NotSupportedException));
      CommonColumn column = m_columns[i];
      return column.ExposedType;
    }

    /// <summary>
    /// A missing row is reported as READER_NOT_ON_ROW here, whereas getData on its own reports the
    /// same case as NullReferenceException.
    /// </summary>
    internal object GetValue(int i)
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetValue", this, i);

      if (!m_rowValid)
        throw CEM.create(CEMR.READER_NOT_ON_ROW);

      object ret = getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetValue", this, ret, entryID);
      return ret; 
    }

    /// <summary>
    /// Copies as many values as fit in both the array and the column list, in column order, and
    /// returns that count. For example, 5 columns into a 3-element array fill slots 0 to 2 and
    /// return 3, while 2 columns fill two slots, leave the third untouched and return 2.
    /// </summary>
    internal int GetValues(object[] values)
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetValues", this, "ArraySize = " + values.Length);

      if (!m_rowValid)
        throw CEM.create(CEMR.READER_NOT_ON_ROW);

      int vc = 0;
      int cc = 0;
      int vLength = 0;
      int cLength = 0;
      if (values != null)
        vLength = values.Length;
      if (m_columns != null)
        cLength = m_columns.Count;

      CommonColumn[] columnArray = m_columns.Array;
      // All values are read under a single lock on the connection, so no other locked reader call
      // on that connection interleaves with the copy.
      lock (m_connectionImpl)
      {
        while (vc < vLength && cc < cLength)
        {
          values[vc++] = columnArray[cc++].getData();
        }
      }

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetValues", this, vc, entryID, values);	//itacs
      return vc;
    }

    /// <summary>
    /// Requires a current row even though it only looks up a name; an unknown name raises
    /// COLUMN_INDEX_OUT_OF_RANGE instead of returning -1.
    /// </summary>
    internal int GetOrdinal(string name)
    { 
      //187420
      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException)); 
      int ret = m_columns.IndexOf(name);
      if (ret == -1)
        throw CEM.create(CEMR.COLUMN_INDEX_OUT_OF_RANGE); // UIO Prefast Fix
      return ret;
    }

    /// <summary>
    /// Behaves exactly as getData, with its row check and lock.
    /// </summary>
    internal object this[int i]
    {
      get
      {
        return getData(i);
      }
    }

    /// <summary>
    /// The ordinal is resolved first, so an unknown name throws before any value is read.
    /// </summary>
    internal object this[string name]
    {
      get
      {
        return this[GetOrdinal(name)];
      }
    }

    /// <summary>
    /// Unboxes whatever getData returns, so a DBNull value or a value boxed as another type throws
    /// InvalidCastException instead of being converted.
    /// </summary>
    internal bool GetBoolean(int i)
    {
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0) 
        entryID = CommonTrace.writeEnter("DataReader::GetBoolean", this, i);

      bool Boolean = (bool)getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetBoolean", this, Boolean, entryID);
      return Boolean;
    }

    /// <summary>
    /// Uses the same exact-type unboxing as GetBoolean; for example, a boxed Int32 value of 1
    /// throws instead of becoming byte 1.
    /// </summary>
    internal byte GetByte(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetByte", this, i);
      byte ret = (byte)getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetByte", this, ret, entryID);
      return ret;
    }

    /// <summary>
    /// Checks run in this order: a current row, then a column exposed as byte[] with a non-null
    /// value, then non-negative arguments, then the buffer bounds. A null buffer skips the bounds
    /// check and goes straight to column.GetBytes under the lock.
    /// </summary>
    internal long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetBytes", this, i, fieldOffset,
			buffer, bufferOffset, length);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      CommonColumn column = m_columns[i]; 
      if ((column.ExposedType != typeof(Byte[])) || IsDBNull(i))
        throw new InvalidCastException();

      if ((length < 0) || (fieldOffset < 0) || (bufferOffset < 0)) 
        throw CEM.CreateExceptionByType(typeof(System.ArgumentOutOfRangeException));

      // bufferOffset may equal buffer.Length only when length is 0. For example, a 10-byte buffer
      // accepts offset 10 with length 0, but rejects offset 10 with length 1 and offset 11 with
      // any length.
      if (buffer != null && (buffer.Length < bufferOffset || (buffer.Length == bufferOffset && length > 0))) 
        throw CEM.CreateExceptionByType(typeof(System.ArgumentOutOfRangeException));

      long ret;
      lock(m_connectionImpl)						//181403
      {
      ret = column.GetBytes(fieldOffset, buffer, bufferOffset, length);
      }

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetBytes", this, ret, entryID);
      return ret;
    }

    internal char GetChar(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0) 
        entryID = CommonTrace.writeEnter("DataReader::GetChar", this, i);
      char ret = (char)getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetChar", this, ret, entryID);
      return ret;
    }

    internal long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetChars", this, i, fieldOffset,
			buffer, bufferOffset, length);

      if (!m_rowValid)
      {
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));
      }

      CommonColumn column = m_columns[i];
      // The null test asks the column directly rather than going through IsDBNull, since the row
      // check has already been done.
      if ((column.ExposedType != typeof(string)) || column.isNull())
        throw new InvalidCastException();
      
      if ((length < 0) || (fieldOffset < 0) || (bufferOffset < 0))
      {
        throw CEM.CreateExceptionByType(typeof(System.ArgumentOutOfRangeException));
      }

      // Stricter than GetBytes: bufferOffset must be below buffer.Length even when length is 0, so
      // a 10-char buffer rejects offset 10.
      if (buffer != null && (buffer.Length <= bufferOffset))
      {
        throw CEM.CreateExceptionByType(typeof(System.ArgumentOutOfRangeException));
      }
      
      long ret;
      lock(m_connectionImpl)						//181403
      {
        ret = column.getChars(fieldOffset, buffer, bufferOffset, length);
      }

      if (CommonTrace.EnableTrace > 0)
      {
        CommonTrace.writeExit("DataReader::GetChars", this, ret, entryID);
      }
      return ret;
    }

    internal Guid GetGuid(int i)
    {
	Guid ret;
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetGuid", this, i);

	ret = (Guid)getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetGuid", this, ret, entryID);
      return ret;
    }

    /// <summary>
    /// GetInt16 through GetDecimal ask the column for the typed value instead of unboxing getData,
    /// and they do so without taking the connection lock.
    /// </summary>
    internal Int16 GetInt16(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetInt16", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      Int16 ret = m_columns[i].getInt16();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetInt16", this, ret, entryID);
      return ret;
    }

    internal int GetInt32(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetInt32", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      int ret = m_columns[i].getInt32();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetInt32", this, ret, entryID);
      return ret;
    }

    internal long GetInt64(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetInt64", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      long ret = m_columns[i].getInt64();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetInt64", this, ret, entryID);
      return ret;
    }

    internal float GetFloat(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetFloat", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      float fltValue = m_columns[i].getFloat();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetFloat", this, fltValue, entryID);
      return fltValue;
    }

    internal double GetDouble(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetDouble", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      double dValue = m_columns[i].getDouble();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetDouble", this, dValue, entryID);
      return dValue;
    }

    internal string GetString(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetString", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      string ret = m_columns[i].getString();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetString", this, ret, entryID);
      return ret;
    }

    internal decimal GetDecimal(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetDecimal", this, i);

      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      decimal decValue = m_columns[i].getDecimal();

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetDecimal", this, decValue, entryID);
      return decValue;
    }

    /// <summary>
    /// Unboxes getData as GetBoolean does, so only a value already boxed as DateTime succeeds.
    /// </summary>
    internal DateTime GetDateTime(int i)
    { 
      int entryID = 0;
      if (CommonTrace.EnableTrace > 0)
        entryID = CommonTrace.writeEnter("DataReader::GetDateTime", this, i);

	DateTime ret = (DateTime)getData(i);
      if (CommonTrace.EnableTrace > 0)
        CommonTrace.writeExit("DataReader::GetDateTime", this, ret, entryID);
      return ret;
    }

    /// <summary>
    /// Nested readers are not supported, consistent with Depth always being 0.
    /// </summary>
    internal IDataReader GetData(int i)
    { 
      throw new NotSupportedException("GetData not supported.");
    }

    /// <summary>
    /// Needs a current row; the column is asked without taking the connection lock.
    /// </summary>
    internal bool IsDBNull(int i) 
    { 
      //187420
      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      CommonColumn column = m_columns[i];
      bool ret = column.isNull();
      return ret;
    } 

    /// <summary>
    /// Used by GetValue, both indexers and the unboxing getters; looking up the column and fetching
    /// its value happen together under the connection lock.
    /// </summary>
    internal object getData(int i)
    {
      //187420
      if (!m_rowValid)
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));

      object tmp;
      CommonColumn column;

      lock(m_connectionImpl)						//181403
      {
        column = m_columns[i];
	tmp = column.getData();
      }

      return tmp;
    }

    /// <summary>
    /// Cleanup runs at most once, guarded by m_disposed; with disposing false only the flag is set.
    /// It detaches from the connection and command as Close does but skips doClose, and the command
    /// link is cleared only when it is still set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        if (disposing)
        {
          if( m_connectionImpl != null )
	    m_connectionImpl.removeReader(this);		//181403
	  // in connection pooling mode close connection when data reader is disposed.
	  if ((CommandBehavior.CloseConnection & m_behavior) != 0)	//BUG#1054196 - connection should be closed even when data reader is closed before reaching EOF.
	    m_connectionImpl.closeConnection(false); 
	  if (m_commandImpl != null )
	    m_commandImpl.OpenReader = null;
	  m_commandImpl = null;
          m_fOpen = false;
          m_connectionImpl = null;
          m_columns = null;	
          m_rowValid = false;
  	  m_schemaTable = null;
        }      

        m_disposed = true;
      }
    }

    /// <summary>
    /// Guards members that need an open reader, and throws NullReferenceException once Close or
    /// Dispose has run.
    /// </summary>
    protected void checkState()
    {
      if (!m_fOpen)        //182842
        throw CEM.CreateExceptionByType(typeof(System.NullReferenceException));
    }

    /// <summary>
    /// TRUE writes true, DEFAULT leaves the cell unset (DBNull), and any other value writes false.
    /// </summary>
    private static void setTertiaryColumn(DataRow row, string columnName, CommonTertiary tertiaryValue) //69262
    {
      if (CommonTertiary.DEFAULT != tertiaryValue) 
	row[columnName] = (tertiaryValue == CommonTertiary.TRUE ? true : false);
    }

    //187420
    internal CommandBehavior Behavior
    {
      get
      {
	return m_behavior;
      }
    }
  } // CommonDataReaderImpl 
} // MiviTra.Common 
