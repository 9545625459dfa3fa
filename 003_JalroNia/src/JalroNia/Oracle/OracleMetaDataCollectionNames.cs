namespace JalroNia.Oracle
{
	/// <summary>
	/// Names of the provider's own schema collections, as GetSchema takes them and the
	/// metadata collection classes register them.
	/// </summary>
	internal sealed class OracleMetaDataCollectionNames
	{
		internal const string Columns = "Columns";
		internal const string ForeignKeys = "ForeignKeys";
		internal const string Indexes = "Indexes";
		internal const string PrimaryKeys = "PrimaryKeys";
		internal const string ProcedureParameters = "ProcedureParameters";
		internal const string Procedures = "Procedures";
		internal const string Schemata = "Schemata";
		internal const string Sequences = "Sequences";
		internal const string Synonyms = "Synonyms";
		internal const string TablePrivileges = "TablePrivileges";
		internal const string Tables = "Tables";
		internal const string Views = "Views";
		// The Visual Studio data designer's collections.
		internal const string VS_Columns = "VS.Columns";
		internal const string VS_ForeignKeyColumns = "VS.ForeignKeyColumns";
		internal const string VS_ForeignKeys = "VS.ForeignKeys";
		internal const string VS_IndexColumns = "VS.IndexColumns";
		internal const string VS_Indexes = "VS.Indexes";
		internal const string VS_PackageParameters = "VS.PackageParameters";
		internal const string VS_PackageProcedures = "VS.PackageProcedures";
		internal const string VS_PackageScalarFunctions = "VS.PackageScalarFunctions";
		internal const string VS_Parameters = "VS.Parameters";
		internal const string VS_Procedures = "VS.Procedures";
		internal const string VS_ScalarFunctions = "VS.ScalarFunctions";
		internal const string VS_Tables = "VS.Tables";
		internal const string VS_Triggers = "VS.Triggers";
		internal const string VS_UniqueKeys = "VS.UniqueKeys";
		internal const string VS_Views = "VS.Views";
	}
}
