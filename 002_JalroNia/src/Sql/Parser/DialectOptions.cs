namespace Sql.Parser
{
	/// <summary>
	/// The SQL dialect the parser reads a command in: None skips parsing, Db2 reads DB2 markers
	/// and escapes, TSql reads Transact-SQL style names. DB2Command switches between the two
	/// when the other one finds more parameters.
	/// </summary>
	internal enum DialectOptions
	{
		None,
		Db2,
		TSql
	}
}
