/*
 * Supplies DB2 data view definitions by passing the XML name to Common.Constants.FixUpDataView and
 * returning its stream.
 */
using System.IO;
using Microsoft.VisualStudio.Data;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2DataViewSupport : DataViewSupport
    {
        public DB2DataViewSupport()
            : base("JalroNia.VisualStudio.DataTools.DB2.DB2DataViewSupport", typeof(DB2DataObjectSupport).Assembly)
        {
        }

        public override Stream GetDataViews()
        {
            return Common.Constants.FixUpDataView("JalroNia.VisualStudio.DataTools.DB2.DB2DataViewSupport.xml");
        }
    }
}
