/*
 * Lists the arguments of procedures and functions declared in packages, one row per argument, with
 * each procedure named as package.object. Only the first overload is kept, or the only member when
 * OVERLOAD is null. Ref cursor arguments and nested arguments (DATA_LEVEL other than 0) are
 * dropped. A nameless argument is reported as RETURN_VALUE, and an OUT argument at position 0 as
 * RETVAL.
 */
namespace JalroNia.Oracle
{
	// Parameters of procedures and functions in packages
	internal sealed class OracleVSPackageParametersCollection : OracleVSParametersBaseCollection
	{
		private const string c_sql =
			"SELECT * FROM ( SELECT " +
			"  ARG.OWNER PROCEDURE_SCHEMA, " +
			" ARG.PACKAGE_NAME || '.' || ARG.OBJECT_NAME PROCEDURE_NAME, " +
			" NVL(ARG.ARGUMENT_NAME, 'RETURN_VALUE') PARAMETER_NAME, " +
			" ARG.POSITION ORDINAL_POSITION, " +
			" DECODE(ARG.IN_OUT, 'OUT', DECODE(ARG.POSITION, 0, 'RETVAL', 'OUT'), ARG.IN_OUT) AS PARAMETER_TYPE, " +
			" ARG.DATA_TYPE, " +
			" ARG.DATA_LENGTH, " +
			" DECODE(ARG.DATA_TYPE, 'BINARY_DOUBLE', 15, 'BINARY_FLOAT', 7, 'FLOAT', 38, 'NUMBER', NVL(ARG.DATA_PRECISION, 38), 0) NUMERIC_PRECISION, " +
			" DECODE(ARG.DATA_TYPE, 'NUMBER', NVL(ARG.DATA_SCALE, 0), 'FLOAT', 127, 0) NUMERIC_SCALE" +
			" FROM ALL_ARGUMENTS ARG, ALL_OBJECTS OBJ" +
			" WHERE " +
			" ARG.OBJECT_ID = OBJ.OBJECT_ID AND " +
			" OBJ.OBJECT_TYPE = 'PACKAGE' AND " +
			" NVL(ARG.OVERLOAD, 1) = 1 AND " +
			" ARG.DATA_TYPE <> 'REF CURSOR' AND " +
			" ARG.DATA_LEVEL = 0 AND " +
			" ARG.DATA_TYPE IS NOT NULL) PROCEDURE_PARAMETERS" +
			" WHERE " +
			" PROCEDURE_SCHEMA = {0} AND " +
			" PROCEDURE_NAME = {1} AND " +
			" PARAMETER_NAME = {2}" +
			" ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME, ORDINAL_POSITION";

		internal OracleVSPackageParametersCollection()
		{
			// The base class fills the three placeholders of this text with the restrictions.
			m_sql = c_sql;
		}
	}
}
