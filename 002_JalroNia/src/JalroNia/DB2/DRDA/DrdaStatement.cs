using System;
using System.Collections.Generic;
using JalroNia.DB2;
namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// A statement bound in one of the connection's package sections, run with EXCSQLSTT and its
	/// input data (SQLDTA), for a command or without one (as the older
	/// DRDAExecuteStaticStatementRequest, which LobLocator's locator reads used). The reply is
	/// read as a text request reads it; values that come back go to the command's parameters
	/// (ReturnsToParameters) or else to OutputParameters (the older IntoParameters).
	/// </summary>
	internal class DrdaStatement : DrdaTextRequest
	{
		internal DB2Parameter[] OutputParameters;
		// A command's statement: the values it returns go to the command's parameters.
		internal bool ReturnsToParameters;
		internal bool HasCursor;
		internal ParamTypeInfo LocatorTypeInfo;
		internal int StatementKind;
		private int maxRows = -1;
		internal DrdaStatement(ConnectionSession session, DrdaDataReader reader, ErrorContext context)
			: base(session, context, null)
		{
			Buffer = reader;
		}
		/// <summary>
		/// Makes the statement ready to run: the section it runs in is its only one, and no
		/// output has been read yet.
		/// </summary>
		internal void Initialize()
		{
			OutputParameters = null;
			Sections = new List<ErrorContext>();
			Sections.Add(Context);
			if (DrdaEncodings == null)
			{
				DrdaEncodings = new List<ParamTypeInfo>();
			}
		}
		/// <summary>
		/// The values a statement without a command returns go to parameters of its own
		/// (OutputParameters, the older IntoParameters), one output parameter of the described
		/// type per entry.
		/// </summary>
		protected override DB2Parameter DescribedParameter(int count, DescriptorType descriptor)
		{
			if (ReturnsToParameters)
			{
				return base.DescribedParameter(count, descriptor);
			}
			if (OutputParameters == null || OutputParameters.Length <= count)
			{
				DB2Parameter[] grown = new DB2Parameter[count + 1];
				if (OutputParameters != null)
				{
					Array.Copy(OutputParameters, grown, OutputParameters.Length);
				}
				OutputParameters = grown;
			}
			if (OutputParameters[count] == null)
			{
				DB2Parameter parameter = new DB2Parameter();
				parameter.Direction = System.Data.ParameterDirection.Output;
				parameter.DB2DbType = CodecUtil.ToDbType(descriptor);
				OutputParameters[count] = parameter;
			}
			return OutputParameters[count];
		}
		/// <summary>The rows a cursor of this statement fetches at most; -1 fetches them all.</summary>
		internal void SetMaxRows(int rows)
		{
			maxRows = rows;
		}
		internal int MaxRows
		{
			get
			{
				return maxRows;
			}
		}
		/// <summary>
		/// EXCSQLSTT in the statement's section, OUTEXP set (its values come back), then the input
		/// descriptor and data (SQLDTA: FDODSC and FDODTA) chained after it; with commit an
		/// RDBCMM follows (as the older request under auto-commit). The reply is read into this
		/// request.
		/// </summary>
		internal void Execute(bool commit = false)
		{
			bool hasInput = Parameters != null && Parameters.Length > 0;
			int dssStart = Binder.BeginDssHeader((short)1, (short)(hasInput ? 80 : (commit ? 64 : 0)));
			int sectionStart = Binder.BeginTypedSection((short)0x200B);
			Binder.WritePackageSection(Context);
			Binder.WriteInt16BigEndian((short)5);
			Binder.WriteInt16BigEndian((short)0x2111);
			Binder.WriteByte((byte)0xF1);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
			if (hasInput)
			{
				WriteInputData(commit ? (short)64 : (short)0);
			}
			if (commit)
			{
				WriteChainedCommit();
			}
			ReadResult(CommandTimeout);
			ProcessReply(commit);
		}
	}
}
