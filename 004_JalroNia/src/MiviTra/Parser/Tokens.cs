using System;
using System.Collections;
using MiviTra.Common;

namespace MiviTra.Parser
{
	/// <summary>
	/// The Tokens class defines a constructor which takes as parameters:
	/// <list type="bullet">
	///		<item><i>source</i>, the string that will be scanned for tokens, and
	///			  <i>delimiters</i>, a string that contains all the delimiters.</item>
	/// </list>
	/// <i>Tokens</i> is a custom class defined or C# simply to return an enumerator when it is called.
	/// It encapsulates two private methods in the nested class <i>TokenEnumerator</i>:
	/// <list type="bullet">
	///		<item><code>MoveNext()</code> which seeks the next token in the source string</item>
	///		<item><code>Reset</code>, method that resets the token seeking</item>
	/// </list>
	/// </summary>
	///
	/// <version>	1.0 </version>
	internal class Tokens : System.Collections.IEnumerable
	{
        internal const String footprint = "$Revision:   1.8  $";
	    private string[] elements;
		internal Tokens(string source, char[] delimiters)
		{
			// Adjacent delimiters produce empty strings, which the enumerator skips.
			elements = source.Split(delimiters);
		}

		/// <summary>
		///	The overridden method inherited from the interface <i>IEnumerable</i>. This is not used specificaly
		/// in the code, but when an instance of <i>Tokens</i> is called, this method will be called too.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new TokenEnumerator(this);
		}
        private class TokenEnumerator : System.Collections.IEnumerator
		{
			private Tokens t;
			private int position = - 1;
	
			/// <summary> Constructs a nested save copy of the calling Tokens object.
			/// </summary>
			internal TokenEnumerator(Tokens t)
			{
				this.t = t;
			}

			/// <summary>
			/// <p>MoveNext is one of the methods required by <i>IEnumerable</i> interface.
			/// In this case, it is used just to make the verification whether the next existing position in the array is:
			/// <ol>
			///		<li>not the last one and</li>
			///		<li>the existing event is not an empty string, since when there are white spaces in a string,
			///			using <code>String.Split()</code>, white spaces are stored as empty strings.</li>
			///	</ol>
			///
			///	If the two conditions are met, the token seeker will move forward in the array.</p>
			///
			/// </summary>
			public bool MoveNext()
			{
			    while (position < t.elements.Length - 1)
				{
					position++;

					// Skipping empty strings makes runs of delimiters act as one separator.
					if (t.elements[position] != "")
						return true;
				}
				return false;
			}
			/// <summary>
			/// Method to implement reset for the token searcher.
			/// </summary>
			public void Reset()
			{
				position = - 1;
			}

			public object Current
			{
				get
				{
					// Valid only after MoveNext returns true; before that the index is -1 and
					// throws.
					return (t.elements[position]);
				}
			}
		}
	}
}
