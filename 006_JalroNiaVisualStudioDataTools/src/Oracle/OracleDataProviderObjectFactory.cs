using System;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// Our class factory.  Used to create and return instances of our managed objects.
	[GuidAttribute("B5DE5242-64AD-47ab-A276-B14409A938AF")]
    internal class OracleDataProviderObjectFactory : AdoDotNetProviderObjectFactory
    {
		public OracleDataProviderObjectFactory()
        {
            Trace.WriteLine("OracleDataProviderObjectFactory()");
        }
		
		// @doc EXTERNAL
		// @mfunc object | OracleDataProviderObjectFactory | CreateObject | | Create an object of the 
		// specified type. This method is overridden by the provider author to create and return any objects 
		// that must be customized for a provider. The parameter is as follows: The <c>objectType</c> 
		// parameter specifies the type of object to create.
		public override object CreateObject(System.Type objectType)
		{
            Trace.WriteLine(
                string.Format(CultureInfo.InvariantCulture, "OracleDataProviderObjectFactory::CreateObject({0})",
                    objectType.FullName));

            // Only these four services get Oracle-specific objects. Every other type falls back to
            // the base ADO.NET factory.
            if (objectType == typeof(DataConnectionSupport))
                return new OracleDataConnectionSupport();
            else if (objectType == typeof(DataConnectionUIControl))
                return new OracleDataConnectionUIControl();
            else if (objectType == typeof(DataConnectionProperties))
                return new OracleConnectionProperties();
            else if (objectType == typeof(DataConnectionPromptDialog))
                return new OracleDataConnectionPromptDialog();
			else
				return base.CreateObject(objectType);
		}
	}
}
