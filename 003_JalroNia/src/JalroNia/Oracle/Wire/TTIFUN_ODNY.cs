/*
 * Describes a statement or an open cursor with function code 98. streamOut sends either SQL text
 * with cursor id 0 or empty text with a given cursor id. streamIn reads a column count followed by
 * that many column descriptions into the collection exposed by Columns.
 */
namespace JalroNia.Oracle.Wire
{
	using System;
	
	internal class TTIFUN_ODNY : TTIFUNDataPacket
	{
		internal const string footprint="$Revision:   1.20  $";
		private string        m_sqlToDescribe;
		private OracleSession m_session;
		private short         cid;
		private OracleColumnCollection m_columns;
		/// <summary>
		/// Stays -1 until streamIn reads the count.
		/// </summary>
		private int           nrColumns = -1;
		
		internal TTIFUN_ODNY(OracleSession session, short cidArg) : base (98)
		{
			this.cid = cidArg;
			this.m_session = session;
			this.m_sqlToDescribe = "";
		}
		
		public TTIFUN_ODNY(string sqlparam, OracleSession session) : base(98)
		{
			m_session=session;
			cid=0;
			m_sqlToDescribe=sqlparam;
		}
		
		internal OracleColumnCollection Columns
		{
			get
			{
				return m_columns;
			}
		}
		
		internal override void streamOut(OracleDataConsumer writer)
		{
			byte[] sqlBytes = writer.Encoding.GetBytes(m_sqlToDescribe);

			writer.writeByte(7);
			writer.writeSB2(cid);
			
			if (sqlBytes.Length > 0)
				writer.writeBoolean(true);
			else
				writer.writeBoolean(false);
			
			// The length counts encoded bytes when the wire and server character sets match and
			// characters otherwise; the text follows in the same form after the fixed fields.
			if (m_session.WireCSMatchesOracleCS)
			{
				writer.writeSB4(sqlBytes.Length);
			}
			else
			{
				writer.writeSB4(m_sqlToDescribe.Length);
			}
			
			writer.writeUB4(2);
			writer.writeBoolean(true);
			writer.writeBoolean(true);
			
			if (m_session.WireCSMatchesOracleCS)
			{
				writer.writeBytes(sqlBytes);
			}
			else
			{
				if (sqlBytes.Length > 0) writer.writeCLR(sqlBytes);
			}
		}

		internal override void streamIn(OracleDataProvider reader)
		{			
			nrColumns=reader.readSB2();
			m_columns = new OracleColumnCollection(nrColumns);
			for(int i=0;i<nrColumns;++i)
			{
				OracleColumn c = ReadColumn(m_session, reader);
				m_columns.Array[i]=c;
			}
		}

		internal static OracleColumn ReadColumn (OracleSession session, OracleDataProvider reader)
		{
			byte type = reader.readByte();
			reader.readByte();
			byte scale = reader.readByte();
			short sbLength = 0;
			// Types 2, 180, 181 and 231 carry this field as 2 bytes and every other type as 1
			// byte, so a wrong width would shift every following field.
			switch (type)
			{
				case 2:
				case 180:
				case 181:
				case 231:
					sbLength = reader.readSB2();
					break;
				default:
					sbLength = reader.readByte();
					break;
			}

			int max_len = reader.readSB4();
			reader.readSB4();
			reader.readSB4();
			reader.skipVCS();
			reader.readSB2();
			
			int charset_id = reader.readSB2();
			int charset_form = reader.readByte();

			// Extra 4-byte fields appear for version numbers of 900000 and above, and again for
			// 1000000 and above; both are read and dropped.
			if (session.ServerVersionNumber >= 900000)
			{
				reader.readSB4();
			}
			
			byte null_ok = reader.readByte();
			reader.readByte();
			
			byte[] bytename = reader.readVCSAsBytes();
			string strname = session.GetString(reader.Encoding,bytename);

			reader.skipVCS();
			reader.skipVCS();
			
			// Any non-zero byte means the column accepts nulls.
			bool nullOk = null_ok > 0;

			if (session.ServerVersionNumber >= 1000000)
				reader.readSB4();

			return new OracleColumn(session,
				type, strname, max_len, scale, sbLength, 
				nullOk, charset_id, charset_form);
		}
	}
}
