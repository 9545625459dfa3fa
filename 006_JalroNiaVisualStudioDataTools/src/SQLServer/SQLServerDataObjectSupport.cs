/*
 * Gives the base object-support class a resource name and this class's assembly, which together
 * locate the SQL Server object support definition.
 */
using System.Reflection;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    class SQLServerDataObjectSupport : DataObjectSupport
    {
        public SQLServerDataObjectSupport()
            : base("JalroNia.VisualStudio.DataTools.SQLServer.SQLServerDataObjectSupport", typeof(SQLServerDataObjectSupport).Assembly)
        {
        }
    }
}
