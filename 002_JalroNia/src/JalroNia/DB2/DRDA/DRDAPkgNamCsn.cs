using System;

namespace JalroNia.DB2.DRDA
{
	///<summary>
	///The DRDAPkgNamCsn class is the Package Name and Consistency Token.  There are six different parts to this class.
	///<UL>
	///<LI>String setDatabaseName - The relational database name where the package exists.</LI>
	///<LI>String setCollectionId - The schema name of the package.</LI>
	///<LI>String setPackageName - The name of the package which contains SQL statements.</LI>
	///<LI>String setConsistencyToken - A value used to ensure that Application Requester and an Application Server agree on the contents 
	///of a package.</LI>
	///<LI>int sectionNumber - The relative piece of the package which contains the requested SQL statement.</LI>
	///<LI>byte[] queryInstanceId - the 8 byte identifier for a query being prepared.</LI>
	///</UL>
	///</summary>
	internal class DRDAPkgNamCsn
	{
		internal const string footprint = "$Revision:   1.3  $";

		// Instance variables.
		private string m_databaseName;		// Relational database name
		/// <summary>
		/// Collection id and package name follow the same padding rule as the database name.
		/// </summary>
		private string m_collectionId;		// Collection/schema name
		private string m_packageName;			// Package name
		private string m_consistencyToken;	// Consistency token
		private int m_sectionNumber;		// Package section number ie for cursor
		private byte[] m_queryInstanceId;	// Query instance Id.

		// Access functions.

		/// <summary>
		/// Database name.
		/// </summary>
		internal virtual string DatabaseName
		{
			// Names are padded to at least 18 characters, so "SALES" becomes "SALES" plus 13
			// spaces; longer names stay as they are, and null gives 18 spaces.
			set
			{
				if (value == null)
					m_databaseName = string.Empty.PadRight(18);
				else
					m_databaseName = value.PadRight(Math.Max(18, value.Length));
			}
			get
			{
				return m_databaseName;
			}
		}

		/// <summary>
		/// Collection ID.
		/// </summary>
		internal virtual string CollectionId
		{
			set
			{
				if (value == null)
					m_collectionId = string.Empty.PadRight(18);
				else
					m_collectionId = value.PadRight(Math.Max(18, value.Length));
			}
			get
			{
				return m_collectionId;
			}
		}

		/// <summary>
		/// Package name.
		/// </summary>
		internal virtual string PackageName
		{
			set
			{
				if (value == null)
					m_packageName = string.Empty.PadRight(18);
				else
					m_packageName = value.PadRight(Math.Max(18, value.Length));
			}
			get
			{
				return m_packageName;
			}
		}

		/// <summary>
		/// Consistency token.
		/// </summary>
		internal virtual string ConsistencyToken
		{
			set
			{
				// A null token is replaced by the default token "ADO.NET ", which is already 8
				// characters, so the padding here changes nothing.
				if (value == null)
					m_consistencyToken = "ADO.NET ".PadRight(Math.Max(8, "ADO.NET ".Length));
				else
					m_consistencyToken = value.PadRight(Math.Max(8, value.Length));
			}
			get
			{
				return m_consistencyToken;
			}
		}

		/// <summary>
		/// Section Number in the package.
		/// </summary>
		internal virtual int SectionNumber
		{
			set
			{
				m_sectionNumber = value;
			}
			get
			{
				return m_sectionNumber;
			}
		}

		/// <summary>
		/// QueryInstanceId in the package.
		/// </summary>
		internal virtual byte[] QueryInstanceId
		{
			set
			{
				m_queryInstanceId = value;
			}
			get
			{
				return m_queryInstanceId;
			}
		}


		// Constructor

		/// <summary>
		/// Constructor for the package name and
		/// consistency token.
		/// </summary>
		/// <param name="databaseName">Database name</param>
		/// <param name="collectionId">Collection ID</param>
		/// <param name="packageName">Package name</param>
		/// <param name="sectionNumber">Section number</param>
		/// <param name="consistencyToken">Consistency Token</param>
		public DRDAPkgNamCsn(string databaseName, string collectionId, string packageName, 
					int sectionNumber, string consistencyToken)
		{
			// The values go through the property setters, so the padding and null defaults apply
			// from construction on.
			this.DatabaseName = databaseName;
			this.CollectionId	   = collectionId;
			this.PackageName = packageName;
			this.SectionNumber = sectionNumber;
			this.ConsistencyToken = consistencyToken;
		}

	}
}
