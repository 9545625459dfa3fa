/*
 * Localize looks a key up in the SQL Server strings, then the common strings, and returns the key
 * itself when neither has it.
 */
using System.Resources;

namespace JalroNia.SQLServer
{
	internal static class ResourceLookup
	{
		internal const string Footprint = "$Revision:   1.0.5.0  $";

		internal static string Localize(string name)
		{
			string s = SQLServerStrings.ResourceManager.GetString(name);

			if (s == null) {
				s = JalroNia.Common.CommonStrings.ResourceManager.GetString(name);

				if (s == null)
					s = name;
			}

			return s;
		}
	}
}
