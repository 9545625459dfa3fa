/*
 * Loads and saves a list of LicWhineProvider records in one file, named by c_whineFileName, inside
 * a given folder. The file holds an Int32 format version, an Int32 record count, then that many
 * 16-byte records. Read fills the in-memory list, Find and Add search and extend it, and Write
 * replaces the whole file with the current list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MiviTra.License
{
    // Whine file (Whine provider)
    internal sealed class LicWhineFile
    {
        // filename
        private const string c_whineFileName = "JalroNia.dat";
        /// <summary>
        /// Write stamps this value at the start of the file, and Read rejects any file whose first
        /// Int32 differs, so changing it makes existing files unreadable.
        /// </summary>
        private const int c_fileVersion = 1;

        // member variables
        private string m_path;
        private List<LicWhineProvider> m_providers;

        internal LicWhineFile(string path)
        {
            m_path = Path.Combine(path, c_whineFileName);
            m_providers = new List<LicWhineProvider>();
        }

        internal bool Exists
        {
            get{return File.Exists(m_path);}
        }

        /// <summary>
        /// Opening throws if the file is missing, so callers can check Exists first. Records are
        /// appended to the list without clearing it, so a second Read on the same instance
        /// duplicates every entry.
        /// </summary>
        internal void Read()
        {
            Stream stream = null;
            BinaryReader reader = null;

            try
            {
                stream = new FileStream(m_path,
                                        FileMode.Open,
                                        FileAccess.Read,
                                        FileShare.Read);

                reader = new BinaryReader(stream);

                // read file information first
                int fileVersion = reader.ReadInt32();
                if (fileVersion != c_fileVersion)
                    throw new InvalidOperationException("File version mismatch");

                // provider informations
                int providerCount = reader.ReadInt32();
                for (int i = 0; i < providerCount; ++i)
                {
                    LicWhineProvider provider = new LicWhineProvider();
                    provider.Read(reader);
                    m_providers.Add(provider);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Linear search keyed on type and version together; returns the first match, or null when
        /// none matches.
        /// </summary>
        internal LicWhineProvider Find(int providerVersion, LicProviderType providerType)
        {
            foreach (LicWhineProvider provider in m_providers)
            {
                if (provider.ProviderType == providerType && 
                    provider.ProviderVersion == providerVersion)
                    return provider;
            }
            return null;
        }

        /// <summary>
        /// No duplicate check is made; with two records of the same key, Find returns only the
        /// earlier one.
        /// </summary>
        internal void Add(LicWhineProvider provider)
        {
            m_providers.Add(provider);
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so every record that must be kept has to be
        /// in the list already, through Read or Add.
        /// </summary>
        internal void Write()
        {
            FileStream stream = null;
            BinaryWriter writer = null;

            try
            {
                stream = new FileStream(m_path, 
                                        FileMode.Create,
                                        FileAccess.Write,
                                        FileShare.Write);

                writer = new BinaryWriter(stream);
                
                writer.Write(c_fileVersion);
                writer.Write(m_providers.Count);
                foreach(LicWhineProvider provider in m_providers)
                    provider.Write(writer);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                if (stream != null)
                    stream.Close();
            }
        }
    }
}
