// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectIdentifierConverter.
namespace Microsoft.VisualStudio.Data
{
	public class DataObjectIdentifierConverter
	{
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
