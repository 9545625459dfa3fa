using System.Data;

namespace JalroNia.DB2
{
// Description of one parameter of a stored procedure.
internal class ParameterInfo
{
    internal string ParameterName;
    internal DB2DbType DbType;
    internal bool IsNullable;
    internal byte Precision;
    internal byte Scale;
    internal int Size;
    /// <summary>
    /// Direction starts as Input, and the other fields start at their type defaults.
    /// </summary>
    internal ParameterDirection Direction = ParameterDirection.Input;

    internal ParameterInfo()
    {
    }
}

} // namespace JalroNia.DB2
