using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	#region Error/ErrorCollection

	/// <summary>Represents an error from the SQL server.</summary>
	[Serializable]
	public sealed class SQLServerError
	{
		internal const string footprint = "$Revision:   1.9.5.0  $";
		private string m_message;
		private int m_number;
		private string m_sqlState;
		private int m_class;
		private int m_lineNumber;
		private string m_procedure;

		internal SQLServerError()
		{
		}
		internal SQLServerError(int number, String message, int errorClass, int lineNum, String proc)
		{
			m_number = number;
			m_message = message;
			m_class = errorClass;
			m_lineNumber = lineNum;
			m_procedure = proc;
		}

		/// <summary>The error message.</summary>
		public string Message
		{
			get
			{
				return m_message;
			}
		}
		internal void SetMessage(string p)
		{
			m_message = p;
		}

		/// <summary>The error code.</summary>
		public int Number
		{
			get
			{
				return m_number;
			}
		}
		internal void SetNumber(int n)
		{
			m_number = n;
		}

		/// <summary>The error severity level.</summary>
		public int Class
		{
			get
			{
				return m_class;
			}
		}

		/// <summary>Gets the line number within the Transact-SQL command batch or stored procedure that contains the error.</summary>
		public int LineNumber
		{
			get
			{
				return m_lineNumber;
			}
		}

		/// <summary>Gets the name of the stored procedure or remote procedure call (RPC) that generated the error.</summary>
		public string Procedure
		{
			get
			{
				return m_procedure;
			}
		}

		/// <summary>The reference: industry specified 5 chars SQLState</summary>
		public string SQLState
		{
			get
			{
				// An explicitly set state always wins. Otherwise the state is derived from Number
				// on every read, and unlisted numbers fall back to "HY000". Number 0 maps to
				// "01000", so an error built from a message alone reports "01000" unless
				// SetSqlState is called.
				if (null != m_sqlState)
					return m_sqlState;

				switch (m_number)
				{
					case 0:
					case 919:
					case 926:
					case 3606:
					case 3607:
					case 3622:
					case 5701:
					case 5703:
						return "01000"; // success with info

					case 16934:
					case 16947:
						return "01001";

					case 8153:
						return "01003"; // Null value, aggregate eliminate null

					case 120:
					case 121:
						return "07008";

					case 911:
					case 916:
					case 2740:
					case 4017:
					case 4019:
					case 17809:
					case 18450:
					case 18458:
						return "08004";	// reject login

					case 512:
						return "21000";

					case 109:
					case 110:
					case 213:
						return "21S01"; // insert/update with incomplete columns

					case 4409:
					case 4501:
					case 4502:
						return "21S02";	// select with column's number not matching the view

					case 8115:
					case 8152:
						return "22001";

					case 168:
					case 220:
					case 232:
					case 236:
					case 237:
					case 238:
					case 240:
					case 244:
					case 246:
					case 248:
					case 535:
					case 1007:
						return "22003";

					case 210:
					case 211:
					case 241:
					case 242:
					case 295:
					case 296:
					case 517:
						return "22007";

					case 8134:
						return "22012"; // zero-divide

					case 206:
					case 235:
					case 245:
					case 247:
					case 249:
					case 256:
					case 305:
					case 409:
					case 518:
					case 529:
						return "22018";

					case 1010:
						return "22019"; //character as the escape character is not valid.

					case 310:
						return "22025";

					case 221:
					case 233:
					case 234:
					case 272:
					case 273:
					case 515:
					case 544:
					case 547:
					case 1505:
					case 1508:
					case 2601:
					case 2615:
					case 2627:
					case 3604:
					case 3605:
					case 8101:
						return "23000";

					case 16930:
					case 16931:
						return "24000";

					case 266:
					case 628:
					case 3902:
					case 3903:
					case 3906:
					case 3908:
					case 6401:
						return "25000";

					case 4002:
					case 18456:
					case 18459:
						return "28000";

					case 16916:
						return "34000";

					case 1205:
					case 1211:
					case 7112:
						return "40001";

					case 229:
					case 230:
						return "42000";

					case 2714:
						return "42S01";

					case 208:
					case 239:
					case 267:
					case 1906:
					case 2501:
					case 2706:
					case 3701:
					case 4401:
					case 4701:
					case 4902:
					case 4924:
						return "42S02";

					case 1913:
						return "42S11";

					case 3718:
						return "42S12";

					case 2705:
					case 2727:
					case 4506:
						return "42S21";

					case 207:
						return "42S22";

					case 550:
						return "44000";

					case 16902:
						return "HY109";
					default:
						return "HY000";
				}
			}
		}
		internal void SetSqlState(string p)
		{
			m_sqlState = p;
		}
	}

	/// <summary>A collection of SQLServerError instances.</summary>
	[Serializable]
	public sealed class SQLServerErrorCollection : System.Collections.ICollection
	{
		internal const string footprint = "$Revision:   1.4.5.0  $";

		ArrayList m_errorList = new ArrayList();

		/// <summary>Basic implementation of the method CopyTo in the ICollection interface.</summary>
		public void CopyTo(Array array, int index)
		{
			m_errorList.CopyTo(array, index);
		}

		/// <summary>Basic implementation of the property Count in the ICollection interface.</summary>
		public int Count
		{
			get
			{
				return m_errorList.Count;
			}
		}

		/// <summary>Basic implementation of the property IsSynchronized in the ICollection interface.</summary>
		public bool IsSynchronized
		{
			get
			{
				return m_errorList.IsSynchronized;
			}
		}

		/// <summary>Basic implementation of the property SyncRoot in the ICollection interface.</summary>
		public object SyncRoot
		{
			get
			{
				return m_errorList.SyncRoot;
			}
		}

		/// <summary>Basic implementation of the method GetEnumerator in the IEnumerable interface.</summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_errorList.GetEnumerator();
		}

		/// <summary>Gets the error at the specified index.</summary>
		public SQLServerError this[int index]
		{
			get
			{
				return (SQLServerError)m_errorList[index];
			}
			set
			{
				m_errorList[index] = value;
			}
		}

		/// <summary>Add a SQLServerError to the end of the collection.</summary>
		internal int Add(SQLServerError c)
		{
			return m_errorList.Add(c);
		}
	}
	#endregion // Error/ErrorCollection

	internal class SQLServerEscapeTranslator : MiviTra.Common.CommonEscapeTranslator
	{
		internal const string Revision = "$Revision:   1.6.5.0  $";
		internal SQLServerEscapeTranslator(SQLServerSession session)
		{
		}

		/// <summary>
		/// Unlisted types return 0, the same as 8194 and 8208.
		/// </summary>
		internal override int getTranslationNeeded(int t)
		{
			switch (t)
			{
				case 8212:
					{
						return 1;
					}
				case 8193:
				case 8196:
				case 8200:
				case 8209:
				case 8210:
					{
						return 2;
					}
				case 8194:
				case 8208:
					{
						return 0;
					}
				default:
					{
						return 0;
					}
			}
		}

		/// <summary>
		/// Only data types 8193 and 8196 produce a literal, and only when the fraction text is
		/// longer than 4 characters. Every other input returns null. The first 4 fraction
		/// characters are appended straight after the seconds, so the fraction text must carry its
		/// own separator. For example, ".1234567" contributes ".123".
		/// </summary>
		internal override string translateTimestampEscape(MiviTra.Common.CommonTimestampEscape value)
		{
			string date = null;
			switch (value.EscapeType)
			{
				case 8193:
				case 8196:
					{
						string dt = value.getSecondsFraction();
						if (dt != null && dt.Length > 4)
						{
							date = string.Empty;
							// 8196 builds a full "{ts 'y-m-d h:m:s.fff'}" escape and 8193 builds a
							// time-only "{t 'h:m:s.fff'}" escape. Parts are concatenated as
							// returned, with no padding added here.
							if (value.EscapeType == 8196)
							{
								date = date + "{ts '" + value.getYear() + "-" + value.getMonth() + "-" + value.getDay() + " ";
							}
							else
								date += "{t '";
							date = date + value.getHour() + ":" + value.getMinutes() + ":" + value.getSeconds() + dt.Substring(0, 4) + "'}";
						}
						break;
					}
			}
			return date;
		}

		/// <summary>
		/// Function and call escapes are kept as written: the server reads them itself.
		/// </summary>
		internal override string translateFunctionEscape(MiviTra.Common.CommonFunctionEscape functionEscape)
		{
			return null;
		}

		internal override string translateCallEscape(MiviTra.Common.CommonCallEscape callEscape)
		{
			return null;
		}

		/// <summary>
		/// The translator keeps no state between statements.
		/// </summary>
		internal void Reset()
		{
		}
	}

	/// <summary>The exception thrown when the SQL server returns an error or the connection fails.</summary>
	[Serializable]
	public sealed class SQLServerException : DbException
	{
		internal const string footprint = "$Revision:   1.15.5.0  $";
		private SQLServerErrorCollection m_errors;

		/// <summary>
		/// The collection must hold at least one error. AddDataEntries and the first-error
		/// properties index m_errors[0] and would throw on an empty collection.
		/// </summary>
		internal SQLServerException(SQLServerErrorCollection errors)
		{
			m_errors = errors;
			AddDataEntries();
		}

		/// <summary>
		/// Always seeds the collection with one error numbered 0 carrying the message. This
		/// guarantees that Errors[0] exists for the first-error properties and for callers that
		/// overwrite its number and state.
		/// </summary>
		internal SQLServerException(string message, System.Exception innerException)
			: base(message, innerException)
		{
			m_errors = new SQLServerErrorCollection();
			SQLServerError error = new SQLServerError();
			error.SetMessage(message);
			error.SetNumber(0);
			m_errors.Add(error);
			// Must run after m_errors is assigned, because every Data value is read through
			// m_errors[0].
			AddDataEntries();
		}

		/// <summary>
		/// The "Errors" key must match the name written in GetObjectData, or deserialization fails
		/// to find the collection.
		/// </summary>
		private SQLServerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_errors = (SQLServerErrorCollection)info.GetValue("Errors", typeof(SQLServerErrorCollection));
		}

		/// <summary>Stores the error collection with the serialized exception.</summary>
		public override void GetObjectData(SerializationInfo serializationInfo, StreamingContext context)
		{
			if (serializationInfo == null)
				throw CreateArgumentNullExceptionNamed("serializationInfo");
			// The error collection is stored before the base class writes its own state. Both
			// halves are needed to rebuild the exception.
			serializationInfo.AddValue("Errors", m_errors, typeof(SQLServerErrorCollection));
			base.GetObjectData(serializationInfo, context);
		}

		private static ArgumentNullException CreateArgumentNullExceptionNamed(string name)
		{
			return CEM.CreateArgumentNullWithMessage(name);
		}

		/// <summary>The errors returned by the server.</summary>
		public SQLServerErrorCollection Errors
		{
			get
			{
				return m_errors;
			}
		}

		/// <summary>The error code of the first error.</summary>
		public int Number
		{
			get
			{
				return m_errors[0].Number;
			}
		}

		/// <summary>The severity level of the first error.</summary>
		public int Class
		{
			get
			{
				return m_errors[0].Class;
			}
		}

		/// <summary>The line number of the first error.</summary>
		public int LineNumber
		{
			get
			{
				return m_errors[0].LineNumber;
			}
		}

		/// <summary>The procedure that raised the first error.</summary>
		public string Procedure
		{
			get
			{
				return m_errors[0].Procedure;
			}
		}

		/// <summary>The SQLState of the first error.</summary>
		public string SQLState
		{
			get
			{
				return m_errors[0].SQLState;
			}
		}

		/// <summary>The messages of all errors, one per line.</summary>
		public override string Message
		{
			get
			{
				// A single error returns its message unchanged. Several errors are joined with
				// CRLF, and an empty collection yields an empty string.
				if (m_errors.Count == 1)
					return m_errors[0].Message;

				bool first = true;
				StringBuilder builder = new StringBuilder();
				foreach (SQLServerError error in m_errors)
				{
					if (!first)
						builder.Append("\r\n");
					builder.Append(error.Message);
					first = false;
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Data.Add throws on a duplicate key, so this may run only once per instance. The
		/// deserializing constructor does not call it again.
		/// </summary>
		private void AddDataEntries()
		{
			Data.Add("JalroNia.SQLState", SQLState);
			Data.Add("JalroNia.Number", Number);
			Data.Add("JalroNia.LineNumber", LineNumber);
			Data.Add("JalroNia.Class", Class);
			Data.Add("JalroNia.Procedure", Procedure);
		}

		/// <summary>
		/// Negative numbers keep client-side failures apart from server error numbers. The factory
		/// uses them for timeouts and link failures.
		/// </summary>
		internal static readonly int CommLinkFailureNumber = -1;
		internal static readonly int SocketTimeout = -2;
	}

	/// <summary>Creates the provider's data access objects.</summary>
	public sealed class SQLServerFactory : DbProviderFactory
	{
		/// <summary>The single factory instance.</summary>
		public static SQLServerFactory Instance;

		/// <summary>
		/// The static constructor creates the only instance, and the private constructor keeps
		/// other code from creating more.
		/// </summary>
		static SQLServerFactory()
		{
			Instance = new SQLServerFactory();
		}

		private SQLServerFactory()
		{
		}

		/// <summary>Creates a command.</summary>
		public override DbCommand CreateCommand()
		{
			return new SQLServerCommand();
		}

		/// <summary>Creates a code access permission.</summary>
		public override CodeAccessPermission CreatePermission(PermissionState state)
		{
			return new SQLServerPermission(state);
		}

		/// <summary>Creates a command builder.</summary>
		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new SQLServerCommandBuilder();
		}

		/// <summary>Creates a connection.</summary>
		public override DbConnection CreateConnection()
		{
			return new SQLServerConnection();
		}

		/// <summary>Creates a data adapter.</summary>
		public override DbDataAdapter CreateDataAdapter()
		{
			return new SQLServerDataAdapter();
		}

		/// <summary>Creates a connection string builder.</summary>
		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new SQLServerConnectionStringBuilder();
		}

		/// <summary>Creates a parameter.</summary>
		public override DbParameter CreateParameter()
		{
			return new SQLServerParameter();
		}
	}

	/// <summary>Provides the data of an informational message event.</summary>
	public sealed class SQLServerInfoMessageEventArgs : EventArgs
	{
		internal const string Revision = "$Revision:   1.7.5.0  $";
		private SQLServerErrorCollection m_errors;
		private string m_message;
		private string m_source;

		/// <summary>
		/// Takes the message from the first error, so the collection must not be empty.
		/// </summary>
		internal SQLServerInfoMessageEventArgs(SQLServerErrorCollection errors)
		{
			SetErrors(errors);
			SetMessage(errors[0].Message);
			SetSource(SQLServerStrings.SOURCE_NAME);
		}

		/// <summary>
		/// Wraps a plain message in a one-error collection, so Errors[0] always exists for
		/// handlers.
		/// </summary>
		internal SQLServerInfoMessageEventArgs(string message)
		{
			SQLServerErrorCollection errors = new SQLServerErrorCollection();
			SQLServerError error = new SQLServerError();
			error.SetMessage(message);
			errors.Add(error);
			SetErrors(errors);
			SetMessage(error.Message);
			SetSource(SQLServerStrings.SOURCE_NAME);
		}

		/// <summary>The messages sent by the server.</summary>
		public SQLServerErrorCollection Errors
		{
			get
			{
				return m_errors;
			}
		}

		/// <summary>The text of the message.</summary>
		public string Message
		{
			get
			{
				return m_message;
			}
		}

		/// <summary>The source of the message.</summary>
		public string Source
		{
			get
			{
				return m_source;
			}
		}

		internal void SetSource(string source)
		{
			m_source = source;
		}

		internal void SetMessage(string message)
		{
			m_message = message;
		}

		internal void SetErrors(SQLServerErrorCollection errors)
		{
			m_errors = errors;
		}
	}
}
