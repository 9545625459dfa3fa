// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectIdentifierConverter:
// a string identifier is split into parts and unformatted, parts are formatted and joined with ".".
using System;

namespace Microsoft.VisualStudio.Data
{
	public class DataObjectIdentifierConverter
	{
		public object[] ConvertToArray(string typeName, string identifier)
		{
			string[] parts = SplitIntoParts(typeName, identifier);
			object[] result = new object[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = UnformatPart(typeName, parts[i]);
			}
			return result;
		}

		public string ConvertToString(string typeName, object[] identifier, bool withQuotes)
		{
			string[] parts = new string[identifier.Length];
			for (int i = 0; i < identifier.Length; i++)
			{
				parts[i] = FormatPart(typeName, identifier[i], withQuotes);
			}
			return String.Join(".", parts);
		}

		protected virtual string[] SplitIntoParts(string typeName, string identifier)
		{
			return identifier.Split('.');
		}

		protected virtual object UnformatPart(string typeName, string identifierPart)
		{
			return identifierPart;
		}

		protected virtual string FormatPart(string typeName, object identifierPart, bool withQuotes)
		{
			return identifierPart as string;
		}
	}
}
