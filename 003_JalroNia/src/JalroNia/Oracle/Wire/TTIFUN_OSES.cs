/*
 * Builds a TTISES function message that carries a session id and a serial number; streamOut writes
 * both as signed 4-byte values followed by a constant 1, and streamIn reads nothing back.
 */
namespace JalroNia.Oracle.Wire
{
    internal sealed class TTIFUN_OSES : TTIFUNDataPacket
    {
        internal TTIFUN_OSES(int sessionId, int serialNum)
            : base(107)
        {
            m_ttcCode = TTIPacketCode.TTISES;
            m_sessionId = sessionId;
            m_serialNum = serialNum;
        }

        internal override void streamOut(OracleDataConsumer writer)
        {
            writer.writeSB4(m_sessionId);
            writer.writeSB4(m_serialNum);
            writer.writeSB4(1);
        }

        internal override void streamIn(OracleDataProvider reader)
        {
        }

        int m_sessionId;
        int m_serialNum;
    }
}
