namespace JalroNia.Oracle
{
	/// <summary>
	/// Character set form of a bind: the database character set or the national one.
	/// </summary>
	internal enum OracleCharSetForm
	{
		SQLCS_IMPLICIT = OracleUtility.DATABASE_CS_FORM,
		SQLCS_NCHAR = OracleUtility.NATIONAL_CS_FORM
	}
}
