/*
 * Common base of the binary and character LOB classes. It holds a locator, the session and the
 * session's NSPTDAPacket. Every operation builds a TTIFUN_OLOBOPS with an opcode, appends it to
 * that packet, submits it with the stored timeout and processes the reply. Write, create and
 * open/close then take the locator left in lobops.SourceLocator, so later calls send the updated
 * one. Offsets from callers are zero-based, and readLOB and writeLOB add one before sending.
 */
using System;

namespace JalroNia.Oracle
{
    /// <remarks>
    /// 
    /// This class serves as the Base class for OracleBLOB and OracleCLOB.
    /// Contains code that is common for both LOB types.
    /// </remarks>
    /// <internalonly/>
    internal class OracleLOB
    {
        internal const string footprint = "$Revision:   1.10  $";

        protected const int MAX_LOB_CHUNK = 32512;  // Maximum amount of LOB data to fetch in a single OSCID

        /// <summary>
        /// This stays null until the locator constructor copies one in or createLOB sets it.
        /// </summary>
        protected byte[] m_locator;
        protected OracleSession m_session;
        protected int m_lobType;
        private JalroNia.Oracle.Wire.OracleNSPTDAPacket m_NSPTDAPacket;
        private int m_timeout;

        /// <summary>
        /// This constructor leaves m_locator unset, so callers must run createLOB before reading or
        /// writing.
        /// </summary>
        internal OracleLOB (OracleSession session, int lobType, int timeout)
        {
            m_timeout = timeout;
            m_session = session;
            m_NSPTDAPacket = session.NSPTDAPacket;
            m_lobType = lobType;
        }

        internal OracleLOB (OracleSession session, byte[] locators, int locatorOffset, int locatorLength, int lobType, int timeout)
            : this (session, lobType, timeout)
        {
            m_locator = new byte[locatorLength];
            // The locator is copied, so later changes to the caller's larger buffer do not reach
            // this object.
            Array.Copy (locators, locatorOffset, m_locator, 0, locatorLength);
        }

        internal byte[] Locator
        {
            get {return m_locator;}
        }

        internal long Length
        {
            // Each read of this property makes a round trip to the server.
            get {return getLOBLength();}
        }

        protected long getLOBLength ()
        {
            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (1, m_session);
            lobops.SourceLocator = m_locator;
            lobops.RequestAmount = true;
            // An amount of 0 is sent, and after processReply lobops.LobAmount holds the length
            // that is returned.
            lobops.LobAmount = 0;
            m_NSPTDAPacket.appendTTISubPacket (lobops);
            m_NSPTDAPacket.submit (m_timeout);
            m_NSPTDAPacket.processReply (lobops, true);

            return lobops.LobAmount;
        }

        /// <summary>
        /// lobLength is the amount requested in LOB units, and length is the byte room in buffer
        /// after offset. The method returns the bytes actually stored, or 0 when the reply does not
        /// carry LOB data.
        /// </summary>
        protected int readLOB (int lobOffset, int lobLength, byte[] buffer, int offset, int length)
        {
            // LOB offset is 1 based
            lobOffset++;

            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (2, m_session);
            lobops.SourceLocator = m_locator;
            lobops.RequestAmount = true;
            lobops.LobAmount = lobLength;
            lobops.SourceOffset = lobOffset;

            m_NSPTDAPacket.appendTTISubPacket (lobops);
            m_NSPTDAPacket.submit (m_timeout);

            JalroNia.Oracle.Wire.TTIPacketCode packetCode = m_NSPTDAPacket.processReply (lobops, true);

            // When data follows, the data packet is read into the caller's buffer first, and then
            // the rest of the reply for the same request is processed.
            if (packetCode == JalroNia.Oracle.Wire.TTIPacketCode.TTILOBD)
            {
                Wire.TTILOBDataPacket lobDataPacket = new JalroNia.Oracle.Wire.TTILOBDataPacket (m_session);
                lobDataPacket.Data = buffer;
                lobDataPacket.DataLength = length;
                lobDataPacket.DataOffset = offset;
                m_NSPTDAPacket.getNextNextTTISubpacket (lobDataPacket);

                // The requested capacity is replaced by the count the data packet reports.
                length = lobDataPacket.DataLength;

                m_NSPTDAPacket.processReply (lobops, true);
            }
            else
            {
                length = 0;
            }
            
            return length;
        }

        /// <summary>
        /// The request and its data packet are appended together and sent in a single submit.
        /// lobLength counts LOB units, while length counts bytes in buffer.
        /// </summary>
        protected void writeLOB (int lobOffset, int lobLength, byte[] buffer, int offset, int length, int charSetId)
        {
            // LOB offset is 1 based
            lobOffset++;

            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (64, m_session);
            lobops.SourceLocator = m_locator;
            lobops.RequestAmount = true;
            lobops.LobAmount = lobLength;
            lobops.SourceOffset = lobOffset;
            lobops.CharSet = (short) charSetId;

            m_NSPTDAPacket.appendTTISubPacket (lobops);

            JalroNia.Oracle.Wire.TTILOBDataPacket lobDataPacket = new JalroNia.Oracle.Wire.TTILOBDataPacket (m_session);
            lobDataPacket.Data = buffer;
            lobDataPacket.DataLength = length;
            lobDataPacket.DataOffset = offset;
            m_NSPTDAPacket.appendTTISubPacket (lobDataPacket);

            m_NSPTDAPacket.submit (m_timeout);

            m_NSPTDAPacket.processReply (lobops, true);
            // The reply may carry a changed locator, and later operations must use it.
            m_locator = lobops.SourceLocator;
        }

        /// <summary>
        /// Builds an 86-byte locator template and asks the server for a new LOB. The branch marked
        /// CLOB sends the caller's charSetForm and charSetId, and the other branch sends a fixed
        /// charset of 1.
        /// </summary>
        protected void createLOB(int charSetId, int charSetForm)
        {
            byte [] sourceLocator = new byte[86] ;
            sourceLocator[1] = 0x54; // Magic Number

            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (272, m_session);
            lobops.SourceLocator = sourceLocator;

            if (m_lobType == 112) //CLOB
            {
                lobops.DestinationLength = 0xa; // destination Length
                lobops.SourceOffset = charSetForm; // source offset   
                lobops.DestinationOffset = 0x70; // destination offset
                lobops.RequestAmount = true;
                lobops.LobAmount = 0xa; // 10 bytes
                lobops.RequestIfNull = true;
                lobops.CharSet = (short)charSetId;
            }
            else
            {
                lobops.DestinationOffset = 0x71; // destination offset
                lobops.RequestAmount = true;
                lobops.LobAmount = 0xa; // request amount
                lobops.RequestIfNull = true;
                lobops.CharSet = 1;
            }

            m_NSPTDAPacket.appendTTISubPacket(lobops);
            m_NSPTDAPacket.submit(m_timeout);
            m_NSPTDAPacket.processReply(lobops, true);
            // From here on, every read and write uses the locator the server returned.
            m_locator = lobops.SourceLocator;
        }

        /// <summary>
        /// m_locator is not changed afterwards.
        /// </summary>
        internal void freeLOB ()
        {
            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (273, m_session);
            lobops.SourceLocator = m_locator;
            m_NSPTDAPacket.appendTTISubPacket (lobops);
            m_NSPTDAPacket.submit (m_timeout);
            m_NSPTDAPacket.processReply (lobops, true);
        }

        // open indicates whether the BFILE is to be opened or closed.
        protected void openOrCloseBfile (bool open)
        {
            int opcode;
            if (open)
            {
                opcode = 256;
            }
            else
            {
                opcode = 512;
            }
            JalroNia.Oracle.Wire.TTIFUN_OLOBOPS lobops = new JalroNia.Oracle.Wire.TTIFUN_OLOBOPS (opcode, m_session);
            lobops.SourceLocator = m_locator;
            lobops.RequestAmount = true;
            // The amount sent depends on the server major version: 0xb from version 9 up, and 0
            // below it.
            if(m_session.ServerMajorVersionNumber >= 9)
            {
                lobops.LobAmount = 0xb;
            }
            else
            {
                lobops.LobAmount = 0;
            }
            m_NSPTDAPacket.appendTTISubPacket (lobops);
            m_NSPTDAPacket.submit (m_timeout);
            m_NSPTDAPacket.processReply (lobops, true);
            m_locator = lobops.SourceLocator;
        }
    }
}
