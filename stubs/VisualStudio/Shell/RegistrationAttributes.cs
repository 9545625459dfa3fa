// Stand-ins for Visual Studio's package registration attributes (Microsoft.VisualStudio.Shell),
// with the constructors and properties part 006 uses. They only describe the package.
using System;

namespace Microsoft.VisualStudio.Shell
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class InstalledProductRegistrationAttribute : Attribute
	{
		public InstalledProductRegistrationAttribute(bool useInterface, string productName, string productDetails, string productId)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProvideLoadKeyAttribute : Attribute
	{
		public ProvideLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, short resourceId)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProvideMenuResourceAttribute : Attribute
	{
		public ProvideMenuResourceAttribute(short resourceId, int version)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProvideToolboxItemsAttribute : Attribute
	{
		public ProvideToolboxItemsAttribute(int version)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ProvideServiceAttribute : Attribute
	{
		public ProvideServiceAttribute(Type serviceType)
		{
			ServiceType = serviceType;
		}

		public Type ServiceType { get; private set; }

		public string ServiceName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultRegistryRootAttribute : Attribute
	{
		public DefaultRegistryRootAttribute(string root)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PackageRegistrationAttribute : Attribute
	{
		public bool UseManagedResourcesOnly { get; set; }
	}
}
