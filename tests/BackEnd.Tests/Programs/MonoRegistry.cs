using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BackEnd.Tests.Programs
{
	/// <summary>Mono's emulated registry in a folder of the test's own (MONO_REGISTRY_PATH): one values.xml per key.</summary>
	static class MonoRegistry
	{
		static string KeyFolder(string root, string key)
		{
			return Path.Combine(new[] { root, "LocalMachine" }.Concat(key.ToLowerInvariant().Split('\\')).ToArray());
		}

		public static void Set(string root, string key, string name = null, string value = null)
		{
			string folder = KeyFolder(root, key);
			Directory.CreateDirectory(folder);
			if (name != null)
				new XElement("values", new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value)).Save(Path.Combine(folder, "values.xml"));
		}

		public static bool Exists(string root, string key)
		{
			return Directory.Exists(KeyFolder(root, key));
		}

		/// <summary>The value, or null where the key or the value is absent.</summary>
		public static string Get(string root, string key, string name)
		{
			string values = Path.Combine(KeyFolder(root, key), "values.xml");
			if (!File.Exists(values))
				return null;
			return XDocument.Load(values).Root.Elements("value").Where(v => (string)v.Attribute("name") == name).Select(v => v.Value).FirstOrDefault();
		}
	}
}
