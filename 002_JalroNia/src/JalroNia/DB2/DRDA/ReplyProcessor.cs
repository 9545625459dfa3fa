/*
 * Reads a DRDA reply stream one object at a time, turns error replies into DB2Exceptions, and
 * reports SQLCA warnings to the owning connection as info messages. AttachLink joins the processor
 * to a ConnectionSession: it takes that session's reader (Buffer) and writer (Binder) and
 * subscribes Dispatch to the session's state changes. ReadResult flushes the written request and
 * starts the reply chain. ProcessReplyStream then reads each 4-byte header and passes the object
 * body to HandleCodepoint, whose return value decides whether the loop goes on. SQLCA objects go
 * through ParseSqlca, which fills the diagnostic fields that ThrowPending and LogAndNotify read.
 */
using System;
using System.Globalization;
using Database.Common;
using MiviTra.Utility;
using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// <para>
	/// Base for objects that process the reply messages of a DRDA server.
	/// It walks the reply stream codepoint by codepoint, records severity and
	/// diagnostics, raises informational messages and turns error replies
	/// into exceptions.
	/// </para>
	/// </summary>
	internal abstract partial class ReplyProcessor : DrdaConstants
	{
		internal const short StateInitial = 0;
		internal const short StateReading = 1;
		internal const short StateWaiting = 2;
		internal const short StateComplete = 3;
		internal const short StateError = 4;

		internal DrdaSession Session;
		private ConnectionSession.SessionEventHandler _stateChangeHandler;
		internal ConnectionSession Owner;
		private bool _isdeleted;
		internal int ProtocolLevel;
		internal bool HasResult;
		internal string ColumnText;
		protected bool ReplyPending;
		protected bool IsFlushing;
		internal bool IsClosed;
		internal bool IsOpen;
		internal bool IsPooled;
		protected DataFormat CurrentState;
		internal int CurrentIndex;
		internal int Position;
		internal int Length;
		internal int Flags;
		internal bool IsCanceled;
		internal bool IsAbandoned;
		internal System.Exception PendingException;
		/// <summary>
		/// TryProcessReplies raises this to 2 while it drains a reply, so the SQLCA branch of
		/// HandleCodepoint keeps the loop running instead of returning ReplyPending.
		/// </summary>
		internal int ReentrancyDepth;
		/// <summary>
		/// The bound session's reader, or null when unbound; every reading method dereferences it,
		/// so they all need a bound session.
		/// </summary>
		internal DrdaDataReader Buffer;
		internal PacketWriter Binder;
		internal bool IsBound;
		internal ErrorContext Context;
		internal bool IsDirty;
		internal string ObjectName;
		internal string MessageText;
		internal int MessageNumber;
		internal string SqlState;
		internal string ErrorDetail;
		protected bool MoreReplies;
		/// <summary>
		/// Header of the reply object being handled; ReplyLength no longer counts the 4 header
		/// bytes once the loop has subtracted them.
		/// </summary>
		protected short Codepoint;
		protected short ReplyLength;
		internal int ArgumentCount;
		// The rows the last statement changed, from its SQLCA (SQLERRD3).
		internal int RowsChanged;

		protected ReplyProcessor()
		{
		}

		protected ReplyProcessor(ConnectionSession session)
		{
			AttachLink(session);
		}

		/// <summary>
		/// Joins this processor to a session (or, with null, leaves the one it has): it takes the
		/// session's reader and writer and hears the session's state changes.
		/// </summary>
		internal void AttachLink(ConnectionSession session)
		{
			// Unsubscribes from the old owner only when the session changes, so passing the
			// current owner again leaves exactly one subscription.
			if (Owner != null && !Object.ReferenceEquals(Owner, session))
			{
				Owner.RemoveEventHandler(StateChangeHandler);
			}
			// Subscribes only to a new session; with the same session neither branch runs and the
			// handler is not added twice.
			if (session != null && !Object.ReferenceEquals(Owner, session))
			{
				session.AddEventHandler(StateChangeHandler);
			}
			Owner = session;
			// A null session also clears Buffer and Binder through BindSession.
			BindSession(session == null ? null : session.drdaConnection);
		}

		internal void BindSession(DrdaSession session)
		{
			Session = session;
			if (Session != null)
			{
				Buffer = Session.Reader;
				Binder = Session.Writer;
				return;
			}
			Buffer = null;
			Binder = null;
		}

		/// <summary>
		/// The delegate is created once and reused, so the add and remove calls in AttachLink get
		/// the same handler.
		/// </summary>
		private ConnectionSession.SessionEventHandler StateChangeHandler
		{
			get
			{
				if (_stateChangeHandler == null)
				{
					_stateChangeHandler = new ConnectionSession.SessionEventHandler(this.Dispatch);
				}
				return _stateChangeHandler;
			}
		}

		internal bool isDeleted
		{
			get
			{
				return _isdeleted;
			}
		}

		/// <summary>
		/// Phase0 re-runs AttachLink with the session that raised the event, which rebinds the
		/// reader and writer to its current drdaConnection; the other phases do nothing here but
		/// may be overridden.
		/// </summary>
		internal virtual void DispatchAction(ConnectionSession obj, ReplyPhase p_state)
		{			
			switch(p_state)
			{
				case ReplyPhase.Phase0:
					AttachLink(obj);
				break;
				case ReplyPhase.Phase1:
				case ReplyPhase.Phase2:
				break;
			}
		}

		protected void Dispatch(ConnectionSession obj, ReplyPhase p_state)
		{
			DispatchAction(obj, p_state);
		}

		/// <summary>
		/// The length argument is passed on as the time-out in seconds that ReadResultCore takes.
		/// </summary>
		internal virtual bool ReadResult(int length)
		{
			BeginRead();
			return ReadResultCore(length);
		}

		/// <summary>
		/// Chains a commit (RDBCMM) after the request the writer holds, which must have asked for
		/// it to follow (chaining flag 64 in its last DSS header).
		/// </summary>
		protected void WriteChainedCommit()
		{
			// Opens a DSS, adds an empty object with codepoint 0x200E, closes that object's length
			// and then patches the DSS length so it covers the object; the DSS length is set last.
			int dssStart = Binder.BeginDssHeader((short)1, (short)0);
			int sectionStart = Binder.BeginTypedSection((short)0x200E);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
		}

		/// <summary> Sends the request the writer holds. </summary>
		private void BeginRead()
		{
			Binder.Flush();
		}

		/// <summary>
		/// Waits for the reply, at most the given seconds (0: the link's own limit), and starts
		/// reading it; true once it has come. A reply that has not come by then is the running
		/// statement's: it is interrupted (as Cancel does) and its reply waited for, and the
		/// interrupt's error that it brings is thrown as the time-out (ThrowPending).
		/// </summary>
		protected virtual bool ReadResultCore(int timeout)
		{
			// Saves the link's limit so that a per-call limit never outlives the call; the finally
			// block restores it on every path, including a rethrow.
			int savedTimeout = Buffer.ReceiveTimeout;
			if (timeout > 0)
			{
				Buffer.ReceiveTimeout = timeout;
			}
			try
			{
				Buffer.StartChain();
			}
			catch (System.IO.IOException) when (timeout > 0)
			{
				// Restores the link's own limit before the second wait, so that wait for the
				// interrupted statement's reply is not cut short by the per-call limit.
				Buffer.ReceiveTimeout = savedTimeout;
				// Recording the cancel lets ThrowPending wrap the server's error as a request
				// time-out.
				IsCanceled = Owner.SendCancel();
				Buffer.StartChain();
			}
			finally
			{
				Buffer.ReceiveTimeout = savedTimeout;
			}
			return true;
		}

		internal bool TryProcessReplies()
		{
			// When the owner reports no reply, nothing is read and false is returned.
			bool received = Owner.ReceiveReply();
			if (received)
			{
				int savedDepth = ReentrancyDepth;
				// A nonzero depth makes every SQLCA return true, so the whole stream is read to
				// its end.
				ReentrancyDepth = 2;
				try
				{
					try
					{
						Buffer.StartChain();
						ProcessReplyStream();
					}
					catch (DB2Exception e)
					{
						// Any DB2Exception raised while draining is rethrown as a
						// request-timed-out exception that wraps it.
						throw JalroNia.DB2.ExceptionFactory.CreateRequestTimedOutException(e);
					}
				}
				finally
				{
					// Restored in finally so that a throw does not leave the raised depth behind.
					ReentrancyDepth = savedDepth;
				}
			}
			return received;
		}

		internal virtual void Reset()
		{
		}

		/// <summary>
		/// Reads the reply objects of the current reply stream one after
		/// another until a handler reports that no more replies are expected.
		/// </summary>
		internal virtual void ProcessReplyStream()
		{
			// Clears the loop state for each stream; CurrentIndex -1 below keeps the SQLCA branch
			// on its plain continue path unless something changes it during the loop.
			MoreReplies = true;
			ReplyLength = 0;
			Codepoint = 0;

			try
			{
				CurrentIndex = -1;
				while(MoreReplies)
				{
					// Set on every pass because ParseSqlca and its callers switch byte order for
					// some fields.
					Buffer.IsBigEndian = true;
					// A header needs 4 bytes; IsChained keeps reading when more DSS segments are
					// due even if fewer bytes are buffered now.
					if ((Buffer.AvailableBytes() >= 4) || Buffer.IsChained)
					{
						ReplyLength = Buffer.ReadInt16BigEndian();
						Codepoint = Buffer.ReadInt16BigEndian();
						// The read length includes the header: a value of 10 leaves 6 body bytes
						// for HandleCodepoint.
						ReplyLength -= 4;

						MoreReplies = HandleCodepoint(ReplyLength, Codepoint);
					}
					else
					{
						// Running out of data ends the loop; a reply left pending by an SQLCA that
						// set the state to Temporal is cleared as well.
						MoreReplies = false;
						if (ReplyPending && CurrentState == DataFormat.Temporal)
							ReplyPending = false;
					}
				}
			}
			catch (UtilException exc)
			{
				// The four transliteration-table reasons become internal DB2 exceptions carrying
				// the same message; every other UtilException is rethrown as is.
				switch (exc.Reason)
				{
					case UtilExceptionReason.TRANSLITERATION_TABLE_NOT_FOUND:
					case UtilExceptionReason.ICU_TRANSLITERATION_TABLE_FORMAT_ERROR:
					case UtilExceptionReason.ICU_MAPTYPE_NOT_SUPPORTED:
					case UtilExceptionReason.TRANSLITERATION_DATA_FORMAT_ERROR:
						throw DB2Exception.CreateInternalException(exc.Message);
					default:
						throw;
				}
			}
		}

		/// <summary>
		/// Handles one reply object.
		/// </summary>
		/// <param name="length">The length of the object without its header.</param>
		/// <param name="codepoint">The codepoint of the object.</param>
		/// <returns>Whether more reply objects are expected.</returns>
		internal virtual bool HandleCodepoint(short length, short codepoint)
		{
			// Locals shared by the cases below; productId and errorCode keep null and 0 when no
			// matching part is found.
			int remaining;
			string productId = null;
			int errorCode = 0;
			string detail = null;
			short detailCodepoint;
			int returnCode;

			switch (codepoint)
			{
				// A nonzero 4-byte return code is thrown in invariant decimal form, for example 12
				// becomes "12".
				case 0x1904:
					returnCode = Buffer.ReadInt32();
					if (returnCode != 0)
					{
						detail = returnCode.ToString(CultureInfo.InvariantCulture);
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.UNEXPECTED_SERVER_RETURN_CODE, new string[] { detail });
					}
					break;

				case 0x1144:
				case 0x2110:
				case 0x2112:
				case 0x2113:
				case 0x2150:
				case 0x215F:
					Buffer.Skip(length);
					break;

				// Read in whatever byte order Buffer has at this point; ProcessReplyStream sets it
				// to big-endian.
				case 0x1149:
					ProtocolLevel = Buffer.ReadInt16();
					break;

				// Stores the text in ColumnText through ReadString.
				case 0x1153:
					ReadString(length);
					break;

				// Each error reply here clears the session overrides and skips its body before
				// throwing, so the reader sits at the next object if the caller goes on.
				case 0x1210:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.MANAGER_LEVEL_CONFLICT, new string[0]);

				case 0x1218:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.MANAGER_DEPENDENCY_ERROR, new string[0]);

				case 0x121C:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.NOT_AUTH_TO_COMMAND, new string[0]);

				case 0x1232:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.PERMANENT_AGENT_ERROR, new string[0]);

				case 0x1233:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.RESOURCE_LIMITS_REACHED, new string[0]);

				// Walks the sub-objects; detail stays "0x00" unless a 0x113F part supplies one
				// byte, which is shown in hex, so 5 becomes "0x05".
				case 0x1245:
					Session.ResetOverrides();
					remaining = length;
					detail = "0x00";
					do
					{
						int partLength = Buffer.ReadInt16BigEndian();
						int partCodepoint = Buffer.ReadInt16BigEndian();
						// Part lengths include their own 4-byte header; both the part and the
						// remaining count lose those bytes before the check.
						partLength -= 4;
						remaining -= 4;
						CheckPartLength(partLength, remaining);
						if (partCodepoint == 0x113F)
							detail = "0x" + Buffer.ReadByte().ToString("X2", CultureInfo.InvariantCulture);
						else
							Buffer.Skip(partLength);
						remaining -= partLength;
					} while (remaining != 0);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.CONVERSATIONAL_PROTOCOL_ERROR, new string[] { detail });

				case 0x1248:
					break;

				// These replies are consumed and processing continues after clearing the session
				// overrides.
				case 0x124B:
				case 0x2213:
				case 0x2218:
				case 0x221A:
					Session.ResetOverrides();
					Buffer.Skip(length);
					break;

				// Builds the syntax-error text from the parts: a 0x114A byte selects a reason
				// message and a 0x000C part gives the codepoint at fault.
				case 0x124C:
					Session.ResetOverrides();
					remaining = length;
					detail = "";
					detailCodepoint = 0;
					do
					{
						int partLength = Buffer.ReadInt16BigEndian();
						int partCodepoint = Buffer.ReadInt16BigEndian();
						partLength -= 4;
						remaining -= 4;
						CheckPartLength(partLength, remaining);
						switch (partCodepoint)
						{
							case 0x1149:
								Buffer.Skip(partLength);
								break;
							case 0x114A:
								int syntaxCode = Buffer.ReadByte();
								// Codes 1 to 6 share the DSS header message and 7 to 11 the object
								// length message; 12 to 27 and 29 have one message each, and any
								// other code, 28 included, gets the no-detail message.
								switch (syntaxCode)
								{
									case 1:
									case 2:
									case 3:
									case 4:
									case 5:
									case 6:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.DSS_HEADER_INCORRECT, new string[0]);
										break;
									case 7:
									case 8:
									case 9:
									case 10:
									case 11:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.OBJECT_LENGTH_INCORRECT, new string[0]);
										break;
									case 12:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.LOB_EXTENT_LENGTH_INCORRECT, new string[0]);
										break;
									case 13:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.OBJECT_CPINDEX_NOT_SUPPORTED, new string[0]);
										break;
									case 14:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.REQUIRED_OBJECT_NOT_FOUND, new string[0]);
										break;
									case 15:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.TOO_MANY_COMMAND_OBJECTS, new string[0]);
										break;
									case 16:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.MUTUALLY_EXCLUSIVE_OBJECTS, new string[0]);
										break;
									case 17:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.TOO_FEW_COMMAND_OBJECTS, new string[0]);
										break;
									case 18:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.DUPLICATE_OBJECT_PRESENT, new string[0]);
										break;
									case 19:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.INVALID_REQUEST_CORRELATOR, new string[0]);
										break;
									case 20:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.REQUIRED_VALUE_NOT_FOUND, new string[0]);
										break;
									case 21:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.RESERVED_VALUE_SET, new string[0]);
										break;
									case 22:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.DSS_CONTINUATION_ERROR, new string[0]);
										break;
									case 23:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.OBJECTS_NOT_IN_ORDER, new string[0]);
										break;
									case 24:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.DSS_CHAIN_NOT_CORRECT, new string[0]);
										break;
									case 25:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.DIFFERENT_REQUEST_CORRELATORS, new string[0]);
										break;
									case 26:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.ERROR_CONTINUATION_NOT_ALLOWED, new string[0]);
										break;
									case 27:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.MUTUALLY_EXCLUSIVE_PARAMS, new string[0]);
										break;
									case 29:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.NOT_A_VALID_COMMAND, new string[0]);
										break;
									default:
										detail = DB2Exception.BuildReasonMessage(DB2ExceptionReason.NO_DETAILED_INFORMATION, new string[0]);
										break;
								}
								break;
							case 0x000C:
								detailCodepoint = Buffer.ReadInt16BigEndian();
								break;
							default:
								Buffer.Skip(partLength);
								break;
						}
						remaining -= partLength;
					} while (remaining != 0);
					// A nonzero codepoint is appended in four hex digits, for example 0x1041 gives
					// "(codepoint 0x1041)"; without one, only the reason text is passed.
					if (detailCodepoint != 0)
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATA_STREAM_SYNTAX_ERROR, new string[] { detail + "(codepoint 0x" + detailCodepoint.ToString("X4", CultureInfo.InvariantCulture) + ")" });
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATA_STREAM_SYNTAX_ERROR, new string[] { detail });

				case 0x1250:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.COMMAND_NOT_SUPPORTED, new string[0]);

				// The text from CodecUtil for the 0x000C part is passed to
				// CreateReasonCodeException; detail stays empty when no such part is sent.
				case 0x1251:
					Session.ResetOverrides();
					remaining = length;
					detail = "";
					do
					{
						int partLength = Buffer.ReadInt16BigEndian();
						int partCodepoint = Buffer.ReadInt16BigEndian();
						partLength -= 4;
						remaining -= 4;
						CheckPartLength(partLength, remaining);
						if (partCodepoint == 0x000C)
							detail = CodecUtil.DescribeCodePoint(Buffer.ReadInt16());
						else
							Buffer.Skip(partLength);
						remaining -= partLength;
					} while (remaining != 0);
					throw JalroNia.DB2.ExceptionFactory.CreateReasonCodeException(detail);

				case 0x1252:
					Session.ResetOverrides();
					remaining = length;
					detail = "";
					do
					{
						int partLength = Buffer.ReadInt16BigEndian();
						int partCodepoint = Buffer.ReadInt16BigEndian();
						partLength -= 4;
						remaining -= 4;
						CheckPartLength(partLength, remaining);
						if (partCodepoint == 0x000C)
							detail = CodecUtil.DescribeCodePoint(Buffer.ReadInt16());
						else
							Buffer.Skip(partLength);
						remaining -= partLength;
					} while (remaining != 0);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.PARAMETER_VALUE_NOT_SUPPORTED, new string[] { detail });

				case 0x1253:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.OBJECT_NOT_SUPPORTED, new string[0]);

				// ReadCommandCheck ends by throwing, so break is never reached.
				case 0x1254:
					ReadCommandCheck(length);
					break;

				case 0x125F:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.TARGET_NOT_SUPPORTED, new string[0]);

				case 0x220C:
					// ENDUOWRM: the unit of work that an RDBCMM chained after the request ended.
					Session.ResetOverrides();
					Buffer.Skip(length);
					break;

				// ObjectName holds whatever the last parsed SQLCA left there, or null if none has
				// been read.
				case 0x2203:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATABASE_ACCESS_DENIED, new string[] { ObjectName });

				case 0x2204:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATABASE_NOT_ACCESSED, new string[] { ObjectName });

				case 0x220A:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.INVALID_DATA_DESCRIPTOR, new string[0]);

				case 0x220D:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.ABNORMAL_EUOW, new string[0]);

				case 0x220E:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATA_DESCRIPTOR_MISMATCH, new string[0]);

				case 0x2211:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.DATABASE_NOT_FOUND, new string[] { ObjectName });

				case 0x221D:
					Session.ResetOverrides();
					Buffer.Skip(length);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.COMMAND_VIOLATION, new string[0]);

				// A 0x2143 part byte of 1 selects the ProductIdZos pair; any other value selects
				// the V2 pair.
				case 0x2225:
					Session.ResetOverrides();
					remaining = length;
					do
					{
						int partLength = Buffer.ReadInt16BigEndian();
						int partCodepoint = Buffer.ReadInt16BigEndian();
						partLength -= 4;
						remaining -= 4;
						CheckPartLength(partLength, remaining);
						if (partCodepoint == 0x2143)
						{
							int kind = Buffer.ReadByte();
							if (kind == 1)
							{
								productId = DrdaConstants.ProductIdZos;
								errorCode = DrdaConstants.ErrorCodeNotFound;
							}
							else
							{
								productId = DrdaConstants.ProductIdZosV2;
								errorCode = DrdaConstants.ErrorCodeNotSupported;
							}
						}
						else
						{
							Buffer.Skip(partLength);
						}
						remaining -= partLength;
					} while (remaining != 0);
					// errorCode is formatted with ToString() and no culture argument.
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.UNSUPPORTED_SERVER_FUNCTION, new string[] { errorCode.ToString(), productId });

				// With ReentrancyDepth 0 and a CurrentIndex set, the state becomes Temporal and
				// ReplyPending decides whether the loop continues; in every other case the loop
				// goes on.
				case 0x2408:
					ParseSqlca();
					if (ReentrancyDepth == 0 && CurrentIndex != -1)
					{
						CurrentState = DataFormat.Temporal;
						return ReplyPending;
					}
					return true;

				// The body is skipped before the exception is built, so the reader stays aligned
				// with the stream.
				default:
					Buffer.Skip(length);
					detail = CodecUtil.DescribeCodePoint(codepoint);
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.UNKNOWN_CODE_POINT, new string[] { detail });
			}
			return true;
		}

		/// <summary>
		/// Flushes the reader; a UtilException from it is swallowed, while any other exception
		/// propagates.
		/// </summary>
		public virtual void Release()
		{
			try
			{
				Buffer.Flush();
			}
			catch (UtilException)
			{
			}
		}

		/// <summary>
		/// Clears the diagnostics of one statement and the cancel flag, so a later error is not
		/// wrapped as a time-out; ObjectName and ColumnText are kept.
		/// </summary>
		internal virtual void ResetState()
		{
			PendingException = null;
			RowsChanged = 0;
			SqlState = null;
			MessageText = null;
			MessageNumber = 0;
			ErrorDetail = null;
			IsCanceled = false;
		}

		/// <summary>
		/// Reads an SQLCA (SQLCAGRP with its SQLCAXGRP and, from SQLAM 7, the SQLDIAGGRP). An
		/// error code throws the server's exception; a warning reaches the owner as an info
		/// message.
		/// </summary>
		internal void ParseSqlca()
		{
			// A leading 0xFF ends the read at once and leaves all earlier diagnostic values as
			// they were.
			if (Buffer.ReadUnsignedByte() == 0xFF)
			{
				return;
			}
			bool savedBigEndian = Buffer.IsBigEndian;
			// The code uses the server's byte order; the reader's previous order is restored right
			// after.
			Buffer.IsBigEndian = Session.IsBigEndian;
			int code = Buffer.ReadInt32();
			Buffer.IsBigEndian = savedBigEndian;
			// Fixed widths of 5 and 8 characters, decoded with the server's encoding.
			string state = Buffer.ReadStringWithEncoding(5, Session.ServerEncoding);
			ErrorDetail = Buffer.ReadStringWithEncoding(8, Session.ServerEncoding);
			string message = null;
			// A second 0xFF skips the extended group; message then stays null and ObjectName and
			// RowsChanged keep their old values.
			if (Buffer.ReadUnsignedByte() != 0xFF)
			{
				Buffer.IsBigEndian = Session.IsBigEndian;
				// Six 4-byte values in server byte order; only the third (index 2) is kept.
				for (int i = 0; i < 6; i++)
				{
					int errd = Buffer.ReadInt32();
					// SQLERRD3: the rows the statement changed.
					if (i == 2)
					{
						RowsChanged = errd;
					}
				}
				Buffer.IsBigEndian = savedBigEndian;
				// Eleven bytes follow the six values and are passed over unread.
				Buffer.Skip(11);
				// From SQLAM 7 the name has a length prefix; earlier levels use a fixed 18
				// characters with trailing blanks trimmed.
				if (Session.SqlamLevel >= 7)
				{
					ObjectName = ReadVariableString(Session.ServerEncoding);
				}
				else
				{
					ObjectName = Buffer.ReadStringWithEncoding(18, Session.ServerEncoding).TrimEnd();
				}
				string mixed = ReadVariableString(Session.ServerEncoding);
				string single = ReadVariableString(Session.ServerEncoding);
				// The mixed-byte text wins; the single-byte text is used only when the mixed one
				// is null or empty.
				message = String.IsNullOrEmpty(mixed) ? single : mixed;
			}
			if (Session.SqlamLevel >= 7)
			{
				ValidateDiagnostics();
			}
			// Set before the checks below, so that ThrowPending and LogAndNotify read this SQLCA's
			// values.
			MessageNumber = code;
			SqlState = state;
			MessageText = message;
			// A negative code throws, a positive one other than 100 raises an info message, and 0
			// or 100 passes silently.
			if (code < 0)
			{
				ThrowPending();
			}
			else if (code > 0 && code != 100)
			{
				LogAndNotify();
			}
		}

		// A 2-byte big-endian length followed by the text in the server's encoding.
		private string ReadVariableString(System.Text.Encoding encoding)
		{
			// A length of 0 or less yields an empty string and reads nothing more.
			int length = Buffer.ReadInt16BigEndian();
			if (length <= 0)
			{
				return String.Empty;
			}
			return Buffer.ReadStringWithEncoding(length, encoding);
		}

		/// <summary>
		/// Makes count bytes of the reply readable. The reader itself crosses DSS segment headers
		/// and reads on from the network; what lies beyond the end of the reply can't be read.
		/// </summary>
		internal void EnsureAvailable(int count)
		{
			// Only checks IsAtEnd; otherwise the method returns and leaves further reading to the
			// reader itself.
			if (Buffer.IsAtEnd)
			{
				throw ExceptionFactory.CreateGenericException(new UtilException(UtilExceptionReason.END_OF_STREAM).Message);
			}
		}

		internal void ExecuteNoFlush()
		{
			// ParseSqlca restores the order it found, which here is the server's, so this method
			// restores the caller's own order afterwards.
			bool savedBigEndian = Buffer.IsBigEndian;
			Buffer.IsBigEndian = Session.IsBigEndian;
			ParseSqlca();
			Buffer.IsBigEndian = savedBigEndian;
		}

		protected virtual void ThrowPending()
		{
			// Built from the fields ParseSqlca just set and kept in PendingException until
			// ResetState clears it.
			PendingException = DB2Exception.CreateServerMessageException(Owner, MessageNumber, SqlState, MessageText);
			if (IsCanceled)
			{
				// IsCanceled comes from ReadResultCore after a time-out interrupt.
				PendingException = ExceptionFactory.CreateRequestTimedOutException((DB2Exception)PendingException);
			}
			throw PendingException;
		}

		protected virtual void LogAndNotify()
		{
			// Uses the same message text as ThrowPending, raises it with the code and state, then
			// traces it.
			string errorMessage = DB2Exception.BuildMessage(Owner, MessageNumber, SqlState, MessageText);
			RaiseInfoMessageFull(errorMessage, MessageNumber, SqlState);
			TraceLogger.WriteTrace("{0}", errorMessage);
		}

		public void ValidateDiagnostics()
		{
			// With no byte buffered, EnsureAvailable throws when the stream is at its end.
			if (Buffer.AvailableBytes() < 1)
				EnsureAvailable(1);
			// Only 255 is accepted as the leading byte; anything else is traced and thrown.
			if (Buffer.ReadUnsignedByte() != 255)
			{
				System.Exception e = new System.Exception("A SQLDIAGGRP was sent, but cannot be processed!");
				TraceLogger.TraceError(e);
				throw e;
			}
		}

		/// <summary>
		/// Each of the three Raise methods sends one error in a collection through the owner; this
		/// one uses number 0 and state "01000", the next sets the number, and the third sets number
		/// and state.
		/// </summary>
		internal void RaiseInfoMessage(String message)
		{
			DB2Error pe = new DB2Error();
			DB2ErrorCollection pec = new DB2ErrorCollection();
			pe.m_message = message;
			pe.m_number = 0;
			pe.m_errorPosition = 0;
			pe.m_sqlstate = "01000";
			pec.Add(pe);
			DB2InfoMessageEventArgs args = new DB2InfoMessageEventArgs(pec);
			Owner.FireInfoMessageEvent(args);
		}

		internal void RaiseInfoMessageWithNumber(string message, int p)
		{
			DB2Error pe = new DB2Error();
			DB2ErrorCollection pec = new DB2ErrorCollection();
			pe.m_message = message;
			pe.m_number = p;
			pe.m_errorPosition = 0;
			pe.m_sqlstate = "01000";
			pec.Add(pe);
			DB2InfoMessageEventArgs args = new DB2InfoMessageEventArgs(pec);
			Owner.FireInfoMessageEvent(args);
		}

		internal void RaiseInfoMessageFull(string message, int p, String sqlState)
		{
			DB2Error pe = new DB2Error();
			DB2ErrorCollection pec = new DB2ErrorCollection();
			pe.m_message = message;
			pe.m_number = p;
			pe.m_errorPosition = 0;
			pe.m_sqlstate = sqlState;
			pec.Add(pe);
			DB2InfoMessageEventArgs args = new DB2InfoMessageEventArgs(pec);
			Owner.FireInfoMessageEvent(args);
		}

		/// <summary>
		/// Reads a string of the given length from the reply stream.
		/// </summary>
		/// <param name="length">The length of the string.</param>
		/// <returns>Always true.</returns>
		internal bool ReadString(short length)
		{
			// The text goes to ColumnText; the return value is always true.
			ColumnText = Buffer.ReadString(length);
			return true;
		}

		/// <summary>
		/// Reads the objects of a command check reply and throws the
		/// matching exception.
		/// </summary>
		/// <param name="length">The length of the reply.</param>
		internal bool ReadCommandCheck(short length)
		{
			// Unlike the loops in HandleCodepoint, remaining here is reduced by the whole part
			// length, header included.
			Session.ResetOverrides();
			int remaining = length;
			while (remaining > 0)
			{
				short partLength = Buffer.ReadInt16BigEndian();
				short partCodepoint = Buffer.ReadInt16BigEndian();
				CheckPartLength(partLength - 4, remaining - 4);
				remaining -= partLength;
				// Parts 0x1149 and 0x1153 go back to HandleCodepoint, setting ProtocolLevel or
				// ColumnText; other parts are skipped, and after the loop the method always
				// throws.
				if (partCodepoint == 0x1149 || partCodepoint == 0x1153)
					HandleCodepoint((short)(partLength - 4), partCodepoint);
				else
					Buffer.Skip((short)(partLength - 4));
			}
			throw DB2Exception.CreateReasonException(DB2ExceptionReason.COMMAND_CHECK_ERROR, new string[0]);
		}

		/// <summary>
		/// Rejects a negative body length or one larger than what is left: a part of 10 bytes with
		/// 6 remaining throws the incorrect-length reason.
		/// </summary>
		private void CheckPartLength(int partLength, int remaining)
		{
			if (partLength < 0 || partLength > remaining)
				throw DB2Exception.CreateReasonException(DB2ExceptionReason.OBJECT_LENGTH_INCORRECT, new string[0]);
		}
	}
}
