/*
 * Creates the DB2 provider's designer objects on request. CreateObject maps four types to their
 * DB2 classes: connection support, connection UI control, connection properties and prompt dialog.
 * Any other requested type goes to the ADO.NET base factory. Each request is written to the trace
 * output before it is resolved.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    /// <summary>
    /// Fixed GUID identifying this factory class to COM.
    /// </summary>
    [Guid("43754971-D5B1-40ee-8C44-BD9CD4BDA2D9")]
    internal class DB2DataProviderObjectFactory : AdoDotNetProviderObjectFactory
    {
        public DB2DataProviderObjectFactory()
            : base()
        {
            System.Diagnostics.Trace.WriteLine("DB2DataProviderObjectFactory()");
        }

        public override object CreateObject(Type objectType)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "DB2DataProviderObjectFactory::CreateObject({0})", objectType.FullName));
            // Only exact type matches are caught here; a subclass of one of these types falls
            // through to the base factory.
            if (objectType == typeof(DataConnectionSupport))
            {
                return new DB2DataConnectionSupport();
            }
            else if (objectType == typeof(DataConnectionUIControl))
            {
                return new DB2DataConnectionUIControl();
            }
            else if (objectType == typeof(DataConnectionProperties))
            {
                return new DB2ConnectionProperties();
            }
            else if (objectType == typeof(DataConnectionPromptDialog))
            {
                return new DB2DataConnectionPromptDialog();
            }
            else
            {
                return base.CreateObject(objectType);
            }
        }
    }
}
