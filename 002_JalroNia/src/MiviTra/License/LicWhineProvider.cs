using System.IO;

namespace MiviTra.License
{
	/// <summary>
	/// One provider when using the whine file.
	/// </summary>
	internal sealed class LicWhineProvider
	{
		/// <summary>
		/// Provider type (dotNET, jDBC)
		/// </summary>
		private LicProviderType m_providerType;

		/// <summary>
		/// Provider version (only Major part)
		/// </summary>
		private int m_providerVersion;

		/// <summary>
		/// First date stamp of when a warning was issued (UTC)
		/// </summary>
		private long m_firstWhineDate;


		/// <summary>
		/// Read the data from the reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
		internal void Read(BinaryReader reader)
		{
			// Field order must match Write: Int32 type, Int32 version, Int64 date, making 16 bytes
			// per record.
			m_providerType = (LicProviderType)reader.ReadInt32();
			m_providerVersion = reader.ReadInt32();
			m_firstWhineDate = reader.ReadInt64();
		}

		/// <summary>
		/// Write the data to the writer.
		/// </summary>
		/// <param name="writer">Writer</param>
		internal void Write(BinaryWriter writer)
		{
			// The cast writes the type as Int32, so the record size does not depend on the enum's
			// underlying type.
			writer.Write((int)m_providerType);
			writer.Write(m_providerVersion);
			writer.Write(m_firstWhineDate);
		}

		/// <summary>
		/// Provider type (dotNET, jDBC)
		/// </summary>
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

		/// <summary>
		/// Provider version (only Major part)
		/// </summary>
		internal int ProviderVersion
		{
			get
			{
				return m_providerVersion;
			}
			set
			{
				m_providerVersion = value;
			}
		}

		/// <summary>
		/// First date stamp of when a warning was issued (UTC)
		/// </summary>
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
	
	}
}
