using System;
using System.Configuration;
using System.Net.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

// Every test here may change the one application configuration of the test host, so none run at
// once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORSAREL.Tests
{
	/// <summary>
	/// Points the settings the libraries read (app settings, connection strings, the SMTP port) at
	/// what a test started, by writing the test host's configuration file.
	/// </summary>
	internal static class AppConfig
	{
		private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		/// <summary>
		/// Under Mono, System.Web puts its own configuration system in place the first time it is
		/// used, and that one reads the configuration of the entry program (here the SDK's test
		/// host, not this test assembly). This lets System.Web do that at once and puts the
		/// ordinary one back, as a program of the site's own would have it.
		/// </summary>
		[ModuleInitializer]
		internal static void KeepClientConfiguration()
		{
			var field = typeof(ConfigurationManager).GetField("configSystem", Flags);
			object client = field?.GetValue(null);
			System.Web.HttpUtility.UrlEncode("a b");
			if (client != null)
				field.SetValue(null, client);
		}

		private static Configuration Open()
		{
			var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
			return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
		}

		private static void Save(Configuration cfg, string section)
		{
			cfg.Save(ConfigurationSaveMode.Modified);
			ConfigurationManager.RefreshSection(section);
			// Mono's RefreshSection keeps the configuration it read first; dropping it makes the
			// next read load the file again.
			object system = typeof(ConfigurationManager).GetField("configSystem", Flags)?.GetValue(null);
			system?.GetType().GetField("cfg", Flags)?.SetValue(system, null);
		}

		public static void SetAppSetting(string key, string value)
		{
			var cfg = Open();
			cfg.AppSettings.Settings.Remove(key);
			if (value != null)
				cfg.AppSettings.Settings.Add(key, value);
			Save(cfg, "appSettings");
		}

		public static void SetConnectionString(string name, string connectionString)
		{
			var cfg = Open();
			cfg.ConnectionStrings.ConnectionStrings.Remove(name);
			if (connectionString != null)
				cfg.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(name, connectionString));
			Save(cfg, "connectionStrings");
		}

		public static void SetSmtpPort(int port)
		{
			var cfg = Open();
			((SmtpSection)cfg.GetSection("system.net/mailSettings/smtp")).Network.Port = port;
			Save(cfg, "system.net/mailSettings/smtp");
		}
	}
}
