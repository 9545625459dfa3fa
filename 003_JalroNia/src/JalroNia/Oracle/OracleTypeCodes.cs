namespace JalroNia.Oracle
{
	/// <summary>
	/// Bind type codes that the parameter collection compares against an internal parameter's
	/// BindType to find its LOB parameters.
	/// </summary>
	internal sealed class OracleTypeCodes
	{
		internal const byte CLOB = (byte)OracleBindType.esq_bind_ansi_clob;
		internal const byte BLOB = (byte)OracleBindType.esq_bind_ansi_blob;
	}
}
