/*
 * Holds one static string-to-int map; it stays null until a caller assigns it.
 */
using System.Collections.Generic;

internal class NameIndexRegistry
{
    internal static Dictionary<string, int> NameToIndex;
}
