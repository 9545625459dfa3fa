/*
 * Writes DRDA request objects to the Binder and handles a few reply code points.
 * SendPrepareRequest nests the collection and package names in typed sections, while
 * SendExecuteStatement and SendDescribeRequest write the object name padded to at least 18
 * characters plus the package section and optional parts. Each writer opens a DSS header, opens
 * sections, closes them innermost first and then fixes the chained length, so Begin and End calls
 * must pair in that order. HandleCodepoint resets the session overrides for four reply code
 * points, throws for two of them and passes every other code point to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
namespace JalroNia.DB2.DRDA
{
	internal class DrdaRequestPackage : ReplyProcessor
	{
		internal const string BaseRevisionId = "$Revision:   1.20.4.0  $";
		protected internal string statementText;
		private DrdaBindParameterCollection bindParameters;
		protected IsolationLevel isolationLevel;
		protected string collectionName;
		protected string packageName;
		private string cursorName;
		protected string correlationToken;
		private bool keepOpen;
		private Dictionary<string, string> options;
		internal virtual string StatementText
		{
			get
			{
				return statementText;
			}
		}
		internal DrdaBindParameterCollection BindParameters
		{
			set
			{
				bindParameters = value;
			}
			get
			{
				return bindParameters;
			}
		}
		internal virtual IsolationLevel IsolationLevel
		{
			set
			{
				isolationLevel = value;
			}
			get
			{
				return isolationLevel;
			}
		}
		internal string CursorName
		{
			get
			{
				return cursorName;
			}
			set
			{
				cursorName = value;
			}
		}
		public bool KeepOpen
		{
			get
			{
				return keepOpen;
			}
			set
			{
				keepOpen = value;
			}
		}
		/// <summary>
		/// Made on first use, so a request that never sets options holds no dictionary.
		/// </summary>
		private Dictionary<string, string> Options
		{
			get
			{
				if (options == null)
				{
					options = new Dictionary<string, string>();
				}
				return options;
			}
		}
		internal void SendPrepareRequest(string collection, string package, bool chained)
		{
			short flags = 0;
			if (chained)
			{
				flags = 80;
			}
			int dssStart = Binder.BeginDssHeader(3, flags);
			int outerSection = Binder.BeginTypedSection(9221);
			int collectionSection = Binder.BeginTypedSection(8516);
			Binder.WriteString(collection);
			Binder.EndLongSection(collectionSection);
			int packageSection = Binder.BeginTypedSection(8517);
			Binder.WriteString(package);
			Binder.EndLongSection(packageSection);
			Binder.EndLongSection(outerSection);
			Binder.FinishChainedLength(dssStart);
		}
		public virtual void SendExecuteStatement(int maxRows)
		{
			int dssStart = Binder.BeginDssHeader(1, 0);
			int section = Binder.BeginTypedSection(8201);
			// The length word counts a 4-byte header plus the padded name: a 10-character name
			// pads to 18 and gives 22, and a 30-character name gives 34.
			Binder.WriteBigEndianShortFromInt(Math.Max(22, ObjectName.Length + 4));
			Binder.WriteInt16BigEndian(8464);
			Binder.WriteString(ObjectName.PadRight(Math.Max(18, ObjectName.Length)));
			Binder.WritePackageSection(Context);
			// The row-limit part is written only for a positive maxRows; 0 or less sends none.
			if (maxRows > 0)
			{
				Binder.WriteBigEndianShortFromInt(6);
				Binder.WriteInt16BigEndian(8487);
				Binder.WriteBigEndianShortFromInt(maxRows);
			}
			Binder.EndLongSection(section);
			Binder.FinishChainedLength(dssStart);
		}
		public virtual void SendDescribeRequest()
		{
			int dssStart = Binder.BeginDssHeader(1, 0);
			int section = Binder.BeginTypedSection(8199);
			Binder.WriteBigEndianShortFromInt(Math.Max(22, ObjectName.Length + 4));
			Binder.WriteInt16BigEndian(8464);
			Binder.WriteString(ObjectName.PadRight(Math.Max(18, ObjectName.Length)));
			Binder.WriteCompositeValue(Context);
			// Parts tied to the session's btp level and platform are left out at lower levels or
			// on other platforms, so the request stays shorter there.
			if (Session.btp >= 8)
			{
				Binder.WriteIntAsInt16(8555);
			}
			if (Session.btp >= 6 && Session.Platform == DRDAPlatform.MVS)
			{
				int tokenSection = Binder.BeginTypedSection(4420);
				Binder.WriteString(correlationToken);
				Binder.EndLongSection(tokenSection);
			}
			Binder.EndLongSection(section);
			Binder.FinishChainedLength(dssStart);
		}
		/// <summary>
		/// Returns true when the code point was handled here; an exception thrown here follows the
		/// override reset.
		/// </summary>
		internal override bool HandleCodepoint(short length, short codePoint)
		{
			switch (codePoint)
			{
			case 8712:
				Session.ResetOverrides();
				break;
			case 8713:
				Session.ResetOverrides();
				throw ExceptionFactory.CreateBindProcessActiveException();
			case 8710:
				Session.ResetOverrides();
				throw ExceptionFactory.CreateBindProcessNotActiveException();
			case 8728:
				Session.ResetOverrides();
				break;
			default:
				return base.HandleCodepoint(length, codePoint);
			}
			return true;
		}
	}
}
