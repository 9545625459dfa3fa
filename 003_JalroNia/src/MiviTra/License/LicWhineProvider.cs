//+------------------------------------------------------------------------------
//
//  File:       LicWhineProvider.cs
//
//  Contents:   This file contains the internal datatype used to communicate
//              between the dotnet libraries and the Win32 shim. The data in
//              this type is read and written with a BinaryReader and a
//              BinaryWriter.
//
//-------------------------------------------------------------------------------

using System.IO;

namespace MiviTra.License {
    //-----------------------------------------------------------------------------
    //
    //  Class:     LicWhineProvider
    //
    //  Purpose:   internal datatype to arbitrate communication between dotnet libraries 
    //             and the win32 shim
    //
    //-----------------------------------------------------------------------------
    /// <forInternalUseOnly/>
    internal sealed class LicWhineProvider {

        /// <summary>
        /// Plain holder for the record exchanged with the shim; no field is validated on read or
        /// write.
        /// </summary>
        private LicProviderType  m_providerType;
        private int                 m_providerVersion;
        private long                m_firstWhineDate;

        
        /// <summary>
        /// Fields are read in the same order and widths that Write emits them: a 4-byte type, a
        /// 4-byte version, then an 8-byte value, 16 bytes in all. Reordering either method changes
        /// the record layout.
        /// </summary>
        internal void Read(BinaryReader reader) {
            m_providerType = (LicProviderType)reader.ReadInt32();
            m_providerVersion = reader.ReadInt32();
            m_firstWhineDate = reader.ReadInt64();
        }

        internal void Write(BinaryWriter writer) {
            // The enum is written as its int value, so it always takes four bytes whatever the
            // enum declares.
            writer.Write((int)m_providerType);
            writer.Write(m_providerVersion);
            writer.Write(m_firstWhineDate);
        }


        internal LicProviderType ProviderType
        {
            get
            {
                return m_providerType;
            }
            set
            {
                m_providerType = value;
            }
        }

        internal int ProviderVersion
        {
            get
            {
                return m_providerVersion;
            }
            set
            {
                m_providerVersion =  value;        
            }
        }
        
        
        internal long FirstWhineDate
        {
            get
            {
                return m_firstWhineDate;
            }
            set
            {
                m_firstWhineDate = value;
            }
        }


    } //class LicWhineProvider

} //namespace MiviTra.License
