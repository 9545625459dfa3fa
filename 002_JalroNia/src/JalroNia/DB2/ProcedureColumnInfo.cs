using System.Data;

namespace JalroNia.DB2
{
    /// <summary>
    /// One parameter of a stored procedure as the server's catalog gives it: what
    /// DB2Command.DeriveProcedureParameters makes a DB2Parameter of.
    /// </summary>
    internal sealed class ProcedureColumnInfo
    {
        internal string Name;
        internal DB2DbType DbType;
        internal bool IsNullable;
        internal ParameterDirection Direction;
        internal byte Precision;
        internal byte Scale;
        internal int Size;
    }
}
