/*
 * Builds the request for a LOB operation, whose kind is the code passed to the constructor, and
 * reads the reply back into the same object. Callers set locators, offsets, amount, character set
 * and flags through the properties. streamOut then writes a header of presence flags and lengths,
 * followed by the payloads in the same order. The layout depends on the session's
 * ServerVersionNumber: at 1000000 or above, the offsets and the amount flag move after the
 * m_lobscnldata header. streamIn reads back only the parts that were requested, writing the
 * locators into their existing arrays.
 */
namespace JalroNia.Oracle.Wire
{
	internal class TTIFUN_OLOBOPS : TTIFUNDataPacket
	{
		internal const int	LOB_GETLEN			= 0x0001; // amtp
		internal const int	LOB_READ			= 0x0002; // amtp/csidp/csfrmp
		internal const int	LOB_TRIM			= 0x0020; // amtp
		internal const int	LOB_WRITE		= 0x0040; // amtp/csidp/csfrmp
		internal const int	LOB_OPEN			= 0x0100;
		internal const int	LOB_CLOSE		= 0x0200;
		internal const int	LOB_TMPCREATE	= 0x0110;
		internal const int	LOB_TMPFREE		= 0x0111;

		internal const int	LOB_GETCHUNKSIZE	= 0x4000;
		internal const int	LOB_BFILEEXISTS	= 0x8000; 

		/// <summary>
		/// lobopsparam is sent unchanged as the operation code. The session is consulted on every
		/// write to pick the layout.
		/// </summary>
		internal TTIFUN_OLOBOPS(int lobopsparam, OracleSession session) : base(96)
		{
			m_lobops = lobopsparam;
			m_session = session;
		}

		internal byte[] SourceLocator
		{
			get
			{
				return m_sourceLobLocator;
			}

			set
			{
				m_sourceLobLocator = value;
			}
		}

		internal byte[] DestinationLocator
		{
			get
			{
				return m_destinationLobLocator;
			}

			set
			{
				m_destinationLobLocator = value;
			}
		}

		internal int DestinationLength
		{
			get
			{
				return m_destinationLength;
			}

			set
			{
				m_destinationLength = value;
			}
		}

		internal int SourceOffset
		{
			get
			{
				return m_sourceOffset;
			}

			set
			{
				m_sourceOffset = value;
			}
		}

		internal int DestinationOffset
		{
			get
			{
				return m_destinationOffset;
			}

			set
			{
				m_destinationOffset = value;
			}
		}

		internal bool RequestAmount
		{
			get
			{
				return m_brequestLobamt;
			}

			set
			{
				m_brequestLobamt = value;
			}
		}

		internal bool RequestIfNull
		{
			get
			{
				return m_brequestIfnull;
			}

			set
			{
				m_brequestIfnull = value;
			}
		}

		internal short CharSet
		{
			get
			{
				return m_charSet;
			}

			set
			{
				m_charSet = value;
			}
		}

		internal int LobAmount
		{
			get
			{
				return m_lobAmt;
			}

			set
			{
				m_lobAmt = value;
			}
		}

		internal int[] LobScnlData
		{
			get
			{
				return m_lobscnldata;
			}

			set
			{
				m_lobscnldata = value;
			}
		}

		internal short IsNull
		{
			get
			{
				return m_isNull;
			}

			set
			{
				m_isNull = value;
			}
		}

		internal override void streamOut(OracleDataConsumer writer)
		{
			// A null locator sends a false flag and a single zero byte. An empty but non-null
			// array sends false and then a four-byte length of 0, so the two cases give different
			// header sizes.
			if (m_sourceLobLocator != null)
			{
				writer.writeBoolean(m_sourceLobLocator.Length > 0);
				writer.writeSB4(m_sourceLobLocator.Length);
			}
			else
			{
				writer.writeBoolean(false);
				writer.writeByte(0);
			}

			if (m_destinationLobLocator != null)
			{
				writer.writeBoolean(m_destinationLobLocator.Length > 0);
				// A non-null destination locator replaces any DestinationLength set by the caller
				// with its own length. When it is null, the caller's value is sent as is.
				m_destinationLength = m_destinationLobLocator.Length;
			}
			else
			{
				writer.writeBoolean(false);
			}

			writer.writeSB4(m_destinationLength);

			// At ServerVersionNumber 1000000 or above this slot carries two zeros, and the real
			// offsets are written after the m_lobscnldata header. Below that they go here.
			if (m_session.ServerVersionNumber >= 1000000)
			{
				writer.writeSB4(0);
				writer.writeSB4(0);
			}
			else
			{
				writer.writeSB4(m_sourceOffset); 
				writer.writeSB4(m_destinationOffset); 
			}

			// This flag only announces whether an SB2 character set appears in the payload
			// section; the value itself is written near the end.
			writer.writeBoolean(m_charSet != 0);

			if (m_session.ServerVersionNumber < 1000000)
				writer.writeBoolean(m_brequestLobamt);
			else
				writer.writeBoolean(false);

			writer.writeBoolean(m_brequestIfnull);
			writer.writeSB4(m_lobops);

			if (m_lobscnldata != null)
			{
				writer.writeBoolean(m_lobscnldata.Length > 0);
				writer.writeSB4(m_lobscnldata.Length);
			}
			else
			{
				writer.writeBoolean(false);
				writer.writeByte(0);
			}

			if (m_session.ServerVersionNumber >= 1000000)
			{
				writer.writeSB4(m_sourceOffset);
				writer.writeSB4(m_destinationOffset);
				writer.writeBoolean(m_brequestLobamt);
			}

			// Payloads follow in the order of their flags above: source locator, destination
			// locator, character set, amount (older servers), m_lobscnldata values, then amount
			// (newer servers).
			if (m_sourceLobLocator != null)
				writer.writeBytes(m_sourceLobLocator);

			if (m_destinationLobLocator != null)
				writer.writeBytes(m_destinationLobLocator);

			if (m_charSet != 0)
				writer.writeSB2(m_charSet);

			if (m_brequestLobamt && m_session.ServerVersionNumber < 1000000)
				writer.writeSB4(m_lobAmt);

			if (m_lobscnldata != null)
				for (int i = 0; i < m_lobscnldata.Length; i++)
					writer.writeSB4(m_lobscnldata[i]);

			if (m_brequestLobamt && m_session.ServerVersionNumber >= 1000000)
				writer.writeSB4(m_lobAmt);
		}

		/// <summary>
		/// The reply is read in the same order. Each locator is filled in place using its current
		/// length, so exactly that many bytes are consumed. The character set is read back only if
		/// a nonzero one was sent. The amount is read whenever it was requested, whatever the
		/// server version.
		/// </summary>
		internal override void streamIn(OracleDataProvider reader)
		{
			if (m_sourceLobLocator != null)
				reader.readBytes(m_sourceLobLocator, 0, m_sourceLobLocator.Length);

			if (m_destinationLobLocator != null)
				reader.readBytes(m_destinationLobLocator, 0, m_destinationLobLocator.Length);

			if (m_charSet != 0)
				m_charSet = reader.readSB2();

			if (m_brequestLobamt)
				m_lobAmt = reader.readSB4();

			if (m_brequestIfnull)
				m_isNull = reader.readSB2();
		}

		private int		m_lobops;
		private byte[]		m_sourceLobLocator;
		private byte[]		m_destinationLobLocator;
		private int			m_destinationLength;
		private int			m_sourceOffset;
		private int			m_destinationOffset;
		private	bool	m_brequestLobamt;
		private	bool	m_brequestIfnull;
		private	short	m_charSet;
		private	int	m_lobAmt;
		private int[]		m_lobscnldata;
		private	short	m_isNull;
		private OracleSession	m_session;
	}
}
