namespace JalroNia.Oracle.Wire
{
	using System;

	/// <summary>
	/// Encodes a transaction-control call for the distributed transaction coordinator; only the
	/// return code comes back.
	/// </summary>
	internal class TTIFUN_OJTATRAN : TTIFUNDataPacket
	{
		internal const string footprint = "$Revision:   1.1  $";

		private const byte OperationRecover = 5;

		internal TTIFUN_OJTATRAN() : base(104)
		{
		}

		internal byte Operation
		{
			set { m_operation = value; }
		}

		internal byte[] Context
		{
			set { m_context = value; }
		}

		internal OracleXid Xid
		{
			set { m_xid = value; }
		}

		internal	int	XARet
		{
			get { return m_xaRet;}
		}

		internal	int	Timeout
		{
			set { m_timeout = value;}
		}

		internal	int	Flags
		{
			set { m_flags = value;}
		}

		private	byte	m_operation;
		private byte[]	m_context;
		private OracleXid	m_xid;
		private	int		m_flags;
		private	int		m_xaRet		= -1;
		private	int		m_timeout	= 60;

		internal override void streamOut(OracleDataConsumer writer)
		{
			writer.writeSB2(m_operation);

			// A recover request carries no context, so it sends 0 here and a zero context length
			// below.
			if (m_operation == OperationRecover)
				writer.writeByte(0);
			else
				writer.writeByte(1);

			// Send length of context to OJTA to allocate storage
			if (m_operation != OperationRecover && m_context != null)
				writer.writeSB4(m_context.Length);
			else
				writer.writeSB4(0);

			// Assumes Xid has been set; there is no null check before formatID is read.
			writer.writeSB4(m_xid.formatID);
			
			// Make GTRID and BQUAL lengths be 64
			// The size of the XID that the Aurora TP Monitor uses must be equal or bigger 
			// to the value used by OJTA, othewise Aurora will overwrite the context buffer.
			byte[]	gtrid		= m_xid.gtrid;
			byte[]	gtridData	= null;

			// A shorter gtrid is zero-padded to 64 bytes, e.g. 20 bytes become 20 data bytes plus
			// 44 zeros. A longer one is sent as it is.
			if (gtrid.Length < 64)
			{
				gtridData = new byte[64];
				System.Array.Copy(gtrid, 0, gtridData, 0, gtrid.Length);
			}
			else
				gtridData = gtrid;

			byte[]	bqual		= m_xid.bqual;
			byte[]	bqualData	= null;

			// Same 64-byte zero padding as gtrid; the lengths written below are the padded
			// lengths, not the original ones.
			if (bqual.Length < 64)
			{
				bqualData = new byte[64];
				System.Array.Copy(bqual, 0, bqualData, 0, bqual.Length);
			}
			else
				bqualData = bqual;

			// First set of lengths
			writer.writeSB4(gtridData.Length);
			writer.writeSB4(bqualData.Length);
			writer.writeBoolean(true);					// out indicator

			// 2nd set of lengths
			writer.writeSB4(gtridData.Length + bqualData.Length);
			writer.writeSB4(m_timeout);
			writer.writeSB4(m_flags);
			writer.writeBoolean(true);					// out indicator

			// context
			if (m_operation != OperationRecover && m_context != null)
				writer.writeBytes(m_context);

			// The Xid (GTRID and BQUAL)
			writer.writeBytes(gtridData);
			writer.writeBytes(bqualData);
		}

		internal override void streamIn(OracleDataProvider reader)
		{
			// Stays -1 until a reply has been read.
			m_xaRet = reader.readSB4();
		}
	}
}
