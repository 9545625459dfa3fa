/*
 * Supplies the designer's data view definitions. The base class gets a resource name and the
 * assembly of SQLServerDataObjectSupport, and GetDataViews returns the stream that
 * Constants.FixUpDataView produces for the view XML resource.
 */
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    class SQLServerDataViewSupport : DataViewSupport
    {
        public SQLServerDataViewSupport()
            : base("JalroNia.VisualStudio.DataTools.SQLServer.SQLServerDataViewSupport", typeof(SQLServerDataObjectSupport).Assembly)
        {
        }

        public override Stream GetDataViews()
        {
            return Constants.FixUpDataView("JalroNia.VisualStudio.DataTools.SQLServer.SQLServerDataViewSupport.xml");
        }
    }
}
