/*
 * Builds a transaction start or end request with function code 103 from an operation code, a
 * transaction id, flags and a timeout, and reads back a return code and a context blob. streamIn
 * stores that context, and streamOut sends it back for any operation other than 1. A non-1
 * operation therefore needs a reply already read by this instance, and Xid must be set before
 * streamOut.
 */
namespace JalroNia.Oracle.Wire
{
	using System;
		
	internal class TTIFUN_OJTASTARTEND : TTIFUNDataPacket
	{
		internal const string footprint="$Revision:   1.1  $";
		private byte        m_operation;
		private byte[]      m_context;
		private OracleXid   m_xid;
		/// <summary>
		/// Remains -1 until streamIn reads a reply.
		/// </summary>
		private int         m_xaRet         = -1;
		private int         m_timeout       = 60;
		private int         m_flags;

		internal TTIFUN_OJTASTARTEND() : base(103) 
		{
		}

		internal byte Operation
		{
			set{ m_operation = value; }
		}

		internal byte[] Context
		{
			get { return m_context; }
		}

		internal OracleXid Xid
		{
			set { m_xid = value; }
		}

		internal int XARet
		{
			get{ return m_xaRet; }
		}

		internal int Timeout
		{
			set { m_timeout = value; }
		}

		internal int Flags
		{
			set { m_flags = value; }
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			bool isOnContext = false;

			writer.writeSB2(m_operation);

			if (m_operation == 1)
			{
				writer.writeBoolean(false);
				writer.writeSB4(0);
			}
			else
			{
				writer.writeBoolean(true);
				writer.writeSB4(m_context.Length);
				isOnContext = true;
			}

			writer.writeSB4(m_xid.formatID);

			byte[] gtrid = m_xid.gtrid;
			byte[] newgtrid = null;
			// Ids shorter than 64 bytes are zero-padded to 64 and longer ones are sent unchanged;
			// for example, a 10-byte gtrid and a 20-byte bqual both become 64 bytes, giving a
			// combined length of 128.
			if (gtrid.Length < 64)
			{
				newgtrid = new byte[64];
				System.Array.Copy(gtrid, 0, newgtrid, 0, gtrid.Length);
			}
			else
			{
				newgtrid = gtrid;
			}
			byte[] bqual = m_xid.bqual;
			byte[] newbqual = null;
			if (bqual.Length < 64)
			{
				newbqual = new byte[64];
				System.Array.Copy(bqual, 0, newbqual, 0, bqual.Length);
			}
			else
			{
				newbqual = bqual;
			}

			writer.writeSB4(newgtrid.Length);
			writer.writeSB4(newbqual.Length);
			writer.writeBoolean(true);
			writer.writeSB4(newgtrid.Length + newbqual.Length);

			writer.writeSB4(m_flags);
			writer.writeSB4(m_timeout);
			writer.writeBoolean(true);
			writer.writeBoolean(true);
			writer.writeBoolean(true);

			if (isOnContext)
			{
				writer.writeBytes(m_context);
			}
			
			writer.writeBytes(newgtrid);
			writer.writeBytes(newbqual);
			writer.writeByte(0);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			m_xaRet = reader.readSB4();
			int len = reader.readSB4();
			// The length read sizes a fresh buffer, which replaces any earlier context.
			m_context = new byte[len];
			reader.readBytes(m_context, 0, len);
		}
	}
}
