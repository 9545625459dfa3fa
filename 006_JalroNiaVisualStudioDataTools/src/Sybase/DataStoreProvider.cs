/*
 * Supplies the Sybase parts of a Visual Studio data provider built on the ADO.NET provider
 * framework. The factory returns Sybase connection support, connection UI, properties and prompt
 * dialog objects for those service types, and passes other types to the base factory. The data
 * source information works out its quoting properties on request from a disable flag, the server
 * version and the quoted identifier pattern.
 */
using System;
using System.Globalization;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace JalroNia.VisualStudio.DataTools.Sybase {
	//
	// SybaseDataProviderObjectFactory
	//
	[Guid("3C59DEA2-CAE8-4a34-B65E-076F1FCA63F2")]
	internal class SybaseDataProviderObjectFactory : AdoDotNetProviderObjectFactory
	{
		public SybaseDataProviderObjectFactory()
		{
			Trace.WriteLine("SybaseDataProviderObjectFactory()");
		}

		public override object CreateObject(Type objectType)
		{
			Trace.WriteLine(string.Format(CultureInfo.InvariantCulture
				, "SybaseDataProviderObjectFactory::CreateObject({0})"
				, new object[] { objectType.FullName }
				));
			// Matching is by exact type equality, so a subclass of one of these types falls
			// through to the base factory.
			if (objectType == typeof(DataConnectionSupport))
				return new SybaseDataConnectionSupport();
			else if (objectType == typeof(DataConnectionUIControl))
				return new SybaseDataConnectionUIControl();
			else if (objectType == typeof(DataConnectionProperties))
				return new SybaseConnectionProperties();
			else if (objectType == typeof(DataConnectionPromptDialog))
				return new SybaseDataConnectionPromptDialog();
			else
				return base.CreateObject(objectType);
		}


	} // class SybaseDataProviderObjectFactory

	//
	// SybaseDataSourceInformation
	//
	internal class SybaseDataSourceInformation : Common.CommonDataSourceInformation
	{
		public SybaseDataSourceInformation(DataConnection connection) : base(connection)
		{
			// Properties given a value here are fixed; the three added without one are the names
			// RetrieveValue answers from current settings.
			AddProperty("IdentifierPartsStorageCase", "M");
			AddProperty("SupportsQuotedIdentifierParts");
			AddProperty("IdentifierOpenQuote");
			AddProperty("IdentifierCloseQuote");
			AddProperty("SchemaSeparator", ".");
			AddProperty("SchemaSupported", true);
			AddProperty("SchemaSupportedInDml", true);
		}

		protected override object RetrieveValue(string propertyName)
		{
			if(propertyName.Equals("IdentifierOpenQuote", StringComparison.InvariantCultureIgnoreCase) == true)
			{
				return this.GetQuote(true);
			}
			else if(propertyName.Equals("IdentifierCloseQuote", StringComparison.InvariantCultureIgnoreCase) == true)
			{
				return this.GetQuote(false);
			}
			else if(propertyName.Equals("SupportsQuotedIdentifierParts", StringComparison.InvariantCultureIgnoreCase) == true)
			{
				// Reports no quoting when the flag is set or no pattern exists, even on servers
				// that accept brackets.
				if (this.DisableQuotes == true)
				{
					return false;
				}

				if (String.IsNullOrEmpty(this.QuotedIdentifierPattern) == true)
				{
					return false;
				}
				return true;
			}

			return base.RetrieveValue(propertyName);
		}


		/// <summary>
		/// Checks run in order: disabled gives null, bracket-capable servers give [ or ], no
		/// pattern gives null, otherwise a double quote for both ends.
		/// </summary>
		private string GetQuote(bool open)
		{
			if (this.DisableQuotes == true)
			{
				return null;
			}

			if (this.SupportsBracketsAsQuotes == true)
			{
				if (open == true)
				{
					return "[";
				}
				else
				{
					return "]";
				}
			}

			if (String.IsNullOrEmpty(this.QuotedIdentifierPattern) == true)
			{
				return null;
			}

			return "\"";
		}

		internal bool DisableQuotes 
		{ 
			get 
			{ 
				// Reads the custom SybaseDisableQuotes setting, false when unset.
				return this.GetCustomBoolProperty("SybaseDisableQuotes", false); 
			} 
		}

		internal bool SupportsBracketsAsQuotes
		{ 
			get 
			{ 
				return StringComparer.InvariantCultureIgnoreCase.Compare(this.DataSourceProductVersionNormalized, "12.05.01.00") >= 0; 
			} 
		}
	
	} // class SybaseDataSourceInformation

	//
	// SybaseDataViewSupport
	//
	internal class SybaseDataViewSupport : DataViewSupport
	{
		public SybaseDataViewSupport() : 
			base("JalroNia.VisualStudio.DataTools.Sybase.SybaseDataViewSupport", typeof(SybaseDataObjectSupport).Assembly)
		{
		}

		public override System.IO.Stream GetDataViews()
		{
			return Common.Constants.FixUpDataView("JalroNia.VisualStudio.DataTools.Sybase.SybaseDataViewSupport.xml");
		}

	} // SybaseDataViewSupport	
}
