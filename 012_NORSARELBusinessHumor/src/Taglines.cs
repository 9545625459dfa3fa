/*
 * Returns a random line from a fixed tagline text file, reading the whole file again on every
 * call.
 */
using System;

namespace NORSAREL.Business.Humor
{
	public static class Taglines
	{
		public static string GetMessage()
		{
			return LoadFromFile();
		}

		private static string LoadFromFile()
		{
			var lines = System.IO.File.ReadAllLines(@"c:\NORSAREL\Business\Humor\Taglines.txt");
			return lines[new Random().Next(0, lines.Length)];
		}
	}
}
