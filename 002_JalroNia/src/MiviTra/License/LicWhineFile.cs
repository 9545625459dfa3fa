using System;
using System.Collections.Generic;
using System.IO;

namespace MiviTra.License
{
	/// <summary>
	/// Manager of the whine file containing warning information.
	/// </summary>
	internal sealed class LicWhineFile
	{
		/// <summary>
		/// File name - constant.
		/// </summary>
		private const string c_whineFileName = "JalroNia.dat";

		/// <summary>
		/// File version - current implementation.
		/// </summary>
		private const int c_fileVersion = 1;

		/// <summary>
		/// Path (without the file name).
		/// </summary>
		private string m_path;

		/// <summary>
		/// List of providers in the file.
		/// </summary>
		private List<LicWhineProvider> m_providers;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="path">Path</param>
		internal LicWhineFile(string path)
		{
			// m_path holds the full file path including JalroNia.dat, not only the directory.
			m_path = Path.Combine(path, c_whineFileName);
			m_providers = new List<LicWhineProvider>();
		}

		/// <summary>
		/// Does the file exist?
		/// </summary>
		internal bool Exists
		{
			get
			{
				return File.Exists(m_path);
			}
		}

		/// <summary>
		/// Read the contents of the file.
		/// </summary>
		internal void Read()
		{
			Stream stream = null;
			BinaryReader reader = null;
			try
			{
				stream = new FileStream(m_path, FileMode.Open, FileAccess.Read, FileShare.Read);
				reader = new BinaryReader(stream);
				// The layout is Int32 version, Int32 record count, then that many provider
				// records, and Write emits the same order. Any other version throws
				// InvalidOperationException.
				int fileVersion = reader.ReadInt32();
				if (fileVersion != c_fileVersion)
					throw new InvalidOperationException("File version mismatch");
				int num = reader.ReadInt32();
				// Records are appended without clearing m_providers, so reading twice duplicates
				// entries. A file shorter than the count throws EndOfStreamException.
				for (int i = 0; i < num; i++)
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
		/// Find the provider in the loaded list.
		/// </summary>
		/// <param name="providerVersion">Version (only Major part)</param>
		/// <param name="providerType">Type (dotNET, jDBC)</param>
		/// <returns>Whine provider or null.</returns>
		internal LicWhineProvider Find(int providerVersion, LicProviderType providerType)
		{
			// Returns the first match, so a later duplicate is never found.
			foreach (LicWhineProvider wp in m_providers)
			{
				if (wp.ProviderType == providerType && wp.ProviderVersion == providerVersion)
					return wp;
			}
			return null;
		}

		/// <summary>
		/// Add the whine provider to the list of loaded providers.
		/// </summary>
		/// <param name="provider">Provider</param>
		internal void Add(LicWhineProvider provider)
		{
			m_providers.Add(provider);
		}

		/// <summary>
		/// Write the contents of the file.
		/// </summary>
		internal void Write()
		{
			FileStream stream = null;
			BinaryWriter writer = null;
			try
			{
				// FileMode.Create truncates an existing file, so every provider is rewritten each
				// time.
				stream = new FileStream(m_path, FileMode.Create, FileAccess.Write, FileShare.Write);
				writer = new BinaryWriter(stream);
				writer.Write(c_fileVersion);
				writer.Write(m_providers.Count);
				foreach (LicWhineProvider provider in m_providers)
					provider.Write(writer);
			}
			finally
			{
				// The writer is closed first so its buffered bytes reach the stream before the
				// stream closes.
				if (writer != null)
					writer.Close();
				if (stream != null)
					stream.Close();
			}
		}
	}
}
