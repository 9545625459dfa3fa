using System;
using Database.Common;
using MiviTra.Utility;
using JalroNia.DB2;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2.DRDA
{
	internal partial class DrdaTextRequest : DrdaRequest
	{
		private const string RevisionId = "$Revision:   1.53.4.0  $";
		private string cursorName;
		internal DrdaTextRequest(ConnectionSession session, ErrorContext context, DB2Command command)
			: base(session, context)
		{
			Command = command;
		}
		internal string CursorName
		{
			get
			{
				// Outer double or single quotes are stripped on read, and the stripped form is
				// stored.
				if (cursorName != null && cursorName.StartsWith("\""))
				{
					cursorName = cursorName.Trim(DrdaConstants.QuoteChars);
				}
				else if (cursorName != null && cursorName.StartsWith("'"))
				{
					cursorName = cursorName.Trim(DrdaConstants.SingleQuoteChars);
				}
				return cursorName;
			}
			set
			{
				cursorName = value;
			}
		}
		internal override void ResetState()
		{
			base.ResetState();
			CursorName = "";
		}
		// The command's timeout in seconds, handed to ReadResult as bulk copy hands its own (0, or
		// no command: the link's own limit).
		protected int CommandTimeout
		{
			get
			{
				return Command == null ? 0 : Command.CommandTimeout;
			}
		}
		// Outside a transaction the statement's work is committed at once (RDBCMM chained, as the
		// older request did under auto-commit).
		internal void SendStatement(string statement)
		{
			WriteExecuteImmediate(statement, Owner.Transaction == null && Owner.IsAutoCommit);
		}
		/// <summary>
		/// EXCSQLIMM in the request's package section with the statement (SQLSTT) as its object
		/// and, with commit, an RDBCMM chained after it (as the older DRDAExecuteStatementRequest's
		/// writeEXCSQLIMM); the reply is read into this request.
		/// </summary>
		private void WriteExecuteImmediate(string sql, bool commit)
		{
			int dssStart = Binder.BeginDssHeader((short)1, (short)80);
			int sectionStart = Binder.BeginTypedSection((short)0x200A);
			Binder.WritePackageSection(Context);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
			dssStart = Binder.BeginDssHeader((short)3, commit ? (short)64 : (short)0);
			Binder.WriteSqlString(sql);
			Binder.FinishChainedLength(dssStart);
			if (commit)
			{
				WriteChainedCommit();
			}
			ReadResult(CommandTimeout);
			ProcessReply(commit);
		}
		/// <summary>
		/// Reads the reply to a statement, with a commit (RDBCMM) chained after it if asked: on the
		/// statement's error the commit's reply (ENDUOWRM) still follows and is read too, or the
		/// next request would read it as its own.
		/// </summary>
		protected void ProcessReply(bool commit)
		{
			try
			{
				ProcessReplyStream();
			}
			catch (DB2Exception) when (commit)
			{
				ProcessReplyStream();
				Buffer.Flush();
				throw;
			}
			Buffer.Flush();
		}
		/// <summary>
		/// PRPSQLSTT in the request's section with RTNSQLDA set and the statement (SQLSTT) chained
		/// after it (as the older writePRPSQLSTT); the reply's SQLDARD describes the columns
		/// (ColumnDescriptors).
		/// </summary>
		internal void PrepareStatement(string sql)
		{
			int dssStart = Binder.BeginDssHeader((short)1, (short)80);
			int sectionStart = Binder.BeginTypedSection((short)0x200D);
			Binder.WritePackageSection(Context);
			Binder.WriteInt16BigEndian((short)5);
			Binder.WriteInt16BigEndian((short)0x2116);
			Binder.WriteByte((byte)0xF1);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
			dssStart = Binder.BeginDssHeader((short)3, (short)0);
			Binder.WriteSqlString(sql);
			Binder.FinishChainedLength(dssStart);
			ReadResult(CommandTimeout);
			try
			{
				ProcessReplyStream();
			}
			catch (DB2Exception) when (Owner.Transaction == null && Owner.IsAutoCommit)
			{
				// Outside a transaction a failed prepare's unit of work ends too, as a failed
				// statement's chained commit ends its own (ProcessReply).
				Buffer.Flush();
				Owner.Commit();
				throw;
			}
			Buffer.Flush();
		}
		/// <summary>
		/// OPNQRY in the request's section with the block size, and the input values (SQLDTA)
		/// chained after it when there are parameters (as the older openQuery). The reply is read
		/// up to the OPNQRYRM, whose query instance id the section keeps; the rows that follow
		/// are the returned result set's to read.
		/// </summary>
		internal DrdaResultSet OpenQuery()
		{
			bool hasParameters = Parameters != null && Parameters.Length > 0;
			int dssStart = Binder.BeginDssHeader((short)1, hasParameters ? (short)80 : (short)0);
			int sectionStart = Binder.BeginTypedSection((short)0x200C);
			Binder.WritePackageSection(Context);
			int sizeStart = Binder.BeginTypedSection((short)0x2114);
			Binder.WriteInt32BigEndian(MaxQueryBlockSize);
			Binder.EndLongSection(sizeStart);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
			if (hasParameters)
			{
				WriteInputData();
			}
			ReadResult(CommandTimeout);
			while (true)
			{
				Buffer.IsBigEndian = true;
				int length = Buffer.ReadInt16BigEndian() - 4;
				short codePoint = Buffer.ReadInt16BigEndian();
				if (codePoint == 0x2205)
				{
					Session.ResetOverrides();
					ReadOpenQueryReply(length, Context);
					DrdaResultSet resultSet = new DrdaResultSet(Owner);
					resultSet.Context = Context;
					resultSet.Columns = ColumnDescriptors;
					resultSet.Describer = this;
					resultSet.IsOpen = true;
					return resultSet;
				}
				if (codePoint == 0x2212)
				{
					// OPNQFLRM: the SQLCARD that follows throws the server's error.
					Buffer.Skip(length);
					continue;
				}
				HandleCodepoint((short)length, codePoint);
			}
		}
		/// <summary>
		/// The input values chained after a command: SQLDTA with their descriptor (FDODSC) and
		/// data (FDODTA); a large value (ParameterIndexes, its length in FDODTA) follows as an
		/// EXTDTA object of its own (as the older writeEXTDTA: from SQLAM 7 a null indicator for
		/// a nullable type, then the data), each chained to the one before with its correlation.
		/// </summary>
		protected void WriteInputData(short chain = 0)
		{
			int dssStart = Binder.BeginDssHeader((short)3, chain);
			int dataStart = Binder.BeginTypedSection((short)0x2412);
			int descriptorStart = Binder.BeginTypedSection((short)0x0010);
			BuildBatchPackage(false, -1);
			Binder.EndLongSection(descriptorStart);
			int valuesStart = Binder.BeginTypedSection((short)0x147A);
			WriteParameterValues();
			Binder.EndLongSection(valuesStart);
			Binder.EndLongSection(dataStart);
			if (ParameterIndexCount > 0)
			{
				Binder.Buffer[dssStart + 3] = (byte)(3 | 80);
			}
			Binder.FinishChainedLength(dssStart);
			for (int i = 0; i < ParameterIndexCount; i++)
			{
				DB2Parameter parameter = Parameters[ParameterIndexes[i]];
				dssStart = Binder.BeginDssHeader((short)3, i + 1 < ParameterIndexCount ? (short)80 : chain);
				dataStart = Binder.BeginTypedSection((short)0x146C);
				if (Session.SqlamLevel >= 7 && (short)parameter.TypeInfo.Descriptor % 2 != 0)
				{
					Binder.WriteTruncatedByte(0);
				}
				byte[] data = parameter.ValueInternal as byte[];
				Binder.WriteBytes(data ?? parameter.EncodingInternal.GetBytes(parameter.ValueInternal.ToString()));
				Binder.EndLongSection(dataStart);
				Binder.FinishChainedLength(dssStart);
			}
		}
		/// <summary> OPNQRYRM's parameters: the query instance id is kept, the rest passed over. </summary>
		private void ReadOpenQueryReply(int length, ErrorContext section)
		{
			while (length > 0)
			{
				int partLength = Buffer.ReadInt16BigEndian() - 4;
				short partCodePoint = Buffer.ReadInt16BigEndian();
				length -= partLength + 4;
				if (partCodePoint == 0x215B)
				{
					section.QueryInstanceId = new byte[partLength];
					Buffer.ReadBytes(section.QueryInstanceId, 0, partLength);
				}
				else
				{
					Buffer.Skip(partLength);
				}
			}
		}
		/// <summary>
		/// The result sets a procedure returned, one a section of the PKGSNLST, each open in its
		/// section (as the older createResultSetCaches made them); the first one's rows follow in
		/// the reply (after the parameters of its OPNQRYRM, of length bytes), with its columns as
		/// described.
		/// </summary>
		private void CreateResultSets(int length)
		{
			ReadOpenQueryReply(length, Sections[0]);
			for (int i = 0; i < ColumnCount; i++)
			{
				DrdaResultSet resultSet = new DrdaResultSet(Owner);
				resultSet.Context = Sections[i];
				resultSet.Describer = this;
				resultSet.IsOpen = true;
				Rows[i] = resultSet;
			}
			Rows[0].Columns = ColumnDescriptors;
		}
		/// <summary>
		/// One statement's reply data has come: a single statement has nothing to move on to; a
		/// batch (DrdaBatchCommand) goes on to its next statement here.
		/// </summary>
		public virtual void AdvanceBatch()
		{
		}
		internal override bool HandleCodepoint(short length, short codePoint)
		{
			switch (codePoint)
			{
			case 8709:
				Session.ResetOverrides();
				// Result-set rows are allocated only when sections were described; with none this
				// reply is handled here.
				if (ColumnCount >= 1)
				{
					Rows = new DrdaResultSet[ColumnCount];
					CreateResultSets(length);
				}
				IsDescribed = true;
				IsBound = true;
				CurrentState = DataFormat.Numeric;
				if (ColumnCount < 1)
				{
					break;
				}
				return false;
			case 8505:
				ReadSections(length);
				break;
			case 9233:
				// SQLDARD: the prepared statement's columns.
				ProcessResponse();
				break;
			case 8539:
				Sections[0].QueryInstanceId = new byte[length];
				Buffer.ReadBytes(Sections[0].QueryInstanceId, 0, length);
				break;
			case 16:
				ReadResultData(length, true);
				break;
			case 5242:
			{
				// A set high bit marks an extended length; only the value 4 means a four-byte
				// value follows.
				if (((ushort)length & 0x8000) == 0x8000)
				{
					int extraLength = (ushort)length & 0x7FFF;
					if (extraLength == 4)
					{
						Buffer.ReadInt32();
					}
				}
				AdvanceBatch();
				ReadOutputValues();
				if (ColumnCount > 0)
				{
					break;
				}
				// When no columns came back, the extended data still unread (HasExtendedData but not
				// ExtendedDataRead) is read now.
				for (int index = 0; index < DrdaEncodings.Count; index++)
				{
					ParamTypeInfo section = DrdaEncodings[index];
					if (section.HasExtendedData && !section.ExtendedDataRead)
					{
						ReadPendingExtendedData(section, false);
					}
				}
				break;
			}
			case 8719:
				Session.ResetOverrides();
				Buffer.Skip(length);
				IsDescribed = false;
				IsBound = false;
				break;
			case 8728:
				Session.ResetOverrides();
				Buffer.Skip(length);
				break;
			case 9235:
				if (((ushort)length & 0x8000) == 0x8000)
				{
					int skipLength = (ushort)length & 0x7FFF;
					Buffer.Skip(skipLength);
				}
				break;
			case 9230:
				Buffer.Skip(length);
				break;
			case 8729:
				Session.ResetOverrides();
				break;
			default:
				return base.HandleCodepoint(length, codePoint);
			}
			return true;
		}
	}
}
