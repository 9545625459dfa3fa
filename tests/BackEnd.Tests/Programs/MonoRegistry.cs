using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BackEnd.Tests.Programs
{
	/// <summary>
	/// Mono's emulated registry for the whole test run: one folder of its own (MONO_REGISTRY_PATH, one
	/// values.xml per key). Mono fixes the folder at the first registry use in a process, so it is set
	/// here, before any; the programs that the tests start get the same folder (ProgramRunner).
	/// </summary>
	static class MonoRegistry
	{
		public static readonly string Root = ProgramRunner.NewFolder();

		static MonoRegistry()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Root);
		}

		static string KeyFolder(string key)
		{
			return Path.Combine(new[] { Root, "LocalMachine" }.Concat(key.ToLowerInvariant().Split('\\')).ToArray());
		}

		public static void Set(string key, string name = null, string value = null)
		{
			string folder = KeyFolder(key);
			Directory.CreateDirectory(folder);
			if (name != null)
				new XElement("values", new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value)).Save(Path.Combine(folder, "values.xml"));
		}

		public static bool Exists(string key)
		{
			return Directory.Exists(KeyFolder(key));
		}

		/// <summary>The value, or null where the key or the value is absent.</summary>
		public static string Get(string key, string name)
		{
			string values = Path.Combine(KeyFolder(key), "values.xml");
			if (!File.Exists(values))
				return null;
			return XDocument.Load(values).Root.Elements("value").Where(v => (string)v.Attribute("name") == name).Select(v => v.Value).FirstOrDefault();
		}

		/// <summary>Removes the keys with everything under them, so the next test finds the registry as it was.</summary>
		public static void Delete(params string[] keys)
		{
			foreach (string key in keys.Where(Exists))
				Directory.Delete(KeyFolder(key), true);
		}
	}

	/// <summary>The test classes that use the registry share it, so they don't run in parallel.</summary>
	[CollectionDefinition(Name)]
	public class RegistryCollection
	{
		public const string Name = "Registry";
	}
}
