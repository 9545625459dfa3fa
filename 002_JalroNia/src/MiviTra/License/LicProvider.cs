/*
 * Stores one license record and serializes it to and from a binary stream in a fixed field order.
 * Read and Write handle the same nine fields in the same order and sizes, 31 bytes in all, so
 * changing one method without the other corrupts records. Server and developer settings share one
 * flag byte. The install time is kept as ticks and compared with the current clock to test the
 * evaluation and beta day counts.
 */
using System;

namespace MiviTra.License
{
    /// <summary>
    /// LicProvider contains the information for a
    /// license.
    /// 
    /// The class also contains methods for
    /// reading and writing it in binary format.
    /// </summary>
    internal class LicProvider
    {
        public LicProvider()
        {
        }

        internal void Read(System.IO.BinaryReader reader)
        {
            // The provider type is read as a 32-bit integer and cast to the enum as read.
            m_providerType = (LicProviderType) reader.ReadInt32();
            m_version      = reader.ReadInt32();
            m_installDate  = reader.ReadInt64();
            m_cpuCount     = reader.ReadInt32();
            m_flags        = reader.ReadByte();
            // Each bool takes one byte, matching how BinaryWriter writes it.
            m_eval         = reader.ReadBoolean();
            m_evalDays     = reader.ReadInt32();
            m_beta         = reader.ReadBoolean();
            m_betaDays     = reader.ReadInt32();
        }

        internal void Write(System.IO.BinaryWriter writer)
        {
            writer.Write((Int32) m_providerType);
            writer.Write(m_version);
            writer.Write(m_installDate);
            writer.Write(m_cpuCount);
            writer.Write(m_flags);
            writer.Write(m_eval);
            writer.Write(m_evalDays);
            writer.Write(m_beta);
            writer.Write(m_betaDays);
        }

        internal LicProviderType ProviderType
        {
            get { return m_providerType; }
            set { m_providerType = value; }
        }

        internal int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        internal DateTime InstallDate
        {
            // The install date round-trips through ticks, so a stored 0 yields DateTime.MinValue.
            get { return new DateTime(m_installDate); }
            set { m_installDate = value.Ticks; }
        }

        internal int CPUCount
        {
            get { return m_cpuCount; }
            set { m_cpuCount = value; }
        }

        internal bool IsServer
        {
            // Each flag is one bit of m_flags: 0x01 for server, 0x02 for developer.
            get { return ((m_flags & ServerFlag) == 0 ? false : true); }
            set { SetFlag(value, ServerFlag); }
        }

        internal bool IsDeveloper
        {
            get { return ((m_flags & DeveloperFlag) == 0 ? false : true); }
            set { SetFlag(value, DeveloperFlag); }
        }

        internal bool IsEvaluation
        {
            get { return m_eval; }
            set { m_eval = value; }
        }

        internal int EvaluationDays
        {
            get { return m_evalDays; }
            set { m_evalDays = value; }
        }

        internal bool IsBeta
        {
            get { return m_beta; }
            set { m_beta = value; }
        }

        internal int BetaDays
        {
            get { return m_betaDays; }
            set { m_betaDays = value; }
        }

        internal bool IsEvalValid
        {
            get
            {
                // False whenever m_eval is off; otherwise the result of haveDaysExpired for
                // m_evalDays.
                return (m_eval ? haveDaysExpired( (Int64) m_evalDays) : false);
            }
        }

        internal bool IsBetaValid
        {
            get
            {
                return (m_beta ? haveDaysExpired( (Int64) m_betaDays) : false);
            }
        }

        private bool haveDaysExpired(Int64 days)
        {
            // Returns true while the install time plus the given days is at or after now. For
            // example, with 30 days and a query 10 days after install, the sum is still ahead of
            // now, so the result is true; at 31 days it is false.
            Int64 curTicks = DateTime.Now.Ticks;

            if (m_installDate + TicksPerDay*days >= curTicks)
            {
                return true;
            }
            return false;
        }

        // Internal flags

        private int   m_version     = 0;
        private Int64 m_installDate = 0;
        private int   m_cpuCount    = 0;
        private byte  m_flags       = 0;
        private bool  m_eval        = false;
        private int   m_evalDays    = 0;
        private bool  m_beta        = false;
        private int   m_betaDays    = 0;

        private LicProviderType m_providerType;

        // Internal constants

        internal const byte ServerFlag    = 0x01;
        internal const byte DeveloperFlag = 0x02;

        /// <summary>
        /// 24 hours × 3600 seconds × 10,000,000 ticks per second.
        /// </summary>
        internal const Int64 TicksPerDay = 864000000000; // one day to ticks

        // Private methods

        private void SetFlag(bool flagValue, byte flag)
        {
            // A bit is added or subtracted only when its state actually changes, so the arithmetic
            // behaves like OR and AND-NOT. For example, with m_flags 0x02, setting 0x01 gives
            // 0x03, and setting it again leaves 0x03.
            if (flagValue)
            {
                if ((m_flags & flag) == 0)
                {
                    m_flags += flag;
                }
            }
            else
            {
                if ((m_flags & flag) != 0)
                {
                    m_flags -= flag;
                }
            }
        }
    }
}
