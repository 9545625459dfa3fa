using System;
using System.IO;
using MiviTra.License;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class LicenceTests
	{
		[Fact]
		public void RefusesAConnectionWithoutALicenceFile()
		{
			// Mono's registry is emulated: a folder of the test's own, with no licence location.
			string registry = Path.Combine(Path.GetTempPath(), "jalronia-common-tests-registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			Assert.False(File.Exists(Path.GetFullPath("JALRONIA.LIC")));

			TestSessionFactory factory = new TestSessionFactory();
			Assert.Throws<InvalidOperationException>(() => factory.GetSession(new object(), factory.GetConnectionOptions(""), false));
			TestPoolManager manager = new TestPoolManager();
			Assert.Throws<InvalidOperationException>(() => manager.GetConnection(new object(), manager.GetPoolOptions(""), false));
			Assert.Throws<InvalidOperationException>(() => LicenseManager.ValidateLicense("", LicenseManager.GetProductId(), LicProviderType.DB2));
			Assert.False(LicenseManager.IsLicenseValidated());
		}
	}
}
