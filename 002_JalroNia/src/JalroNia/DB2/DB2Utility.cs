namespace JalroNia.DB2
{
	using System.Data;
	using System.Text;
	//
	// This class maintains a number of strings that are shared between
	// classes.
	//
	internal static class DB2Utility
	{
		internal const string footprint = "$Revision:   1.0  $";
		
		//
		// Get a localized string, first looking in the DB2 message file, and
		// then looking in the Common message file.  If we can't find it in either
		// place, we'll return the string tag.
		//
		internal static string GetLocalizedString(string stringTag)
		{
			// Try the DB2 messages first
			string localizedString = DB2Strings.ResourceManager.GetString(stringTag);
			
			if (localizedString == null)
			{
				// Try the Common string resource table
				localizedString = JalroNia.Common.CommonStrings.ResourceManager.GetString(stringTag);

				if (localizedString == null)
				{
					// Okay, just ... return the message tag
					localizedString = stringTag;
				}
			}

			return localizedString;
		}
	}
}
