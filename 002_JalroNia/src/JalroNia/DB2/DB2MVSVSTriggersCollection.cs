/// Data Provider For IBM DB2
///
/// DB2MVSVSTriggersCollection
///

namespace JalroNia.DB2
{
    internal class DB2MVSVSTriggersCollection : DB2VSTriggersCollection
    {
	internal DB2MVSVSTriggersCollection()
	{
	    MaxColumnLength = 18;
	}

	protected override string CommandText
	{
	    get
	    {
		// Each code column is spelled out in words. TRIGTIME A and B become AFTER and BEFORE;
		// TRIGEVENT I, D and U become INSERT, DELETE and UPDATE; GRANULARITY S and R become
		// STATEMENT and ROW. None of these CASEs has an ELSE, so any other code comes back as
		// NULL. Every trigger is read, since the base text has no WHERE.
		string commandText =	"SELECT" +
		"    TR.TBOWNER   AS \"Schema\"," +
		"    TR.TBNAME    AS \"Table\"," +
		"    TR.SCHEMA    AS \"TriggerSchema\"," +
		"    TR.NAME      AS \"Name\"," +
		"    CAST(" +
		"        CASE TR.TRIGTIME" +
		"          WHEN 'A' THEN 'AFTER'" +
		"          WHEN 'B' THEN 'BEFORE'" +
		"        END" +
		"      AS VARCHAR(128)) AS \"TriggerTime\"," +
		"    CAST(" +
		"        CASE TR.TRIGEVENT" +
		"          WHEN 'I' THEN 'INSERT'" +
		"          WHEN 'D' THEN 'DELETE'" +
		"          WHEN 'U' THEN 'UPDATE'" +
		"        END" +
		"      AS VARCHAR(128)) AS \"TriggerEvent\"," +
		"    CAST(" +
		"        CASE TR.GRANULARITY" +
		"          WHEN 'S' THEN 'STATEMENT'" +
		"          WHEN 'R' THEN 'ROW'" +
		"        END" +
		"      AS VARCHAR(128)) AS \"Granularity\"" +
		"  FROM" +
		"    SYSIBM.SYSTRIGGERS TR " ;

		commandText = BuildWithSelect(commandText);
		commandText += BuildWhereClause();
		// Sorted by the table's Schema, then Table, then the trigger Name, skipping TriggerSchema.
		commandText += BuildOrderBy(new int[] { 0, 1, 3 });
		commandText += "FOR READ ONLY WITH UR ";

		return commandText;	
	      }
	  }
    }
}
