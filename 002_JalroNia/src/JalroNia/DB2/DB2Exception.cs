using System;
using System.Runtime.Serialization;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Data.Common;
using System.Data;
using System.Text;
using Database.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	/// <summary>
	/// Represents an exception that was generated in the DB2 provider
	/// </summary>
	/// <remarks>
	/// The DB2Exception class contains one or more
	/// <see cref="DB2Error" /> objects that represent warnings or
	/// errors that were generated from the server
	/// </remarks>
	/// <since>2.00</since>
	[Serializable]
	public sealed partial class DB2Exception : global::System.Data.Common.DbException
	{
		internal const string footprint = "$Revision:   1.56.1.0  $";

		// SQL30081N: a communications error has been detected.
		internal const int CommunicationLinkFailure = -30081;
		
		private DB2ErrorCollection m_errors;
		internal bool IsTimeoutException;

		internal bool CancelSucceeded;
		
		/// <summary>
		/// Used to create SQL exceptions.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="number">Exception number</param>
		/// <param name="state">External SQL state</param>
		/// <param name="subClass">Exception subclass</param>
		private DB2Exception(
			string message, 
			int number, 
			string state,
			int subClass) : 
			this(message, number, state, subClass, null)
		{
		}

		/// <summary>
		/// Used internally to create DB2Exception objects.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="number">Exception number</param>
		/// <param name="state">External SQL state</param>
		/// <param name="subClass">Exception subclass</param>
		/// <param name="innerException">Inner exception</param>
		private DB2Exception(
            string message, 
            int number, 
            string state,
            int subClass,
			Exception innerException)
			: base (message, innerException)
		{
			// Create DB2Error object out of params
			m_errors = new DB2ErrorCollection();
			
			// Every exception built through this constructor holds exactly one error, so Number,
			// SQLState and ErrorPosition always have an entry at index 0 to read.
			DB2Error error = new DB2Error();
			error.m_message = message;
			error.m_number = number;
            error.m_sqlstate = state;
            error.m_errorPosition = subClass;

			m_errors.Add(error);
			
			// Populate reads the first error, so it must run after the error is added to the
			// collection.
			Populate();
		}		

		private DB2Exception(
			SerializationInfo info, 
			StreamingContext context) : 
			base (info, context)
		{
			// Reads the same "Errors" key that GetObjectData writes; renaming one without the
			// other breaks deserialization.
			m_errors = (DB2ErrorCollection)info.GetValue("Errors", typeof(DB2ErrorCollection));
		}

		/// <summary>
		/// Sets the SerializationInfo with information about the exception.
		/// </summary>
		/// <param name="serializationInfo">The data that is required to serialize the object.</param>
		/// <param name="context"> Describes the source and destination of a given serialized stream.</param>
		/// <since>2.00</since>
        public override void GetObjectData(
            SerializationInfo serializationInfo, 
            StreamingContext context)
        {
            if (serializationInfo == null)
            {
                throw Database.Common.ExceptionFactory.CreateArgumentNull();
            }

            serializationInfo.AddValue("Errors", m_errors, typeof(DB2ErrorCollection));
            base.GetObjectData(serializationInfo, context);
        }

		/// <summary>
		///   <para>Gets a collection of one or more <see cref='DB2Error'/> objects 
		///       that give details about 
		///       each warning or error returned by the data source.
		///   </para>
		/// </summary>
		/// <since>2.00</since>
		public DB2ErrorCollection Errors
		{
			get { return m_errors; }
		}

		/// <summary>Gets a single string of the concatenated message from all DB2Errors.</summary>
		/// <since>2.00</since>
		public override string Message
		{
			get 
            { 
                string message ;
				// A single error returns its text directly; with several, the messages are joined
				// by CRLF with no trailing separator, for example "A\r\nB".
				if (m_errors.Count == 1)
				{
					message= ((DB2Error)m_errors[0]).Message;
				}
				else
				{
					bool needsSeparator = false;
					StringBuilder errBuilder = new StringBuilder();
					foreach (DB2Error err in m_errors)
					{
						if (needsSeparator)
						{
							errBuilder.Append("\r\n");
						}
						errBuilder.Append(err.Message);
						needsSeparator = true;
					}
					message=errBuilder.ToString();
				}
	
				return message;

			}
		}

        /// <summary>
        /// Gets the error number of the first (main) DB2Error object
        /// </summary>
        /// <returns>The first (main) DB2Error object's error number</returns>
        /// <since>2.00</since>
        public int Number
        {
            get { return m_errors[0].Number; }
        }

        ///   <summary>
        ///   Gets the SQLSTATE of the first (main) DB2Error object.
        ///   </summary>
        ///   <returns>
        ///  The first (main) DB2Error object's SQLSTATE.
        ///   </returns>
        ///   <since>2.00</since>
        public string SQLState
        {
            get { return m_errors[0].SQLState; } 
        }

        /// <summary>
        /// Gets the index into the SQL command of SQL script that generated this exception
        /// </summary>
        public int ErrorPosition
        {
            get { return m_errors[0].ErrorPosition; }
        }

		/// <summary>
		/// The enum member name is the resource key, so renaming a DB2ExceptionReason member needs
		/// a matching resource entry.
		/// </summary>
		internal static string BuildReasonMessage(DB2ExceptionReason reason, params string[] args)
		{
            string key = reason.ToString();
			string rMessage = StringResolver.ResolveString(key);
			return String.Format(rMessage,args);
		}

        // Splits the message tokens sent by the server into an array. The first two entries
        // hold the code and the SQL state, the remaining ones the tokens in order.
        internal static string[] SplitMessageArguments( ConnectionSession session, int code,
            string sqlState, string requestedVariables)
        {
            // Slots 0 and 1 hold the code and SQL state, leaving at most eight token slots (2 to
            // 9); tokens beyond that are dropped and unused slots stay null.
            string[] vars = new string[10]; // var number 10 is index 9, arrays start at 0
            char delim = '\xFF';
            vars[0] = code.ToString();
            vars[1] = sqlState;
            if ( requestedVariables == null )
                requestedVariables = String.Empty;
            int index; // to capture the IndexOf position of a delimiter
            int startOfLastVarParsed = 0;
            for ( int i = 2; i < 10; i++ )
            {
                // if there is more to parse, parse it!
                if ( startOfLastVarParsed < requestedVariables.Length )
                {
                    // look first for \xFF delimiters and extract the var "so delimited"
                    index = requestedVariables.IndexOf(delim, startOfLastVarParsed);
                    // An index equal to the start means an empty token; no branch advances past
                    // it, so the remaining slots stay null.
                    if ( index > startOfLastVarParsed )
                    {
                        vars[i] = requestedVariables.Substring(
                            startOfLastVarParsed, index - startOfLastVarParsed );
                        startOfLastVarParsed = index + 1;
                    }
                        // if there are no such delimiters, then look for ? delimiters and extract the var "so delimited"
                    else if ( index == -1 )
                    {
                        index = requestedVariables.IndexOf("?", startOfLastVarParsed);
                        if ( index > startOfLastVarParsed )
                        {
                            vars[i] = requestedVariables.Substring(
                                startOfLastVarParsed, index - startOfLastVarParsed );
                            startOfLastVarParsed = index + 1;
                        }
                            // if there are still no delimiters, then look for \uF8F3 delimiters and extract the var "so delimited"
                        else if ( index == -1 )
                        {
                            index = requestedVariables.IndexOf("\uF8F3", startOfLastVarParsed);
                            if ( index > startOfLastVarParsed )
                            {
                                vars[i] = requestedVariables.Substring(
                                    startOfLastVarParsed, index - startOfLastVarParsed );
                                startOfLastVarParsed = index + 1;
                            }
                                // if there are still no delimiters, then take the remainder
                            else if ( index == -1 )
                            {
                                vars[i] = requestedVariables.Substring(startOfLastVarParsed);
                                break;
                            }
                        }
                    }
                }
            }
            return vars;
        }

		internal static string BuildMessage(ConnectionSession session, int code, string sqlState, 
            string requestedVariables)
		{
            return BuildFormattedMessage( session, code, sqlState, SplitMessageArguments(session, code, sqlState, requestedVariables) );
 		}

        internal static string BuildFormattedMessage(ConnectionSession session, int code, string sqlState, 
                                          string[] vars)
        {
            StringBuilder b = new StringBuilder(10);
            string key = null;
            string value = null;
            string fallbackKey = null;
			
            // The prefix follows the server platform: "DSN" for MVS, "QAS" for AS400 and "SQL" for
            // every other platform.
            switch (session.drdaConnection.Platform)
            {
                case DRDAPlatform.MVS:
                    b.Append("DSN");
                    break;
                case DRDAPlatform.AS400:
                    b.Append("QAS");
                    break;
                case DRDAPlatform.UNKNOWN:
                case DRDAPlatform.AIX:
                case DRDAPlatform.LINUX:
                case DRDAPlatform.HPUX:
				case DRDAPlatform.LINUX390:
                default:
                    b.Append("SQL");
                    break;
            }
            // Positive codes are warnings and negative ones errors, each padded to five digits;
            // for example -204 on MVS gives key "DSNE00204".
            if (code > 0)
            {
                fallbackKey = "SQLW00000";
                b.Append("W");
                b.AppendFormat("{0:D5}", Math.Abs(code));
            }
            else if (code < 0)
            {
                fallbackKey = "SQLE00000";
                b.Append("E");
                b.AppendFormat("{0:D5}", Math.Abs(code));
            }
            else
            {
                fallbackKey = "SQLW00000";
                b.Append("S");
                // A zero code keys the message by SQL state instead of by number.
                b.AppendFormat("{0:5}", sqlState);
            }

            key = b.ToString();
            value = m_resourceManager.GetString(key);
            // The platform key was not found, so the lookup retries with the generic "SQL" prefix,
            // then falls back to a general warning or error message.
            if (value == null)
            {
                // Try again?
                b = new StringBuilder(10);
                if (code > 0)
                {
                    b.Append("SQLW");
                    b.AppendFormat("{0:D5}", Math.Abs(code));
                }
                else if (code < 0)
                {
                    b.Append("SQLE");
                    b.AppendFormat("{0:D5}", Math.Abs(code));
                }
                else
                {
                    b.Append("SQLS");
                    b.AppendFormat("{0:5}", sqlState);
                }
                key = b.ToString();
                value = m_resourceManager.GetString(key);
            }
            if (value == null)
            {
                key = fallbackKey;
                value = StringResolver.ResolveString(key);
            }

            // The message is used as a format string, so tokens fill {0}, {1}... in order; {0} is
            // the code and {1} the SQL state.
            if (vars != null)
                return String.Format(value, vars);
            return value;
		}

		internal static Exception CreateInternalException(string exception)
		{
			InvalidOperationException ex = new InvalidOperationException(exception);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static Exception CreateChainedException(string message, DB2Exception inner)
		{
			// The chained exception copies the inner exception's number, state and position so the
			// outer one reports the same main error.
			DB2Exception ex = new DB2Exception(message, inner.Number,
				inner.SQLState, inner.ErrorPosition,
				inner);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static Exception CreateWrappedException(
            string message, 
            int number, 
            string state,
            Exception inner)
		{
			DB2Exception ex = new DB2Exception(message, number, state, 0, inner);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static Exception CreateReasonException(DB2ExceptionReason reasonEnum, params string[] args)
		{
            return CreateReasonExceptionWithCause(reasonEnum, null, args);
		}
		internal static Exception CreateReasonExceptionWithCause(DB2ExceptionReason reasonEnum, Exception inner,
			 params string[] args)
		{
            string errorMessage = DB2Exception.BuildReasonMessage(reasonEnum, args);
			return CreateReasonExceptionWithTextAndCause(reasonEnum, errorMessage, inner);
		}

		internal static Exception CreateConnectionIOException(ConnectionSession session, string message,
			IOException ioException)
		{
			return CreateConnectionIOException(session, message, ioException, false);
		}

		/// <summary>
		/// An I/O failure on the session's link (message names the operation). A timed-out
		/// receive is marked IsTimeoutException, so the connection doesn't reconnect for it; any
		/// other failure carries SQLCODE -30081 (communication error), for which it does.
		/// </summary>
		internal static Exception CreateConnectionIOException(ConnectionSession session, string message,
			IOException ioException, bool timedOut)
		{
			if (timedOut)
			{
				DB2Exception timeout = (DB2Exception)CreateReasonExceptionWithCause(DB2ExceptionReason.RECEIVE_TIMEOUT, ioException, message);
				timeout.IsTimeoutException = true;
				return timeout;
			}
			DB2Exception failure = new DB2Exception(BuildReasonMessage(DB2ExceptionReason.COMMUNICATION_LINK_FAILURE, message),
				-30081, "08001", 0, ioException);
			TraceLogger.TraceError(failure);
			return failure;
		}

		internal static Exception CreateServerException(ConnectionSession session, int code, string sqlState,
			string[] vars)
		{
			string message = BuildFormattedMessage(session, code, sqlState, vars);
			DB2Exception ex = new DB2Exception(message, code, sqlState, 0);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static Exception CreateServerMessageException(ConnectionSession session, int code, string sqlState,
			string requestedVariables)
		{
			string[] vars = SplitMessageArguments(session, code, sqlState, requestedVariables);
			string message = BuildFormattedMessage(session, code, sqlState, vars);
			DB2Exception ex = new DB2Exception(message, code, sqlState, 0);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static DB2Exception CreateSimpleException(string message, int number, string state)
		{
			DB2Exception ex = new DB2Exception(message, number, state, 0);
			TraceLogger.TraceError(ex);
			return ex;
		}

		internal static Exception CreateReasonExceptionWithText(DB2ExceptionReason reasonEnum, 
			string reason)
		{
			return CreateReasonExceptionWithTextAndCause(reasonEnum, reason, null);
		}
		internal static Exception CreateReasonExceptionWithTextAndCause(DB2ExceptionReason reasonEnum, 
			string reason, Exception inner)
		{
			Exception innerEx = null;
			// The reason decides the exception type callers receive; the casts in ExceptionFactory
			// depend on this mapping, for example PARAMETER_MISSING must stay an
			// InvalidOperationException.
			switch(reasonEnum)
			{
				case DB2ExceptionReason.NO_SOCKET:
				case DB2ExceptionReason.ISOLATIONLEVEL_NOT_SUPPORTED: 
				case DB2ExceptionReason.REAUTH_FAILED:
				case DB2ExceptionReason.NPWD_NOT_SUPPORTED_FOR_POOLING:
					innerEx = new InvalidOperationException(reason, inner);
					break;
				case DB2ExceptionReason.BAD_DATA_TYPE:
				case DB2ExceptionReason.INVALID_CONNECTION_TIMEOUT:
					innerEx = new ArgumentOutOfRangeException(reason, inner);
					break;
				case DB2ExceptionReason.SECMEC_INVALID:
				case DB2ExceptionReason.SSL_AUTH_FAILED:
					innerEx = new DB2Exception(reason, 0, "08001", 0);
					break;
				case DB2ExceptionReason.PARAMETER_COUNT_MISMATCH:
				case DB2ExceptionReason.PARAMETER_MISSING:
					// This branch does not attach the inner exception.
					innerEx = new InvalidOperationException(reason);
					break;
				case DB2ExceptionReason.UNHANDLED_CODEPOINT:
					innerEx = new DB2Exception(reason, 0, "HY000", 0);
					break;
				case DB2ExceptionReason.THREEPARTNAME_NOT_SUPPORTED:
                    innerEx = new ArgumentException(reason, inner);
					break;
				case DB2ExceptionReason.RECEIVE_TIMEOUT:
					// A receive timeout reports number -1361 with state "40001".
					innerEx = new DB2Exception(reason, -1361, "40001", 0);
					break;
				case DB2ExceptionReason.INTERRUPT_TOKEN_INVALID:
					innerEx = new DB2Exception(reason, 0, "HY018", 0);
					break;
				case DB2ExceptionReason.INVALID_SERVICEPRINCIPAL:
				case DB2ExceptionReason.UNEXPECTED_PROVIDER_ERROR:
				case DB2ExceptionReason.COMMUNICATION_LINK_FAILURE:
				default:
					innerEx = new DB2Exception(reason, 0, "HY000",
						0, inner);
					break;
			}
			TraceLogger.TraceError(innerEx);
			return innerEx;
		}

		// Exposes the details of the main error in the Data dictionary
		private void Populate()
		{
            // Data.Add throws on a duplicate key, so Populate must run only once per instance.
            this.Data.Add("JalroNia.SQLState", this.SQLState);
            this.Data.Add("JalroNia.Number", this.Number);
            this.Data.Add("JalroNia.ErrorPosition", this.ErrorPosition);
		}

		internal static Exception CreateReasonOnlyException(DB2ExceptionReason reasonEnum)
		{
			return CreateReasonException(reasonEnum, new string[0]);
		}

		#region string resources
		/// <summary>
		/// Looked up by the full resource name in this assembly; moving or renaming the resource
		/// file breaks every message lookup.
		/// </summary>
		private static ResourceManager m_resourceManager = new ResourceManager("JalroNia.DB2.DB2Strings",
			typeof (DB2Exception).Module.Assembly);
		#endregion
	}
}
