using JalroNia.Common;

namespace JalroNia.SQLServer {
    /// <summary>
    /// This class encapsulates certain SQLServer utility functions
    /// </summary>
    internal static class SQLServerUtility {

        internal const string footprint = "$Revision:   1.0  $";

        /// <summary>
        /// This gets the localized string from the SQLServerResource resource class
        /// </summary>
        /// <param name="stringTag">string tag</param>
        /// <returns>localized string</returns>
        internal static string GetLocalizedString(string stringTag) {
            // Provider strings are searched first, then common strings; an unknown tag is returned
            // as its own text.
            string localizedString = SQLServerStrings.ResourceManager.GetString(stringTag);
            if (localizedString == null) {
                localizedString = CommonStrings.ResourceManager.GetString(stringTag);
                if (localizedString == null) {
                    localizedString = stringTag;
                }
            }
            return localizedString;
        }
    }
}
