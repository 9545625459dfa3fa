// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetConnectionProperties:
// the properties live in the connection string builder of the ADO.NET provider registered under
// the invariant name, so their types (an int Port, a bool Persist Security Info) are the provider's:
// a property the builder types (by its display name) is read through the builder's property.
using System;
using System.ComponentModel;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetConnectionProperties : DataConnectionProperties
	{
		public AdoDotNetConnectionProperties(string providerInvariantName)
		{
			ConnectionStringBuilder = DbProviderFactories.GetFactory(providerInvariantName).CreateConnectionStringBuilder();
		}

		public AdoDotNetConnectionProperties(string providerInvariantName, string connectionString)
			: this(providerInvariantName)
		{
			Parse(connectionString);
		}

		public DbConnectionStringBuilder ConnectionStringBuilder { get; private set; }

		public override object this[string propertyName]
		{
			get
			{
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(ConnectionStringBuilder.GetType()))
				{
					if (String.Equals(property.DisplayName.Replace(" ", ""), propertyName.Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
					{
						return property.GetValue(ConnectionStringBuilder);
					}
				}
				object value;
				return ConnectionStringBuilder.TryGetValue(propertyName, out value) ? value : null;
			}
			set
			{
				if (value == null)
				{
					ConnectionStringBuilder.Remove(propertyName);
				}
				else
				{
					ConnectionStringBuilder[propertyName] = value;
				}
				OnPropertyChanged(propertyName);
			}
		}

		public override void Parse(string connectionString)
		{
			ConnectionStringBuilder.ConnectionString = connectionString;
		}

		public override string ToFullString()
		{
			return ConnectionStringBuilder.ConnectionString;
		}
	}
}
