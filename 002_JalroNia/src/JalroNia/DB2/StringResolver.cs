/*
 * Resolves a message key through DB2Strings and then CommonStrings, both under the current UI
 * culture, and returns the key itself when neither holds an entry.
 */
using System.Resources;

namespace JalroNia.DB2 
{
/// <summary>
/// <para>Static Common Strings class</para>
/// $Revision$
/// </summary>
internal static class StringResolver
{ 
    internal const string SourceRevision = "$Revision:   1.0.6.0  $";

    internal static string ResolveString(string key)
    {
        string result = DB2Strings.ResourceManager.GetString(key);
        if (result == null)
        {
            result = JalroNia.Common.CommonStrings.ResourceManager.GetString(key);
            if (result == null)
                result = key;
        }
        return result;
    }
}
}
