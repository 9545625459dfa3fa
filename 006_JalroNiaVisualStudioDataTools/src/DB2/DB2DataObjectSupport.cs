/*
 * Supplies DB2 object support by passing the base class a fixed name and this assembly.
 */
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2DataObjectSupport : DataObjectSupport
    {
        public DB2DataObjectSupport()
            : base("JalroNia.VisualStudio.DataTools.DB2.DB2DataObjectSupport", typeof(DB2DataObjectSupport).Assembly)
        {
        }
    }
}
