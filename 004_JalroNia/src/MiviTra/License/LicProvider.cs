/*
 * Holds one licence provider record (type, version, install time, CPU count, server and developer
 * bit flags, evaluation and beta periods, and a grace-day setting) and moves it to and from a
 * binary stream as a fixed 89-byte block. Read and Write touch the fields in the same order, so a
 * record written by Write reads back field for field. Properties expose the fields directly,
 * except InstallDate, which converts stored ticks to a DateTime, and the two flag properties,
 * which test or change single bits of one byte. IsEvalValid and IsBetaValid check an on/off field
 * and a day count from the install time against the current clock.
 */
using System;
using System.Net.NetworkInformation;
using System.IO;
using Microsoft.Win32;

namespace MiviTra.License
{
    // provider block information
    internal class LicProvider
    {
        // data structure
        private LicProviderType m_providerType;
        private int m_version;
        /// <summary>
        /// Install time stored as DateTime ticks so it serializes as one Int64; InstallDate
        /// converts both ways.
        /// </summary>
        private long m_installDate;
        private int m_cpuCount;
        /// <summary>
        /// Packs ServerFlag (bit 0) and DeveloperFlag (bit 1); the other six bits pass through Read
        /// and Write unchanged.
        /// </summary>
        private byte m_flags;
        private bool m_eval;
        private int m_evalDays;
        private bool m_beta;
        private int m_betaDays;
        private int m_processorCountOnInstalledMachine;
        /// <summary>
        /// Read overwrites this, so the 15-day default holds only for an instance never filled from
        /// a stream.
        /// </summary>
        private int m_cpuViolationGraceDays = 15;   //default is 15 days if not set explicitly
        /// <summary>
        /// No property here uses the ten reserved ints or the ten reserved bools, but Read and
        /// Write still carry them, which keeps the block a fixed size.
        /// </summary>
        private int m_reservedInt0;
        private int m_reservedInt1;
        private int m_reservedInt2;
        private int m_reservedInt3;
        private int m_reservedInt4;
        private int m_reservedInt5;
        private int m_reservedInt6;
        private int m_reservedInt7;
        private int m_reservedInt8;
        private int m_reservedInt9;
        private bool m_reservedBool0;
        private bool m_reservedBool1;
        private bool m_reservedBool2;
        private bool m_reservedBool3;
        private bool m_reservedBool4;
        private bool m_reservedBool5;
        private bool m_reservedBool6;
        private bool m_reservedBool7;
        private bool m_reservedBool8;
        private bool m_reservedBool9;
        internal const byte ServerFlag = 0x01;
        internal const byte DeveloperFlag = 0x02;
        internal const long TicksPerDay = TimeSpan.TicksPerDay;
        internal const long TicksPerHour = TimeSpan.TicksPerHour;
        /// <summary>
        /// 5 × 864,000,000,000 = 4,320,000,000,000 ticks.
        /// </summary>
        internal const long TicksPerFiveDays = TicksPerDay * 5;

        /// <summary>
        /// Reads in exactly the order Write emits: 21 bytes of header, 10 for eval and beta, 8 for
        /// the CPU fields, then 40 bytes of reserved ints and 10 of reserved bools, 89 in all. A
        /// short stream makes the reader throw partway, leaving the fields before that point
        /// already overwritten.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            m_providerType = (LicProviderType)reader.ReadInt32();
            m_version = reader.ReadInt32();
            m_installDate = reader.ReadInt64();
            m_cpuCount = reader.ReadInt32();
            m_flags = reader.ReadByte();

            m_eval = reader.ReadBoolean();
            m_evalDays = reader.ReadInt32();
            m_beta = reader.ReadBoolean();
            m_betaDays = reader.ReadInt32();

            m_processorCountOnInstalledMachine = reader.ReadInt32();
            m_cpuViolationGraceDays = reader.ReadInt32();
            m_reservedInt0 = reader.ReadInt32();
            m_reservedInt1 = reader.ReadInt32();
            m_reservedInt2 = reader.ReadInt32();
            m_reservedInt3 = reader.ReadInt32();
            m_reservedInt4 = reader.ReadInt32();
            m_reservedInt5 = reader.ReadInt32();
            m_reservedInt6 = reader.ReadInt32();
            m_reservedInt7 = reader.ReadInt32();
            m_reservedInt8 = reader.ReadInt32();
            m_reservedInt9 = reader.ReadInt32();
            m_reservedBool0 = reader.ReadBoolean();
            m_reservedBool1 = reader.ReadBoolean();
            m_reservedBool2 = reader.ReadBoolean();
            m_reservedBool3 = reader.ReadBoolean();
            m_reservedBool4 = reader.ReadBoolean();
            m_reservedBool5 = reader.ReadBoolean();
            m_reservedBool6 = reader.ReadBoolean();
            m_reservedBool7 = reader.ReadBoolean();
            m_reservedBool8 = reader.ReadBoolean();
            m_reservedBool9 = reader.ReadBoolean();
        }

        /// <summary>
        /// Any field added, removed or reordered here must change the same way in Read, or every
        /// later field is read from the wrong offset.
        /// </summary>
        internal void Write(BinaryWriter writer)
        {
            writer.Write((int)m_providerType);
            writer.Write(m_version);
            writer.Write(m_installDate);
            writer.Write(m_cpuCount);
            writer.Write(m_flags);

            writer.Write(m_eval);
            writer.Write(m_evalDays);
            writer.Write(m_beta);
            writer.Write(m_betaDays);

            writer.Write(m_processorCountOnInstalledMachine);
            writer.Write(m_cpuViolationGraceDays);
            writer.Write(m_reservedInt0);
            writer.Write(m_reservedInt1);
            writer.Write(m_reservedInt2);
            writer.Write(m_reservedInt3);
            writer.Write(m_reservedInt4);
            writer.Write(m_reservedInt5);
            writer.Write(m_reservedInt6);
            writer.Write(m_reservedInt7);
            writer.Write(m_reservedInt8);
            writer.Write(m_reservedInt9);
            writer.Write(m_reservedBool0);
            writer.Write(m_reservedBool1);
            writer.Write(m_reservedBool2);
            writer.Write(m_reservedBool3);
            writer.Write(m_reservedBool4);
            writer.Write(m_reservedBool5);
            writer.Write(m_reservedBool6);
            writer.Write(m_reservedBool7);
            writer.Write(m_reservedBool8);
            writer.Write(m_reservedBool9);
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
            // Rebuilt from raw ticks, so the returned DateTime has Kind Unspecified whatever Kind
            // the assigned value had.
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
            get { return ((m_flags & ServerFlag) != 0); }
            set { SetFlag(value, ServerFlag); }
        }

        internal bool IsDeveloper
        {
            get { return ((m_flags & DeveloperFlag) != 0); }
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

        internal int ProcessorCountOnInstalledMachine
        {
            get {return m_processorCountOnInstalledMachine;}
            set {m_processorCountOnInstalledMachine = value;}
        }

        internal int CpuViolationGraceDays
        {
            get {return m_cpuViolationGraceDays;}
            set {m_cpuViolationGraceDays = value;}
        }
    
        /// <summary>
        /// False whenever the evaluation switch is off, whatever EvaluationDays holds; otherwise
        /// true until EvaluationDays whole days have passed since InstallDate.
        /// </summary>
        internal bool IsEvalValid
        {
            get
            {
                if (m_eval != true)
                    return false;
                return IsMeasuredPeriodValid(m_evalDays); 
            }
        }

        /// <summary>
        /// Same rule as IsEvalValid, using the beta switch and BetaDays.
        /// </summary>
        internal bool IsBetaValid
        {
            get 
            {
                if (m_beta !=true)
                    return false;
                return IsMeasuredPeriodValid(m_betaDays); 
            }
        }

        /// <summary>
        /// Adds days × TicksPerDay to the install ticks and compares the sum with the local clock;
        /// reaching the end exactly still counts as valid. Example: installed at noon on day 0 with
        /// days = 30, it returns true up to noon on day 30 and false after that. With zero days it
        /// turns false as soon as the install moment has passed.
        /// </summary>
        private bool IsMeasuredPeriodValid(long days)
        {
            DateTime now = DateTime.Now;
            
            if (m_installDate + (TicksPerDay * days) < now.Ticks)
                return false;
            return true;
        }

        /// <summary>
        /// Sets or clears one bit by byte addition and subtraction. The bit test before each change
        /// is needed because adding a bit that is already set carries into the next bit (0x01 +
        /// 0x01 = 0x02, turning Server into Developer), and subtracting a clear bit borrows from
        /// higher bits.
        /// </summary>
        private void SetFlag(bool flagValue, byte flag)
        {
            if (flagValue)
            {
                if ((m_flags & flag) == 0)
                    m_flags += flag;
            }
            else
            {
                if ((m_flags & flag) != 0)
                    m_flags -= flag;
            }
        }
   }
}
