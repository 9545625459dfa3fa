/*
 * One 16-byte record of the whine file: provider type and version as Int32 values, which
 * LicWhineFile.Find uses together as the lookup key, plus an Int64 first-whine value. Read and
 * Write use the same field order.
 */
using System.IO;

namespace MiviTra.License
{
    // Whine provider
    internal sealed class LicWhineProvider
    {
        // members
        private LicProviderType m_providerType;
        private int m_providerVersion;
        /// <summary>
        /// Kept as a raw long with no conversion, unlike LicProvider.InstallDate, which converts
        /// its ticks to a DateTime.
        /// </summary>
        private long m_firstWhineDate;

        internal void Read(BinaryReader reader)
        {
            m_providerType = (LicProviderType)reader.ReadInt32();
            m_providerVersion = reader.ReadInt32();
            m_firstWhineDate = reader.ReadInt64();
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write((int)m_providerType);
            writer.Write(m_providerVersion);
            writer.Write(m_firstWhineDate);
        }

        internal LicProviderType ProviderType
        {
            get {return m_providerType;}
            set {m_providerType = value;}
        }
        
        internal int ProviderVersion
        {
            get{ return m_providerVersion;}
            set { m_providerVersion = value;}
        }

        internal long FirstWhineDate
        {
            get {return m_firstWhineDate;}
            set {m_firstWhineDate = value;}
        }
    }
}
