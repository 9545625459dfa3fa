/*
 * Wraps the data-access members of OracleDataReader so that each call to the base reader runs
 * inside a lock on the connection's session object, which the constructor captures once. Calls
 * from several threads on readers that share that session object are serialized against each other
 * and against any other code that locks the same object. Most members also open a timed Tracer
 * section before taking the lock when Tracer.TraceLevel is above zero. They close it in a finally
 * block after the lock is released, passing the result or whatever the local still holds.
 * IsClosed, RecordsAffected, FieldCount, Depth, GetDataTypeName, GetFieldType and GetOrdinal only
 * lock and return.
 */
using System;
using System.Data;
using MiviTra.Common;

namespace JalroNia.Oracle
{
  /// <summary>
  /// OracleSynchronizedDataReader
  /// </summary>
	internal class OracleSynchronizedDataReader : OracleDataReader
	{
		
    /// <summary>
    /// Monitor that every overridden member locks; readers whose connections hand out the same
    /// Session object contend for this one lock.
    /// </summary>
    private readonly ConnectionContext _session;
		
		/// <summary>
		/// Passes every argument unchanged to the base reader; the only added work is capturing the
		/// session object used for locking.
		/// </summary>
		internal OracleSynchronizedDataReader( CommandExecutor parser, 
                                           RefCursorState[] rcfd,
                                           OracleConnection conn, 
                                           OracleCommand cmd, 
                                           CommandBehavior commandBehavior, 
                                           int commandCount, 
                                           int statementCount )
                            : base( parser, 
                                    rcfd, 
                                    conn, 
                                    cmd, 
                                    commandBehavior, 
                                    commandCount, 
                                    statementCount )
		{
			// Read once here, so the reader keeps locking this object for its whole life even if
			// the connection later exposes a different Session. A null Session makes every later
			// lock statement throw ArgumentNullException, since C# lock rejects null.
			_session = conn.Session;
		}
    
    /// <summary>
    /// Close
    /// </summary>
    public override void Close()
    {
			// Zero means no trace section was opened; the finally block uses it as the flag for
			// whether to close one.
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::Close", this);

			// The trace section begins before the lock is requested, so its timing includes any
			// wait for another thread that holds the session.
			try
			{
				lock (_session)
				{
					base.Close();
				}
			}
			finally
			{
				// Runs whether or not base.Close throws, so a section that was opened is ended
				// even on failure; the exception still propagates after logging.
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::Close", this, null, reqID);
			}
		}

    /// <summary>
    /// Read
    /// </summary>
    public override bool Read()
		{
			// Stays false if base.Read throws, and that false is what the trace end records before
			// the exception reaches the caller.
			bool result = false;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::Read", this);

			try
			{
				lock (_session)
				{
					result = base.Read();
				}
			}
			finally
			{
				// NumRowsRead is read here, after the lock has been released, and logged alongside
				// the Read result.
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::Read", this, result, reqID, "NumRowsRead = " + NumRowsRead);
			}
			return result;
		}

    /// <summary>
    /// NextResult
    /// </summary>
    public override bool NextResult()
		{
			// Same shape as Read: only the base call is under the lock, and the trace end in
			// finally records false on failure.
			bool result = false;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::NextResult", this);

			try
			{
				lock (_session)
				{
					result = base.NextResult();
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::NextResult", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// IsClosed
    /// </summary>
    public override bool IsClosed
    {
			// Lock-only members skip tracing entirely; returning from inside the lock block
			// releases the monitor as control leaves it.
			get
			{
				lock (_session)
				{
					return base.IsClosed;
				}
			}
		}

    /// <summary>
    /// RecordsAffected
    /// </summary>
    public override int RecordsAffected
    {
			get
			{
				lock (_session)
				{
					return base.RecordsAffected;
				}
			}
		}

    /// <summary>
    /// HasRows
    /// </summary>
    public override bool HasRows
		{
			get
			{
				// Although HasRows is a property, it is traced like a method, so each access
				// produces its own timed section.
				bool result = false;
				int reqID = 0;
				if (Tracer.TraceLevel > 0)
					reqID = Tracer.BeginTimedLogSection("DataReader::HasRows", this);

				try
				{
					lock (_session)
					{
						result = base.HasRows;
					}
				}
				finally
				{
					if (reqID != 0)
						Tracer.EndTimedLogSection("DataReader::HasRows", this, result, reqID);
				}
				return result;
			}
		}

    /// <summary>
    /// GetSchemaTable
    /// </summary>
    public override DataTable GetSchemaTable()
    {
			// Unlike the other traced members, the end of this section is guarded by reading
			// Tracer.TraceLevel again rather than by checking reqID, and the table itself is also
			// handed to LogDataTable.
			DataTable dt = null;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetSchemaTable", this);

			try
			{
				lock (_session)
				{
					dt = base.GetSchemaTable();
				}
			}
			finally
			{
				// If base.GetSchemaTable throws, dt is still null here, and that null is what both
				// tracer calls receive.
				if (Tracer.TraceLevel > 0)
				{
					Tracer.EndTimedLogSection("DataReader::GetSchemaTable", this, dt, reqID);
					Tracer.LogDataTable(dt);
				}
			}
			return dt;
		}

    /// <summary>
    /// FieldCount
    /// </summary>
    public override int FieldCount
    {
			get
			{
				lock (_session)
				{
					return base.FieldCount;
				}
			}
		}

    /// <summary>
    /// Depth
    /// </summary>
    public override int Depth
    {
			get
			{
				lock (_session)
				{
					return base.Depth;
				}
			}
		}

    /// <summary>
    /// GetName
    /// </summary>
    public override string GetName(int ordinal)
    {
			// The ordinal goes into the opening trace entry so the logged name can be matched to
			// its column; the result stays null if the base call throws.
			string result = null;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetName", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetName(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetName", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetDataTypeName
    /// </summary>
    public override string GetDataTypeName(int ordinal)
    {
			// Type metadata lookups are locked but not traced.
			lock (_session)
			{
				return base.GetDataTypeName(ordinal);
			}
		}

    /// <summary>
    /// GetFieldType
    /// </summary>
    public override Type GetFieldType(int ordinal)
    {
			lock (_session)
			{
				return base.GetFieldType(ordinal);
			}
		}

    /// <summary>
    /// GetOrdinal
    /// </summary>
    public override int GetOrdinal(string name)
    {
			lock (_session)
			{
				return base.GetOrdinal(name);
			}
		}

    /// <summary>
    /// GetValue
    /// </summary>
    public override object GetValue(int ordinal)
    {
			// Null is what the trace end records when base.GetValue throws.
			object result = null;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetValue", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetValue(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetValue", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetValues
    /// </summary>
    public override int GetValues(object[] values)
		{
			// Holds the count returned by the base. When tracing, the opening entry records the
			// array length and writes 0 for a null array, so building the message cannot itself
			// throw; a 5-element array logs "ArraySize = 5".
			int result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetValues", this, "ArraySize = " + (values == null ? 0 : values.Length).ToString());

			try
			{
				lock (_session)
				{
					result = base.GetValues(values);
				}
			}
			finally
			{
				// The values array reaches the trace end after the base has filled it, so the log
				// shows the row contents as read.
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetValues", this, result, reqID, values);
			}
			return result;
		}

    /// <summary>
    /// GetBoolean
    /// </summary>
    public override bool GetBoolean(int ordinal)
		{
			// The typed getters from here to the end share one shape: a default local, an optional
			// trace begin carrying the ordinal, the locked base call, and a trace end in finally
			// with the result.
			bool result = false;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetBoolean", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetBoolean(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetBoolean", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetByte
    /// </summary>
    public override byte GetByte(int ordinal)
		{
			byte result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetByte", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetByte(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetByte", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetBytes
    /// </summary>
    public override long GetBytes(int ordinal, long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			// GetBytes and GetChars log every argument, including the caller's buffer, at the
			// start of the section; the value logged at the end is the count the base returns.
			long result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetBytes", this, ordinal, fieldOffset, buffer, bufferOffset, length);

			try
			{
				lock (_session)
				{
					result = base.GetBytes(ordinal, fieldOffset, buffer, bufferOffset, length);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetBytes", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetChar
    /// </summary>
    public override char GetChar(int ordinal)
		{
			// '\x0000' is the value logged if base.GetChar throws.
			char result = '\x0000';
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetChar", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetChar(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetChar", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetChars
    /// </summary>
    public override long GetChars(int ordinal, long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			long result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetChars", this, ordinal, fieldOffset, buffer, bufferOffset, length);

			try
			{
				lock (_session)
				{
					result = base.GetChars(ordinal, fieldOffset, buffer, bufferOffset, length);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetChars", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetGuid
    /// </summary>
    public override Guid GetGuid(int ordinal)
    {
			// Guid.Empty is logged when base.GetGuid throws, so an empty Guid in the trace can
			// mean either a failure or a stored empty value.
			Guid result = Guid.Empty;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetGuid", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetGuid(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetGuid", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetInt16
    /// </summary>
    public override Int16 GetInt16(int ordinal)
    {
			// This getter and the integer and floating-point getters after it log 0 when their
			// base call throws.
			Int16 result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetInt16", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetInt16(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetInt16", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetInt32
    /// </summary>
    public override Int32 GetInt32(int ordinal)
    {
			Int32 result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetInt32", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetInt32(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetInt32", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetInt64
    /// </summary>
    public override Int64 GetInt64(int ordinal)
    {
			Int64 result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetInt64", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetInt64(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetInt64", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetFloat
    /// </summary>
    public override float GetFloat(int ordinal)
    {
			float result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetFloat", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetFloat(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetFloat", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetDouble
    /// </summary>
    public override double GetDouble(int ordinal)
    {
			double result = 0;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetDouble", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetDouble(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetDouble", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetString
    /// </summary>
    public override string GetString(int ordinal)
    {
			// string.Empty rather than null is logged when base.GetString throws.
			string result = string.Empty;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetString", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetString(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetString", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetDecimal
    /// </summary>
    public override decimal GetDecimal(int ordinal)
    {
			// Decimal zero is logged on failure.
			decimal result = new decimal(0);
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetDecimal", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetDecimal(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetDecimal", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// GetDateTime
    /// </summary>
    public override DateTime GetDateTime(int ordinal)
    {
			// DateTime.MinValue is logged on failure.
			DateTime result = DateTime.MinValue;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::GetDateTime", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.GetDateTime(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::GetDateTime", this, result, reqID);
			}
			return result;
		}

    /// <summary>
    /// IsDBNull
    /// </summary>
    public override bool IsDBNull(int ordinal)
    {
			// IsDBNull takes the lock on its own, so a check followed by a typed read locks the
			// session twice, and another thread using the same session object can run between the
			// two calls.
			bool result = false;
			int reqID = 0;
			if (Tracer.TraceLevel > 0)
				reqID = Tracer.BeginTimedLogSection("DataReader::IsDBNull", this, ordinal);

			try
			{
				lock (_session)
				{
					result = base.IsDBNull(ordinal);
				}
			}
			finally
			{
				if (reqID != 0)
					Tracer.EndTimedLogSection("DataReader::IsDBNull", this, result, reqID);
			}
			return result;
		}
		
	}//end of OracleSynchronizedDataReader class
}//end of namespace
