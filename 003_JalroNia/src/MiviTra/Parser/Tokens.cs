/*
 * Splits a string on the given delimiter characters once, at construction, and enumerates the
 * pieces while skipping the empty ones that adjacent, leading or trailing delimiters produce. For
 * example, "a,,b," split on ',' yields "a" and then "b".
 */
namespace MiviTra.Parser
{
	using System;
	using System.Collections;

	using MiviTra.Common;

	internal class Tokens : IEnumerable 
	{
		internal const string footprint = "$Revision:   1.8  $";

		private string[] elements;

		internal Tokens (string source, char[] delimiters) 
		{
			elements = source.Split(delimiters);
		}   

		public IEnumerator GetEnumerator() 
		{
			return new TokenEnumerator(this);
		}

		private class TokenEnumerator : IEnumerator 
		{
			private int position = -1;
			private Tokens t;

			internal TokenEnumerator(Tokens t)
			{
				this.t = t;
			}

			public bool MoveNext() 
			{
				while (position < t.elements.Length - 1) 
				{
					position++;
					// ignore empty strings
					if (t.elements[position] != "")
						return true;
				}
				return false;
			}

			public void Reset() 
			{
				position = -1;
			}

			public object Current 
			{
				get 
				{
					// Reading this before the first MoveNext uses index -1 and throws.
					return t.elements[position];
				}
			}
		} // End TokenEnumerator Class

	}
}
