using System.ComponentModel.Design;
using JalroNia.VisualStudio.DataTools.Common;
using JalroNia.VisualStudio.DataTools.DB2;
using JalroNia.VisualStudio.DataTools.Oracle;
using JalroNia.VisualStudio.DataTools.SQLServer;
using JalroNia.VisualStudio.DataTools.Sybase;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class PackageTests
	{
		/// <summary>
		/// Sited by the shell, the package publishes its four provider object factories, and each
		/// hands out its provider's connection support, page and prompt dialog.
		/// </summary>
		[Fact]
		public void PackageRegistersItsFourProviderFactories()
		{
			ServiceContainer shell = new ServiceContainer();
			shell.AddService(typeof(IServiceContainer), shell);
			new DataPackage().SetSite(shell);

			Assert.IsType<DB2DataConnectionSupport>(Factory<DB2DataProviderObjectFactory>(shell).CreateObject(typeof(DataConnectionSupport)));
			Assert.IsType<DB2DataConnectionUIControl>(Factory<DB2DataProviderObjectFactory>(shell).CreateObject(typeof(DataConnectionUIControl)));
			Assert.IsType<OracleDataConnectionPromptDialog>(Factory<OracleDataProviderObjectFactory>(shell).CreateObject(typeof(DataConnectionPromptDialog)));
			Assert.IsType<SQLServerDataConnectionPromptDialog>(Factory<SQLServerDataProviderObjectFactory>(shell).CreateObject(typeof(DataConnectionPromptDialog)));
			Assert.IsType<SybaseDataConnectionSupport>(Factory<SybaseDataProviderObjectFactory>(shell).CreateObject(typeof(DataConnectionSupport)));
		}

		static DataProviderObjectFactory Factory<T>(ServiceContainer shell)
		{
			object factory = shell.GetService(typeof(T));
			Assert.IsType<T>(factory);
			Assert.Same(factory, shell.GetService(typeof(T)));
			return (DataProviderObjectFactory)factory;
		}
	}
}
