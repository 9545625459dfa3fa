/*
 * Holds two shared string-to-integer maps, declared without initializers and so null until
 * assigned.
 */
using System.Collections.Generic;

internal class LookupTables
{
	internal static Dictionary<string, int> TypeIds;
	internal static Dictionary<string, int> TypeAliases;
}
