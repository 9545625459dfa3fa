namespace JalroNia.Oracle.Wire
{
	using System;

	/// <summary>
	/// Parses, binds, executes and fetches in one call on an open cursor (function 71), used
	/// when the columns of a query are known before it runs (V33 mode or the cursor description
	/// cache): the defines go out with the statement. The field order in streamOut is the wire
	/// layout.
	/// </summary>
	internal sealed class TTIFUN_OALL7 : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.0  $";

		private readonly OracleSession m_session;
		private string m_sqlStmt = String.Empty;
		private int m_options = TTIFUN_OALL8.OPT_PARSE_EXECUTE_NOPLSQL;
		private short m_cid;

		// The execute values: slot 0 asks for the statement to be run, slot 1 holds the number
		// of rows to execute (array binds) or to fetch.
		private readonly int[] m_executeValues = new int[7];
		private int[] m_resultValues = new int[2];

		private int[] m_paramDataType;
		private int[] m_paramPrecision;
		private int[] m_paramScale;
		private int[] m_paramMaxlength;
		private int[] m_paramCharSet;
		private int[] m_paramCharForm;
		private int[] m_paramOacmal;
		private int m_boundParamCount;

		private int[] m_defineDataType;
		private int[] m_definePrecision;
		private int[] m_defineScale;
		private int[] m_defineMaxlength;
		private int[] m_defineCharSet;
		private int[] m_defineCharForm;
		private int m_defineCount;

		internal TTIFUN_OALL7(OracleSession session) : base(OracleNet8Define.FUN_OALL7)
		{
			m_session = session;
			m_executeValues[0] = 1;
			m_executeValues[1] = 1;
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			int defineCount = (m_options & TTIFUN_OALL8.OPTDEFINE) != 0 ? m_defineCount : 0;
			int bindCount = (m_options & TTIFUN_OALL8.OPTBIND) != 0 ? m_boundParamCount : 0;
			bool wireCSMatchesOracleCS = m_session.WireCSMatchesOracleCS;

			writer.writeSB4(m_options);
			writer.writeSB2(m_cid);

			string sqlStmtString = (m_options & TTIFUN_OALL8.OPTPARSE) != 0 ? m_sqlStmt : String.Empty;
			byte[] sqlStmtBytes = sqlStmtString.Length > 0 ? writer.Encoding.GetBytes(sqlStmtString) : null;

			writer.writeBoolean(sqlStmtString.Length > 0);
			if (wireCSMatchesOracleCS)
				writer.writeSB4(sqlStmtBytes != null ? sqlStmtBytes.Length : 0);
			else
				writer.writeSB4(sqlStmtString.Length);
			writer.writeBoolean(false);						// no second text
			writer.writeSB4(0);
			writer.writeBoolean(true);
			writer.writeSB4(m_executeValues.Length);
			writer.writeBoolean(true);
			writer.writeSB4(m_resultValues.Length);
			writer.writeBoolean(false);
			writer.writeBoolean(defineCount > 0);
			writer.writeSB4(defineCount);
			writer.writeBoolean(bindCount > 0);
			writer.writeSB4(bindCount);

			if (sqlStmtBytes != null)
			{
				if (wireCSMatchesOracleCS)
					writer.writeBytes(sqlStmtBytes);
				else
					writer.writeCLR(sqlStmtBytes);
			}

			for (int i = 0; i < m_executeValues.Length; i++)
				writer.writeSB4(m_executeValues[i]);

			for (int i = 0; i < defineCount; i++)
			{
				writer.writeByte((byte)m_defineDataType[i]);
				writer.writeByte(1);
				writer.writeByte((byte)m_definePrecision[i]);
				writer.writeByte((byte)m_defineScale[i]);
				writer.writeSB4(m_defineMaxlength[i]);
				writer.writeSB4(0);
				writer.writeSB4(0);
				writer.writeByte(0);
				writer.writeSB2(0);
				writer.writeSB2((short)m_defineCharSet[i]);
				writer.writeByte((byte)m_defineCharForm[i]);
				if (m_session.ServerVersionNumber >= 900000)
					writer.writeSB4(0);
			}

			for (int j = 0; j < bindCount; j++)
			{
				writer.writeByte((byte)m_paramDataType[j]);
				// A scalar bind is flagged 1, an associative array 67.
				writer.writeByte((byte)(m_paramOacmal[j] == 0 ? 1 : 67));
				writer.writeByte((byte)m_paramPrecision[j]);
				writer.writeByte((byte)m_paramScale[j]);
				writer.writeSB4(m_paramMaxlength[j]);
				writer.writeSB4(m_paramOacmal[j]);
				writer.writeSB4(0);
				writer.writeByte(0);
				writer.writeSB2(0);
				writer.writeSB2((short)m_paramCharSet[j]);
				writer.writeByte((byte)m_paramCharForm[j]);
				if (m_session.ServerVersionNumber >= 900000)
					writer.writeSB4(0);
			}
		}

		/// <summary>The result values of the call.</summary>
		internal override void streamIn(OracleDataProvider reader)
		{
			int length = reader.readSB2();
			if (m_resultValues == null || length != m_resultValues.Length)
				m_resultValues = new int[length];
			for (int i = 0; i < length; i++)
				m_resultValues[i] = reader.readSB4();
		}

		internal string CommandText
		{
			set { m_sqlStmt = value; }
			get { return m_sqlStmt; }
		}

		internal int Options
		{
			set { m_options = value; }
			get { return m_options; }
		}

		internal int ArraySize
		{
			set { m_executeValues[1] = value; }
			get { return m_executeValues[1]; }
		}

		internal short CursorID
		{
			set { m_cid = value; }
			get { return m_cid; }
		}

		internal int[] BoundDataTypes
		{
			get { return m_paramDataType; }
		}

		internal void SetBindArraySize(int newBindArraySize)
		{
			if (newBindArraySize != m_boundParamCount)
			{
				m_boundParamCount = newBindArraySize;
				m_paramDataType = new int[newBindArraySize];
				m_paramPrecision = new int[newBindArraySize];
				m_paramScale = new int[newBindArraySize];
				m_paramMaxlength = new int[newBindArraySize];
				m_paramCharSet = new int[newBindArraySize];
				m_paramCharForm = new int[newBindArraySize];
				m_paramOacmal = new int[newBindArraySize];
			}
		}

		internal void bindParam(int parampos, int OCItype, int prec, int scale, int maxlen, int charset, int charform, int oacmal)
		{
			m_paramDataType[parampos] = OCItype;
			m_paramPrecision[parampos] = prec;
			m_paramScale[parampos] = scale;
			m_paramMaxlength[parampos] = maxlen;
			m_paramCharSet[parampos] = charset;
			m_paramCharForm[parampos] = charform;
			m_paramOacmal[parampos] = oacmal;
		}

		internal void bindParam(int parampos, int OCItype, int prec, int scale, int maxlen)
		{
			bindParam(parampos, OCItype, prec, scale, maxlen, 0, 0, 0);
		}

		internal void SetDefineArraySize(int newDefineArraySize)
		{
			if (newDefineArraySize != m_defineCount)
			{
				m_defineCount = newDefineArraySize;
				m_defineDataType = new int[newDefineArraySize];
				m_definePrecision = new int[newDefineArraySize];
				m_defineScale = new int[newDefineArraySize];
				m_defineMaxlength = new int[newDefineArraySize];
				m_defineCharSet = new int[newDefineArraySize];
				m_defineCharForm = new int[newDefineArraySize];
			}
		}

		/// <summary>Declares the define of a column; colNumber is 1-based.</summary>
		internal void defineCol(int colNumber, int type, int prec, int scale, int maxlen, int charset, int charform)
		{
			int i = colNumber - 1;
			m_defineDataType[i] = type;
			m_definePrecision[i] = prec;
			m_defineScale[i] = scale;
			m_defineMaxlength[i] = maxlen;
			m_defineCharSet[i] = charset;
			m_defineCharForm[i] = charform;
		}
	}
}
