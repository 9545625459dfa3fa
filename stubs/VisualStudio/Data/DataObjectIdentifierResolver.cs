// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataObjectIdentifierResolver.
namespace Microsoft.VisualStudio.Data
{
	public class DataObjectIdentifierResolver
	{
		protected virtual object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier)
		{
			return partialIdentifier;
		}

		protected virtual object[] QuickContractIdentifier(string typeName, object[] fullIdentifier)
		{
			return fullIdentifier;
		}
	}
}
