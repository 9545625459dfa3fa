/*
 * Builds and parses one combined request (function code 94 passed to the base) that can parse,
 * bind, execute and fetch a statement in one message, steered by the bit flags in m_options.
 * Callers set CommandText, Options, CursorID, ArraySize and IsSelect. For binds they call
 * SetBindArraySize and then bindParam for each position before streamOut runs. streamOut writes a
 * fixed header, the statement text only when the parse bit is on, and one descriptor per bound
 * parameter. streamIn reads back a vector of integers and takes the cursor id from it, so the same
 * instance can then be reused against that cursor.
 */
namespace JalroNia.Oracle.Wire
{
	using System;
		
	internal sealed class TTIFUN_OALL8 : TTIFUNDataPacket
	{
		internal const string footprint="$Revision:   1.5  $";
		private OracleSession m_session;
		private string        m_sqlStmt = String.Empty;
		/// <summary>
		/// 32801 equals OPTPARSE + OPTEXECUTE + OPTNOPLSQL (1 + 32 + 32768), the same value as
		/// OPT_PARSE_EXECUTE_NOPLSQL, so by default a request parses and executes and streamOut
		/// writes s_vectorNoPlSql.
		/// </summary>
		private int           m_options = 32801;
		private short         m_cid;
		private int           m_isSelect;
		/// <summary>
		/// Sent as the row count field; streamOut copies it unchanged.
		/// </summary>
		private int           m_arraySize = 1;
		
		private int[]         m_outVector;
		private int[]         m_paramDataType;
		private int[]         m_paramPrecision;
		private int[]         m_paramScale;
		private int[]         m_paramMaxlength;
		private int[]         m_paramCharSet;
		private int[]         m_paramCharForm;
		private int[]         m_paramOacmal;
		/// <summary>
		/// Count of parameter slots; streamOut uses it as the number of descriptors only when
		/// OPTBIND is set in m_options.
		/// </summary>
		private int           m_boundParamCount;
				
		/// <summary>
		/// Written verbatim by streamOut when OPTNOPLSQL is set; s_vectorPlSql is written
		/// otherwise.
		/// </summary>
		private readonly byte[] s_vectorNoPlSql = {
			1, 1, 13, 0, 0, 0, 0,  4, 127, 255, 255, 255 };
		
		private readonly byte[] s_vectorPlSql = {
			1, 1, 13, 0, 0, 0, 0,  2, 127, 248 };
		
		internal const int OPTPARSE       =     1;
		internal const int OPTBIND        =     8;
		internal const int OPTDEFINE      =    16;
		internal const int OPTEXECUTE     =    32;
		internal const int OPTFETCH       =    64;
		internal const int OPTCANCEL      =   128;
		internal const int OPTCOMMIT      =   256;
		internal const int OPTAXACTFE     =   512;
		internal const int OPTSNDIOV      =  1024;
		internal const int OPTDSY         =  8192;
		internal const int OPTNOPLSQL     = 32768;
		internal const int OPT_PARSE_EXECUTE_NOPLSQL = OPTPARSE+OPTEXECUTE+OPTNOPLSQL;

		internal TTIFUN_OALL8(OracleSession session) : base (94)
		{
			this.m_session = session;
		}
		
		internal override void streamOut(OracleDataConsumer writer)
		{
			bool wireCSMatchesOracleCS = m_session.WireCSMatchesOracleCS;

			// Query sent to server
			String sqlStmtString;		
			
			// Stores client side encoded query
			byte[] sqlStmtBytes = null;

			// Number of bind parameters
			int numParam;
			// With OPTBIND off, zero parameters are declared and the descriptor loop does nothing,
			// even if slots were bound.
			if (IsOptionOn(OPTBIND))
				numParam = m_boundParamCount; 
			else
				numParam = 0;

			// write mode of server operation
			writer.writeSB4(m_options);
			
			// write cursor ID
			writer.writeSB2(m_cid);
				
			// The query (and its encoded form) is only sent when parsing.
			if (!IsOptionOn(OPTPARSE))
			{
				// Without the parse bit the text is empty and sqlStmtBytes stays null, so the flag
				// below is false, the length is 0 and no text bytes follow.
				sqlStmtString = String.Empty;
			}
			else
			{
				sqlStmtString = m_sqlStmt;
				// Encoded with the writer's encoding; when the character sets match, the byte
				// count of this array is the length sent below.
				sqlStmtBytes = writer.Encoding.GetBytes(sqlStmtString);
			}
			
			// write flag telling whether the request contains a query
			if (sqlStmtString.Length <= 0)
			{
				writer.writeBoolean(false);
			}
			else
			{
				writer.writeBoolean(true);
			}

			// Length of query string
			if (wireCSMatchesOracleCS)
			{
				// Bytes
				writer.writeSB4(sqlStmtBytes != null ? sqlStmtBytes.Length : 0);
			}
			else
			{
				// Characters
				writer.writeSB4(sqlStmtString.Length);
			}

			if (IsOptionOn(OPTNOPLSQL))
			{
				writer.writeBytes(s_vectorNoPlSql, 0, s_vectorNoPlSql.Length);
			}
			else
			{
				writer.writeBytes(s_vectorPlSql, 0, s_vectorPlSql.Length);
			}

			// Specify that op will bind some parameters
			if (numParam > 0)
				writer.writeBoolean(true);
			else
				writer.writeBoolean(false);

			// Declare number of bound parameters
			writer.writeSB4(numParam); 
			
			// Servers reporting a version number of 900000 or more get seven zero bytes here and
			// older ones five; the same threshold adds one trailing zero byte to each parameter
			// descriptor below.
			if (m_session.ServerVersionNumber >= 900000)
				writer.writeZeros(7);
			else
				writer.writeZeros(5);
			
			// When character sets match, the raw bytes are written even if the array is empty;
			// otherwise only a non-empty text goes through writeCLR, and the length sent above
			// counted characters, not bytes.
			if (wireCSMatchesOracleCS)
			{
				if (sqlStmtBytes != null) writer.writeBytes(sqlStmtBytes);
			}
			else
			{
				if (sqlStmtBytes != null && sqlStmtBytes.Length > 0) writer.writeCLR(sqlStmtBytes);
			}
    
			// <iterations> must be 1 if we send a query
			if (((m_options & OPTPARSE) == 0))
				writer.writeSB4(0);
			else
				writer.writeSB4(0x01);
			
			// <roundTripsCount> == the number of rows the client wants to be sent 
			writer.writeSB4(m_arraySize);
			
			writer.writeZeros(5);
			
			writer.writeSB4(m_isSelect);
			
			writer.writeZeros(5);
			
			// For each column put a register with column characteristics dataType, charset, etc
			for (int j = 0; j < numParam; j++)
			{
				writer.writeByte((byte)m_paramDataType[j]);

				// A non-zero oacmal value makes this byte 0x43 (0x40 + 3) instead of 1, and the
				// value itself is also written in full after the max length.
				if (m_paramOacmal[j] != 0)
					writer.writeByte((byte)(0x40+3));
				else
					writer.writeByte((byte)1);
				
				writer.writeByte((byte)m_paramPrecision[j]);
				writer.writeByte((byte)m_paramScale[j]);
				writer.writeSB4(m_paramMaxlength[j]);
				writer.writeSB4(m_paramOacmal[j]);
				writer.writeZeros(3);
				writer.writeSB2((short)m_paramCharSet[j]);
				writer.writeByte((byte)m_paramCharForm[j]);

				if (m_session.ServerVersionNumber >= 900000)
				{
					writer.writeByte(0);
				}
			}
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			// The reply begins with a 2-byte count and that many 4-byte values; the array is
			// reused when the count matches the previous reply.
			int length = reader.readSB2();
			if(m_outVector==null || length != m_outVector.Length)
			{
				m_outVector = new int[length];
			}
			for(int i = 0; i < length; i++)
			{
				m_outVector[i] = reader.readSB4();
			}
			// Element 2 becomes the cursor id, so the reply must carry at least three values or
			// the indexing throws.
			m_cid = (short)m_outVector[2];
			reader.skipUB2();
			// The remaining entries each hold a 4-byte value, a variable-length string and a
			// 2-byte value, all skipped.
			int num = reader.readUB2();
			for(int i = 0; i < num; i++)
			{
				reader.skipUB4();
				reader.skipVCS();
				reader.skipUB2();
			}
		}

		internal string CommandText
		{
			set{ m_sqlStmt = value; }
			get{ return m_sqlStmt; }
		}

		internal int Options
		{
			set{ m_options = value; }
			get{ return m_options; }
		}

		/// <summary>
		/// Used to pass the number of rows that the client should receive at a 
		/// time from the server.
		/// </summary>
		internal int ArraySize
		{
			set{ m_arraySize = value; }
			get{ return m_arraySize; }
		}
		
		internal int IsSelect
		{
			set{ m_isSelect = value; }
			get{ return m_isSelect; }
		}

		internal short CursorID
		{
			set{ m_cid = value;}
			get{ return m_cid;  }
		}
		
		internal int[] BoundDataTypes
		{
			get{ return m_paramDataType; }
		}

		/// <summary>
		/// Arrays are reallocated only when the size changes, so calling again with the same size
		/// keeps earlier bind values, while a different size resets every slot to zero. Until a
		/// non-zero size is set the arrays are null.
		/// </summary>
		internal void SetBindArraySize(int newBindArraySize)
		{
			if (newBindArraySize != m_boundParamCount)
			{
				m_boundParamCount=newBindArraySize;
				m_paramDataType = new int[newBindArraySize];
				m_paramPrecision = new int[newBindArraySize];
				m_paramScale = new int[newBindArraySize];
				m_paramMaxlength = new int[newBindArraySize];
				m_paramCharSet = new int[newBindArraySize];
				m_paramCharForm = new int[newBindArraySize];
				m_paramOacmal = new int[newBindArraySize];
			}
		}
		
		/// <summary>
		/// parampos must be below the size last given to SetBindArraySize; each call overwrites
		/// that slot entirely.
		/// </summary>
		internal void bindParam(int parampos, int OCItype, 
			int prec, int scale, int maxlen, int charset, int charform, int oacmal)
		{
			m_paramDataType[parampos]  = OCItype;
			m_paramPrecision[parampos] = prec;
			m_paramScale[parampos]     = scale;
			m_paramMaxlength[parampos] = maxlen;
			m_paramCharSet[parampos]   = charset;
			m_paramCharForm[parampos]  = charform;
			m_paramOacmal[parampos]    = oacmal;
		}
		
		/// <summary>
		/// The shorter overloads fill the omitted trailing values with zero, so oacmal 0 yields
		/// descriptor byte 1 in streamOut.
		/// </summary>
		internal void bindParam(int parampos, int OCItype, int prec, int scale, int maxlen, int charset, int charform)
		{
			bindParam(parampos, OCItype, 
				prec, scale, maxlen, 
				charset, charform, 0);
		}
		
		internal void bindParam(int parampos, int OCItype, int prec, int scale, int maxlen)
		{
			bindParam(parampos, OCItype, 
				prec, scale, maxlen, 
				0, 0, 0);
		}

		/// <summary>
		/// True when any bit of the mask is set: with default options, IsOptionOn(OPTBIND +
		/// OPTEXECUTE), i.e. 40, returns true because the execute bit is on.
		/// </summary>
		internal bool IsOptionOn(int option)
		{
			if ((m_options & option) != 0)
				return true;
			else
				return false;
		}
	}
}
