/*
 * Batches several SQL Server commands into one request and exposes result-column data and metadata
 * by position or name. AddCommand parses each command text once, caches the parse under that text,
 * and queues a CommandInfo that holds cloned parameters. Execute then merges all queued parameters
 * into one collection, sends a single batch request and sums the per-command row counts, or throws
 * the gathered errors and warnings. On the result side, SQLServerColumnCollection builds
 * SQLServerColumn objects from TDS column data and refreshes their values on each tdsToCol call.
 * Typed getters on SQLServerColumn read that value, materializing LOB data on first access.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using System.Security.Permissions;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using MiviTra;
using MiviTra.Common;
using MiviTra.Parser;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
	using System.Data;
	
	/// <summary>
	/// Must be built from a non-null command before Execute, since the connection and timeout come
	/// only from the constructor's command and ExecuteBatch reads m_connection.Session.
	/// </summary>
	internal sealed class SQLServerBatchCommand : IDisposable
	{
		internal const string footprint = "$Revision:   1.1  $";

		private SQLServerConnection m_connection;
		private SQLServerParameterCollection m_parameters;
		private int m_commandTimeout;

		internal List<CommandInfo> m_commandInfoList;
		/// <summary>
		/// Keyed by the user's CommandText, not the native SQL; the value is the first CommandInfo
		/// built for that text, whose parse results later duplicates reuse.
		/// </summary>
		private Hashtable m_nativeCommands;
		private int m_recordsAffected;
		/// <summary>
		/// Read by ExecuteBatch after request.execute returns; the request receives this batch
		/// object, and the flag decides whether per-command errors are gathered and thrown.
		/// </summary>
		internal bool ErrorsOccurred;
		
		/// <summary>
		/// One queued command: its own parameter copies, the shared parse results and the outcome
		/// slots (Errors, Warnings, NumRowsAffected) that ExecuteBatch and GetRecordsAffected read
		/// after execution.
		/// </summary>
		internal sealed class CommandInfo
		{
			internal readonly SQLServerParameter[] Parameters;
			internal readonly string NativeSql;
			internal readonly bool IsProcedure;
			internal readonly MiviTra.Parser.BaseSQL Parser;
			internal readonly int NumParamMarkers;
			internal readonly CommonParameterMode EffectiveParameterMode;
			
			internal SQLServerErrorCollection Errors;
			internal SQLServerErrorCollection Warnings;
			internal int NumRowsAffected;

			/// <summary>
			/// Clones every parameter, so later changes to the command's parameters do not reach an
			/// already queued entry, and two queued runs of the same text keep separate values.
			/// </summary>
			internal CommandInfo(SQLServerCommand command, string nativeSql, bool isProcedure, MiviTra.Parser.BaseSQL parser, 
				int numParamMarkers, CommonParameterMode effectiveParameterMode)
			{
				SQLServerParameter[] parameters = new SQLServerParameter[command.Parameters.Count];
				for (int nI = 0; nI < parameters.Length; nI++)
				{
					SQLServerParameter parameter = command.Parameters[nI];
					parameters[nI] = ((ICloneable)parameter).Clone() as SQLServerParameter;
				}
				Parameters = parameters;
				NativeSql = nativeSql;
				IsProcedure = isProcedure;
				Parser = parser;
				NumParamMarkers = numParamMarkers;
				EffectiveParameterMode = effectiveParameterMode;
			}
		}

		internal SQLServerBatchCommand(SQLServerCommand command)
		{
			m_commandInfoList = new List<CommandInfo>();
			m_parameters = new SQLServerParameterCollection();
			m_nativeCommands = new Hashtable();
			
			if (command != null)
			{
				m_connection = command.Connection;
				m_commandTimeout = command.CommandTimeout;
			}
		}

		internal SQLServerConnection Connection { get { return m_connection; } }
		
		internal int BatchCount 
		{ 
			get	{ return m_commandInfoList.Count; } 
		}

		/// <summary>
		/// Returns the zero-based position of the new entry, which is the identifier
		/// GetRecordsAffected and GetParameter expect. Queuing the same CommandText three times
		/// yields indexes 0, 1 and 2, but it is parsed only once.
		/// </summary>
		internal int AddCommand(SQLServerCommand command)
		{
			int commandIndex;
			
			if (!m_nativeCommands.Contains(command.CommandText))
			{
				// For every unique, native sql string, we construct and store a command info
				
				bool haveCallSyntax, haveRpcCallSyntax, cursorParameterExists, unusedOption;
				string useNativeSql;
				MiviTra.Parser.BaseSQL parser;
				CommonParameterMode effectiveParameterMode;
				int numParamMarkers;
				
				// Prepare/execute is disabled for batch parsing; the outputs give the parser,
				// marker count, parameter mode and optional rewritten SQL that the CommandInfo
				// stores.
				SQLServerCommand.ParseCommandText(true/*disablePrepareExecute*/, command.Session,
					command.Parameters, 0, command.CommandType, command.CommandText, 
					out parser, out numParamMarkers, out effectiveParameterMode,
					out haveCallSyntax, out haveRpcCallSyntax, out cursorParameterExists, out useNativeSql, out unusedOption);

				SQLServerCommand.ProcessUserParameters(false, command.Parameters, cursorParameterExists, parser, 
					numParamMarkers, effectiveParameterMode);
				
				if (useNativeSql == null)
				{
					// All JalroNia.SQLServer driver processing if JDBC compliant call syntax, 
					// Also for SQL syntax, there is some basic processing of '?' markers to '@Pn;
					// 
					// If no changes were done, use original sql command as nativeSql
					useNativeSql = parser.getFormatted();
				}
				
				commandIndex = m_commandInfoList.Count;
				// IsProcedure is filled from cursorParameterExists, and the repeat branch passes
				// that stored value back in the same argument slot of ProcessUserParameters.
				CommandInfo commandInfo = new CommandInfo(command, useNativeSql, cursorParameterExists,
					parser, numParamMarkers, effectiveParameterMode);
				m_commandInfoList.Add(commandInfo);
				m_nativeCommands.Add(command.CommandText, commandInfo);
			}
			else
			{
				// We already have a command info for this native sql.
				// We use this command info, and process the parameters that belong to the current
				// user sql (and now also to this command info) 
				
				CommandInfo commandInfo = (CommandInfo)m_nativeCommands[command.CommandText];
				
				// Reuses the cached parser and marker count instead of reparsing, but still
				// processes this command's own parameters against them.
				SQLServerCommand.ProcessUserParameters(true, command.Parameters, commandInfo.IsProcedure, commandInfo.Parser, 
					commandInfo.NumParamMarkers, commandInfo.EffectiveParameterMode);
				
				commandIndex = m_commandInfoList.Count;
				// A fresh entry is still added, so each queued call keeps its own cloned
				// parameters and its own result slots while sharing NativeSql and Parser.
				m_commandInfoList.Add(new CommandInfo(command, commandInfo.NativeSql, commandInfo.IsProcedure, commandInfo.Parser,
					commandInfo.NumParamMarkers, commandInfo.EffectiveParameterMode));
			}
			return commandIndex;
		}

		/// <summary>
		/// Parameters must be merged before tracing and sending, because the trace output and the
		/// batch request both read m_parameters.
		/// </summary>
		internal int Execute()
		{
			BuildParameterCollection();

			if (CommonTrace.EnableTrace > 0)
			{
				// Tracing joins each queued native SQL with a newline, so a duplicated command
				// text shows up once per queued call.
				StringBuilder batchCommandBuilder = new StringBuilder();
				for (int i = 0; i < m_commandInfoList.Count; i++)
				{
					batchCommandBuilder.Append(m_commandInfoList[i].NativeSql);
					batchCommandBuilder.Append("\n");
				}
				CommonTrace.WriteBatchCommand(	batchCommandBuilder.ToString(), m_parameters);
			}
			
			m_recordsAffected = ExecuteBatch();
			return m_recordsAffected;
		}

		/// <summary>
		/// Returns false with recordsAffected -1 when the identifier is beyond the queue or the
		/// batch was disposed; otherwise it returns that entry's row count and wraps any of its
		/// errors in a SQLServerException without throwing it.
		/// </summary>
		internal bool GetRecordsAffected(int commandIdentifier, 
			out int recordsAffected, out Exception error)
		{
			bool result = false;
			error = null;
			recordsAffected = -1;

			if (m_commandInfoList != null && commandIdentifier < m_commandInfoList.Count)
			{
				recordsAffected = m_commandInfoList[commandIdentifier].NumRowsAffected;
				result = true;
				
				CommandInfo commandInfo = m_commandInfoList[commandIdentifier];
				if (commandInfo.Errors != null)
				{
					error = new SQLServerException(commandInfo.Errors);
				}
			}
			return result;
		}
		
		/// <summary>
		/// The index pair is the value AddCommand returned plus a position within that command's
		/// own parameters, and it reads the cloned copy, not the caller's object.
		/// </summary>
		internal DbParameter GetParameter(int commandIndex, int parameterIndex)
		{
			CommandInfo commandInfo = m_commandInfoList[commandIndex];
			return commandInfo.Parameters[parameterIndex];
		}

		/// <summary>
		/// Resets the batch for reuse while keeping the connection and timeout; Dispose instead
		/// drops every reference.
		/// </summary>
		internal void Clear()
		{
			if (m_parameters != null)
			{
				m_parameters.Clear(); // Clear command parameters
			}

			if (m_commandInfoList != null)
			{
				m_commandInfoList.Clear(); // Clear all command (sql strings)
			}
			
			if (m_nativeCommands != null)
			{
				m_nativeCommands.Clear(); // Clear mapping between user sql and processed native command information
			}

			m_recordsAffected = 0;
		}

		public void Dispose()
		{
			m_connection = null;
			m_parameters = null;
			m_commandInfoList = null;
			m_nativeCommands = null;
		}
		
		/// <summary>
		/// Flattens all queued parameters into one collection in queue order and shifts each
		/// parameter's m_userParameterIndex by the count before it. Example: with 2 parameters in
		/// entry 0 and 3 in entry 1, entry 1's indexes 0, 1, 2 become 2, 3, 4. The shift changes
		/// the clones stored in CommandInfo.
		/// </summary>
		private void BuildParameterCollection()
		{
			int currentParameterIndex = 0;
			for (int cI = 0; cI < m_commandInfoList.Count; cI++)
			{
				CommandInfo commandInfo = m_commandInfoList[cI];
				int parameterCount = commandInfo.Parameters.Length;
				for (int pI = 0; pI < parameterCount; pI++)
				{
					SQLServerParameter parameter = commandInfo.Parameters[pI];
					parameter.m_userParameterIndex += currentParameterIndex;
					m_parameters.Add(parameter);
				}
				currentParameterIndex += parameterCount;
			}

			// TDS parameter data is created only once all commands' parameters are in place, so
			// the whole batch is encoded as one parameter set.
			m_parameters.createTdsParameters(m_connection.Session, 0 /*chunkSize*/);
			m_parameters.prepareTdsData(-1); // Batch chunk size will be set from offset of end of chunk
		}

		private int ExecuteBatch()
		{
			SQLServerTDSRequest request;
			SQLServerSession session = m_connection.Session;
	
			// The batch object itself goes to the request, which is how per-command results can
			// reach the CommandInfo entries read below.
			request = new Tds.SQLServerTDSBatchRequest(session.GetCommunication(), this);
			request.parameters = m_parameters;
			request.processMode = ProcessMode.Full;
			request.timeout = m_commandTimeout;
			request.filterTriggerResults = true; // Only throw errors for direct sql failures

			request.execute(null);

			// Errors from all entries come first, then warnings, in queue order. An exception is
			// thrown only if ErrorsOccurred is set and the combined list is non-empty.
			if (ErrorsOccurred)
			{
				SQLServerErrorCollection errors = new SQLServerErrorCollection();
				for (int i = 0; i < m_commandInfoList.Count; i++)
				{
					CommandInfo commandInfo = m_commandInfoList[i];
					if (commandInfo.Errors != null)					
					{
						for (int j = 0; j < commandInfo.Errors.Count; j++)
						{
							errors.Add(commandInfo.Errors[j]);
						}
					}
				}

				for (int i = 0; i < m_commandInfoList.Count; i++)
				{
					CommandInfo commandInfo = m_commandInfoList[i];
					if (commandInfo.Warnings != null)					
					{
						for (int j = 0; j < commandInfo.Warnings.Count; j++)
						{
							errors.Add(commandInfo.Warnings[j]);
						}
					}
				}

				if (errors.Count > 0) 
				{
					throw new SQLServerException(errors);
				}
			}

			// Entries reporting -1 are skipped in the total. Example: counts 3, -1 and 2 give 5.
			int recordsAffected = 0;
			for (int cI = 0; cI < m_commandInfoList.Count; cI++)
			{
				int rowsAffected = m_commandInfoList[cI].NumRowsAffected;
				if (rowsAffected != -1)
				{
					recordsAffected += rowsAffected;
				}
			}
			return recordsAffected;
		}
	}

	/// <summary>
	/// Category names given to this attribute are resolved through
	/// SQLServerUtility.GetLocalizedString when the category is displayed.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class SQLServerCategoryAttribute : CategoryAttribute
	{
		public SQLServerCategoryAttribute(string category) : base(category) { }
		protected override string GetLocalizedString(string categoryTag) { return SQLServerUtility.GetLocalizedString(categoryTag); }
	}

	/// <summary>
	/// Holds one result column's metadata plus its current value in m_data. The value may be a
	/// SQLServerTDSLOB until GetData replaces it with the materialized data.
	/// </summary>
	internal sealed class SQLServerColumn
	{
		internal const string footprint = "$Revision:   1.9  $";

		// Native 

		internal SQLServerDbType m_providerType;
		/// <summary>
		/// Defaults to object until a setter assigns a more specific type.
		/// </summary>
		internal System.Type m_exposedType = typeof(object);
		internal object m_data;

		internal string BaseCatalogName
		{
			get { return m_baseCatalogName; }
			set { m_baseCatalogName = value; }
		}

		internal string BaseSchemaName
		{
			get { return m_baseSchemaName; }
			set { m_baseSchemaName = value; }
		}

		internal string BaseTableName
		{
			get { return m_baseTableName; }
			set { m_baseTableName = value; }
		}

		internal string BaseColumnName
		{
			get { return m_baseColumnName; }
			set { m_baseColumnName = value; }
		}

		internal string ColumnName
		{
			get { return m_columnName; }
			set { m_columnName = value; }
		}

		internal string NativeTypeName
		{
			get { return m_sNativeTypeName; }
			set { m_sNativeTypeName = value; }
		}

		internal int ColumnSize
		{
			get { return m_columnSize; }
			set { m_columnSize = value; }
		}

		internal byte Precision
		{
			get { return m_precision; }
			set { m_precision = value; }
		}

		internal short Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}
		
		internal System.Type ExposedType
		{
			get { return m_exposedType; }
			set { m_exposedType = value; }
		}
		
		// Flags

		internal bool IsUnique
		{
			get { return m_isUnique; }
			set { m_isUnique = value; }
		}

		internal bool IsKeyColumn
		{
			get { return m_isKeyColumn; }
			set { m_isKeyColumn = value; }
		}

		internal bool AllowDBNull
		{
			get { return m_allowDBNull; }
			set { m_allowDBNull = value; }
		}

		internal bool IsAliased
		{
			get { return m_isAliased; }
			set { m_isAliased = value; }
		}

		internal bool IsExpression
		{
			get { return m_isExpression; }
			set { m_isExpression = value; }
		}

		internal bool IsIdentity { set { m_isIdentity = value; } }

		internal bool IsAutoIncrement
		{
			get { return m_isAutoIncrement; }
			set { m_isAutoIncrement = value; }
		}

		internal bool IsRowVersion
		{
			get { return m_isRowVersion; }
			set { m_isRowVersion = value; }
		}

		internal bool IsHidden
		{
			get { return m_isHidden; }
			set { m_isHidden = value; }
		}

		internal bool IsLong
		{
			get { return m_isLong; }
			set { m_isLong = value; }
		}

		internal bool IsReadOnly
		{
			get { return m_isReadOnly; }
			set { m_isReadOnly = value; }
		}
		
		private string			m_baseCatalogName;
		private string			m_baseSchemaName;
		private string			m_baseTableName;
		private string			m_baseColumnName;
		private string			m_columnName;

		internal SQLServerDbType ProviderType { get { return m_providerType; } }

		private string			m_sNativeTypeName;
		private int				m_columnSize;
		private byte			m_precision;
		private short			m_scale;
		
		private bool			m_isUnique;
		private bool			m_isKeyColumn;
		private bool			m_allowDBNull;
		private bool			m_isAliased;	
		private bool			m_isExpression;
		private bool			m_isIdentity;
		private bool			m_isAutoIncrement;
		private bool			m_isRowVersion;

		private bool			m_isHidden;
		private bool			m_isLong;
		private bool			m_isReadOnly;

		/// <summary>
		/// Materializes a LOB at most once: the LOB is replaced by its data in m_data, so later
		/// calls and the typed getters see the plain value.
		/// </summary>
		internal object GetData()
		{
			if (m_data is SQLServerTDSLOB)
			{
				m_data = ((SQLServerTDSLOB)m_data).getData();
			}
			return m_data;
		}

		/// <summary>
		/// String columns are cast directly from m_data. Other types go through getString2, which
		/// materializes LOBs first.
		/// </summary>
		internal string GetString()	
		{
			string stringValue = null;
			switch (m_providerType)
			{
				case SQLServerDbType.Char:
				case SQLServerDbType.NChar:
				case SQLServerDbType.NVarChar:
				case SQLServerDbType.VarChar:
					stringValue = (string)m_data;
					break;

				case SQLServerDbType.DateTime:
					// DateTime values use the invariant culture with exactly three fraction
					// digits, so the output does not depend on the current culture.
					System.DateTime dateTimeValue = (System.DateTime)m_data;
					
                    // A .5 second rounding element normally included in ToString()
                    // isn't included so that we don't round up into the next second
                    // because it cannot be used for inserts into a DATETIME column
                    stringValue = dateTimeValue.ToString(
                        "yyyy-MM-dd HH:mm:ss.fff", 
                        System.Globalization.CultureInfo.InvariantCulture);
					break;
					
				case SQLServerDbType.SmallDateTime:
					// SmallDateTime drops fractional seconds and prints only to whole seconds in
					// the invariant culture.
					dateTimeValue = (System.DateTime)m_data;
					stringValue = ((System.DateTime)dateTimeValue).ToString("yyyy-MM-dd HH:mm:ss", 
						System.Globalization.CultureInfo.InvariantCulture);
					break;
					
				default:
					stringValue = getString2();
					break;
			}

			return stringValue;
		}
		
		/// <summary>
		/// Byte arrays come back prefixed with 0x, and other non-null values use their own
		/// ToString. A DBNull value raises the invalid-cast error instead of returning text.
		/// </summary>
		private string getString2()
		{
			object value = GetData();
			System.Type type = value.GetType();
			if (type == typeof(System.String))
			{
				return (string)value;
			}
			else if (type == typeof(System.Byte[]))
			{
				byte[] ba =	(byte[])value;
				return "0x" + CommonUtility.BytesToString(ba, ba.Length);
			}
			else if (type == typeof(System.DBNull))
			{
				throw CEM.CreateInvalidCast();
			}
			else
			{
				return value.ToString();
			}
		}
		
		internal bool IsNull()
		{
			return m_data == System.DBNull.Value;
		}

		/// <summary>
		/// LOB values are read in pieces through the LOB object without materializing them; the
		/// offset is narrowed to int first.
		/// </summary>
		internal long GetChars(long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			if (m_data is SQLServerTDSLOB)
			{
				return ((SQLServerTDSLOB)m_data).getChars((int)fieldOffset, buffer, bufferOffset, length);
			}
			return getChars2(fieldOffset, buffer, bufferOffset, length);
		}

		/// <summary>
		/// Passing a null buffer returns the full string length. Otherwise the copy is clamped to
		/// what remains. Example: for 10 characters, offset 4 and length 8, it copies 6 and returns
		/// 6. Offset 10 copies 0, and offset 11 throws.
		/// </summary>
		private long getChars2(long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			string sqlString = (string)GetData();
			
			if (buffer == null)
			{
				// if buffer is null, return length of data
				length = sqlString.Length;
			}
			else
			{
				// if offset is out of range...
				if (fieldOffset > sqlString.Length)
				{
					throw CEM.CreateBadFieldOffset();
				}
				
				// if no room in data buffer..., take only available amount
				if (length > sqlString.Length - (int)fieldOffset)
				{
					length = sqlString.Length - (int)fieldOffset;
				}
				
				sqlString.CopyTo((int)fieldOffset, buffer, bufferOffset, length);
			}

			// return # of characters actually read..		
			return length;
		}

		/// <summary>
		/// Same split as GetChars: LOB data is read through the LOB object, and any other value
		/// goes through GetBytes2.
		/// </summary>
		internal long GetBytes(long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			if (m_data is SQLServerTDSLOB)
			{
				return ((SQLServerTDSLOB)m_data).getBytes((int)fieldOffset, buffer, bufferOffset, length);
			}
			
			return GetBytes2(fieldOffset, buffer, bufferOffset, length);
		}
		
		/// <summary>
		/// Follows the same rules as getChars2: a null buffer returns the total byte count, an
		/// offset past the end throws, and a longer length is cut down to the bytes left.
		/// </summary>
		private long GetBytes2(long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] bytes = null;
			bytes = (byte[])GetData();
				
			if (buffer == null)
			{
				// if buffer is null, return length of data
				return bytes.Length;
			}
			
			// if offset is out of range...
			if (fieldOffset > bytes.Length)
			{
				throw CEM.CreateBadFieldOffset();
			}
			
			// if no room in data buffer..., take only available amount
			if (length > bytes.Length - (int)fieldOffset)
			{
				length = bytes.Length - (int)fieldOffset;
			}
			
			System.Array.Copy(bytes, (int)fieldOffset, buffer, bufferOffset, length);
				
			// return # of bytes actually read..		
			return length;
		}
		
		/// <summary>
		/// These getters unbox, so the stored type must match exactly; a DBNull or a differently
		/// typed value throws InvalidCastException.
		/// </summary>
		internal decimal GetDecimal()
		{
			return (decimal)GetData();
		}

		internal double GetDouble()
		{
			return (double)GetData();
		}

		internal float GetFloat()
		{
			return (float)GetData();
		}

		internal long GetInt64()
		{
			return (long)GetData();
		}

		internal int GetInt32()
		{
			return (int)GetData();
		}

		internal short GetInt16()
		{
			return (short)GetData();
		}
	}
	
	// Common interface to handle columns metadata of Sql Server VirtualTables
	
	internal sealed class SQLServerColumnCollection
	{
		internal const string footprint = "$Revision:   1.9  $";
		
		private SQLServerSession m_session;
		private System.Globalization.CompareInfo m_compareInfo;
		internal JalroNia.SQLServer.Tds.SQLServerTDSData[] tdsColumns;
		internal System.Collections.ArrayList tdsTables;
		/// <summary>
		/// Sized at construction to the exposed column count; its entries stay null until tdsToCol
		/// first fills them.
		/// </summary>
		internal readonly SQLServerColumn[] ColumnArray;

		private Hashtable m_nameHash;
		private int m_numExposedColumns;
		private bool m_isMetaDataTranslated;

		/// <summary>
		/// Only trailing hidden columns are dropped from the exposed count. Example: with 5 columns
		/// where the last 2 are hidden, 3 are exposed, but a hidden column followed by a visible
		/// one stays exposed.
		/// </summary>
		internal SQLServerColumnCollection(SQLServerSession session, 
			JalroNia.SQLServer.Tds.SQLServerTDSData[] tdsData)
		{
			m_session = session;
			tdsColumns = tdsData;

			// We do not expose the ones that are hidden
			
			m_numExposedColumns = tdsColumns.Length;
			for (int i = tdsColumns.Length - 1; i >= 0; i--)
			{
				if (!tdsColumns[i].m_isHidden)
				{
					break;
				}
				m_numExposedColumns--;
			}
			
			// Create native SQLServerColumn object for exposed tds data 
			ColumnArray = new SQLServerColumn[m_numExposedColumns];
		}

		internal int Count
		{
			get
			{
				if (ColumnArray != null)
				{
					return ColumnArray.Length;
				}
				return 0;
			}
		}

		internal SQLServerColumn[] Array
		{
			get
			{
				return ColumnArray;
			}
		}
		
		// Accessor methods
		
		internal SQLServerColumn this[int index]  
		{
			get { return ColumnArray[index];  }
			set { ColumnArray[index] = value; }
		}

		internal SQLServerColumn this[string index]  
		{
			// Goes through IndexOf, so an unknown name gives -1 and the array access then throws.
			get { return this[IndexOf(index)];  }
			set { this[IndexOf(index)] = value; }
		}
	    
		/// <summary>
		/// Lookup runs from strictest to loosest: exact hash match, then a current-culture
		/// comparison that ignores case, then one that also ignores kana type and width.
		/// </summary>
		internal int IndexOf(string columnName)
		{
			if (ColumnArray == null) 
			{
				return -1;
			}
			
			if (m_nameHash == null)
			{
				// Arrays are zero-based, so the length of the column array or the number
				// of columns is one greater than the upper bound of the column array.
				
				var colCount = ColumnArray.Length;
				// Built lazily from the column names on the first lookup, so it should only run
				// after tdsToCol has filled ColumnArray. With duplicate names, the later index
				// wins.
				m_nameHash = new Hashtable(colCount);
				for (int i = 0; i < colCount; i++)
				{
					m_nameHash[ColumnArray[i].ColumnName] = i;
				}
			}
			
			Object hashEntry = m_nameHash[columnName];
			if (hashEntry != null)
			{
				return (int) hashEntry;	
			}

			var colPosition = SearchCaseInsensitive(columnName, CompareOptions.IgnoreCase); 
			if (colPosition == -1)
			{
				colPosition = SearchCaseInsensitive(
					columnName, CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth); 
			}

			return colPosition;
		}
		
		private int SearchCaseInsensitive(string name, CompareOptions options)
		{
			int colCount = ColumnArray.Length;
			
			if (m_compareInfo == null)
			{
                m_compareInfo = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
			}
			
			for (int i = 0; i < colCount; i++)
			{
				if (m_compareInfo.Compare(ColumnArray[i].ColumnName, name, options) == 0)
				{
					// A loose match is cached under the caller's spelling, so the next lookup with
					// that spelling hits the hash directly.
					m_nameHash[name] = i;
					return i;
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Metadata is translated only on the first call, while values are copied on every call, so
		/// this runs once per row to refresh the column data.
		/// </summary>
		internal void tdsToCol()
		{
			if (!m_isMetaDataTranslated)
			{
				for (int i = 0; i < m_numExposedColumns; i++)
				{
					// Validate basetable info
					var col = new SQLServerColumn();
					tdsColumns[i].tdsToCol(col);
					ColumnArray[i] = col;
					
					if (col.BaseTableName != null)
					{
						// Splits a dotted base table name. For example, "a.b.c" gives catalog a,
						// schema b and table c, while "b.c" gives schema b and table c. With more
						// than three parts, only the first three are used. Schema and catalog only
						// fill names still unset.
						string[] names = col.BaseTableName.Split('.');
						if (names.Length != 1)
						{
							string schemaName = null;
							string catalogName = null;
					
							if (names.Length == 2)
							{
								schemaName = names[0];
								col.BaseTableName = names[1];
							}
							else 
							{
								catalogName = names[0];
								schemaName = names[1];
								col.BaseTableName = names[2];
							}

							if (col.BaseSchemaName == null)
							{
								col.BaseSchemaName = schemaName;
							}
							
							if (col.BaseCatalogName == null)
							{
								col.BaseCatalogName = catalogName;
							}
						}
					}
				}
				m_isMetaDataTranslated = true;
			}

			// Translate tdsData to columns
			for (int i = 0; i < m_numExposedColumns; i++)
			{
				// Null values (typed or untyped) are simply set to DBNull
				object value = tdsColumns[i].m_value;
				// Both a null reference and a typed null become DBNull, so IsNull and the DBNull
				// check in getString2 see one form.
				if (value == null)
				{
					value  = System.DBNull.Value;
				}
				ColumnArray[i].m_data = value;
			}
		}
	}
}
