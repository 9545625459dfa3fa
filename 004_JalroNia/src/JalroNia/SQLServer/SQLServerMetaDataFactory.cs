/*
 * Builds the provider's schema metadata for SQL Server connections. PrepareCollection matches a
 * requested collection name to one collection object, lets that object fill a DataTable, and
 * always disposes the object afterwards. FixUpDataSourceInformation takes the first row of the
 * data source information table and overwrites it with live session values. These are the server
 * version, the parameter marker rules for the SQL Server dialect, host, instance and schema. It
 * also sets identifier case sensitivity, which it finds by querying the instance collation, and
 * re-authentication support, which it derives from the server major version.
 */
using System;
using System.Data;
using System.Data.Common;
using JalroNia.SQLServer;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	internal class SQLServerMetaDataFactory : CommonMetaDataFactory
	{
		/// <summary>
		/// Passes the name of the metadata XML to the base factory, which uses it for the
		/// collection definitions.
		/// </summary>
		internal SQLServerMetaDataFactory()
			: base("JalroNia.SQLServer.SQLServerMetaData.xml")
		{
		}

		/// <summary>
		/// Returns the filled table for one collection. The name must equal one of the known
		/// collection constants exactly, since string == is an ordinal, case-sensitive comparison.
		/// </summary>
		override protected DataTable PrepareCollection(string collectionName,
			string[] restrictions,
			DbConnection connection,
			CommonSession session)
		{
			SQLServerMetaDataCollection metaDataCollection;
			DataTable table = null;

			// Each branch only constructs the matching collection object; no work against the
			// server happens until Initialize below.
			if (collectionName == SQLServerMetaDataCollectionNames.Tables)
			{
				metaDataCollection = new SQLServerTablesCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.Columns)
			{
				metaDataCollection = new SQLServerColumnsCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.ForeignKeys)
			{
				metaDataCollection = new SQLServerForeignKeysCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.Indexes)
			{
				metaDataCollection = new SQLServerIndexesCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.PrimaryKeys)
			{
				metaDataCollection = new SQLServerPrimaryKeysCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.ProcedureParameters)
			{
				metaDataCollection = new SQLServerProcedureParametersCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.TablePrivileges)
			{
				metaDataCollection = new SQLServerTablePrivilegesCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.Schemata)
			{
				metaDataCollection = new SQLServerSchemataCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.Procedures)
			{
				metaDataCollection = new SQLServerProceduresCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsColumnsName)
			{
				metaDataCollection = new SQLServerVsColumnsCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsParametersName)
			{
				metaDataCollection = new SQLServerVsParametersCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsForeignKeyColumnsName)
			{
				metaDataCollection = new SQLServerVsForeignKeyColumnsCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsIndexesName)
			{
				metaDataCollection = new SQLServerVsIndexesCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsUniqueKeysName)
			{
				metaDataCollection = new SQLServerVsUniqueKeysCollection();
			}
			else if (collectionName == SQLServerMetaDataCollectionNames.VsForeignKeysName)
			{
				metaDataCollection = new SQLServerVsForeignKeysCollection();
			}
			else
			{
				// An unknown name throws here, before any collection object exists, so there is
				// nothing to dispose on this path.
				throw CEM.CreateUndefinedCollection(collectionName);
			}

			// Dispose sits in finally so that a failure in Initialize or GetSchemaTable still
			// releases the collection object; the exception then propagates and no table is
			// returned.
			try
			{
				metaDataCollection.Initialize(collectionName, restrictions, connection, session);
				table = metaDataCollection.GetSchemaTable();
			}
			finally
			{
				metaDataCollection.Dispose();
			}

			return table;
		}

		override protected void FixUpDataSourceInformation(DataTable dataSourceInfoTable,
			CommonSession commonSession)
		{
			// The as-cast yields null for any other session type, and the first dereference below
			// would then throw, so callers must pass a SQLServerSession.
			SQLServerSession connectedSession = commonSession as SQLServerSession;

			/* MetaData XML file spcifies CollectionDataSourceInformation's table name,
			 * which only has a given number of columns. However at this point missing 
			 * values were already filled in with the standard appropriate defaults
			 */
			DataRow driverInfoRow = dataSourceInfoTable.Rows[0];

			// The version values come from the connected session, so they reflect the actual
			// server rather than anything fixed in the XML.
			driverInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersion]] =
				connectedSession.ServerVersion;
			driverInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersionNormalized]] =
				connectedSession.ServerVersionNormalized;

			// The marker values are written only for the SQL Server dialect; for any other dialect
			// the row keeps whatever the table already held. With format "@{0}", a parameter named
			// id is written as @id.
			if (connectedSession.ParserDialect == MiviTra.Parser.SQLDialect.SQLServer)
			{
				driverInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.ParameterMarkerFormat]] = "@{0}";
				// The pattern matches @ followed by a letter, underscore, # or $, then any run of
				// those characters or decimal digits; the capture group holds the name without the
				// @.
				driverInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.ParameterMarkerPattern]] = 
					"@([\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}__#$][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}__#$]*)";
			}

			/* Some DataSourceInfo values can be derived directly from the 
			 * connnected session
			 */
			driverInfoRow[dataSourceInfoTable.Columns["Host"]] = connectedSession.Host;
			// An empty instance name or default schema leaves the column at the value already in
			// the row instead of overwriting it with an empty string.
			if(connectedSession.InstanceName != String.Empty)
				driverInfoRow[dataSourceInfoTable.Columns["InstanceName"]] = connectedSession.InstanceName;
			if(connectedSession.DefaultSchema != String.Empty)
				driverInfoRow[dataSourceInfoTable.Columns["DefaultSchema"]] = connectedSession.DefaultSchema;

			/* SQL Server rules for switching between case-sensitive or case-insensitive 
			 * identifiers are pretty complicated and object depended. They can't be 
			 * efficiently cached on the driver side. The following conditional code
			 * decides based on the instance default collation, which should be
			 * good enough in most cases
			 */
			JalroNia.SQLServer.Tds.SQLServerTDSCommunication communication = connectedSession.GetCommunication();
			bool instanceCaseSensitive;
			// CHARINDEX returns the 1-based position of _CS_ in the collation name, or 0 if it is
			// absent. CONVERT to bit turns any nonzero position into 1. A collation containing
			// _CS_ at position 10 therefore yields true. This runs one server round trip on every
			// call.
			instanceCaseSensitive = (bool)communication.executeScalar(
				"SELECT CONVERT(bit, CHARINDEX(N'_CS_', CAST(SERVERPROPERTY('Collation') AS nvarchar(255))))");
			// Both plain and quoted identifier case are set to the same value, because only the
			// instance-wide collation is consulted.
			if (instanceCaseSensitive)
			{
				driverInfoRow[dataSourceInfoTable.Columns["IdentifierCase"]] = 
					IdentifierCase.Sensitive;
				driverInfoRow[dataSourceInfoTable.Columns["QuotedIdentifierCase"]] =
					IdentifierCase.Sensitive;
			}
			else
			{
				driverInfoRow[dataSourceInfoTable.Columns["IdentifierCase"]] =
					IdentifierCase.Insensitive;
				driverInfoRow[dataSourceInfoTable.Columns["QuotedIdentifierCase"]] =
					IdentifierCase.Insensitive;
			}
			/* In SQL Server 2000 Service Pack 4 and earlier, re-authentication isn't 
			 * supported. 
			 * http://support.microsoft.com/default.aspx?scid=kb;en-us;811004
			 */
			if ((int)connectedSession.ServerMajorVersion < 2)
				driverInfoRow[dataSourceInfoTable.Columns["SupportsReauthentication"]] = false;
			else
				driverInfoRow[dataSourceInfoTable.Columns["SupportsReauthentication"]] = true;

			// make sure any solely internal overrides are not leaked out
			driverInfoRow.AcceptChanges();
		}
	}
}
