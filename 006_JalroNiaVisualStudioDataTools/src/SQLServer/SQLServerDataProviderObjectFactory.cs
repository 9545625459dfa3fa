/*
 * Creates provider objects by requested type. The connection support, UI control, connection
 * properties and prompt dialog types get SQL Server classes, and any other type goes to the
 * ADO.NET base factory. Construction and every request are written to the trace output.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Diagnostics;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    [Guid("BD85C54F-53C0-4584-8613-6D3B71E140C9")]
    class SQLServerDataProviderObjectFactory : AdoDotNetProviderObjectFactory
    {
        public SQLServerDataProviderObjectFactory()
        {
            System.Diagnostics.Trace.WriteLine("SQLServerDataProviderObjectFactory()");
        }

        // when DataObjectSupport, DataConnectionSupport, DataTableSupport or DataTableColumnSupport are requested by ADO.NET DslPackage, it invokes CreateObject()
        public override object CreateObject(Type objectType)
        {
            {
                CultureInfo invariantCI = CultureInfo.InvariantCulture;
                // Formatted with the invariant culture so the trace text does not depend on the
                // user's locale.
                Trace.WriteLine(string.Format(invariantCI, "SQLServerDataProviderObjectFactory::CreateObject({0})", objectType.FullName));
            }

            // The type check is exact, so a request for a derived type falls through to the base
            // factory.
            if (objectType == typeof(DataConnectionSupport))
                return new SQLServerDataConnectionSupport();

            if (objectType == typeof(DataConnectionUIControl))
                return new SQLServerDataConnectionUIControl();

            if (objectType == typeof(DataConnectionProperties))
                return new SQLServerConnectionProperties();

            if (objectType == typeof(DataConnectionPromptDialog))
                return new SQLServerDataConnectionPromptDialog();

            // Let the base factory handle other types
            return base.CreateObject(objectType);
        }
    }
}
