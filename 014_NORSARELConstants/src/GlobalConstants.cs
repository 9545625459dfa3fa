/*
 * Holds shared static values: two integer IDs, both set to 1, and a list of eight domain names.
 */
using System.Collections.Generic;

namespace NORSAREL.Constants
{
    public static class GlobalConstants
    {
        public const int KCArchitecture_BuggerAllProjectID = 1;
        public const int KCArchitecture_BuggerAllUserID = 1;

        /// <summary>
        /// Readonly fixes only the reference; callers can still change the list's entries.
        /// </summary>
        public static readonly List<string> MyDomains = new List<string>
            {
                "sampledomain1",
                "sampledomain2",
                "sampledomain3",
                "sampledomain4",
                "sampledomain5",
                "sampledomain6",
                "sampledomain7",
                "sampledomain8",
            };
        
    }
}
