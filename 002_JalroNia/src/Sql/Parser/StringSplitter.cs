/*
 * Splits a string on separator characters once and enumerates only the non-empty pieces, so runs
 * of separators yield no blank words.
 */
using System;
using System.Collections;

namespace Sql.Parser
{
	/// <summary>
	/// This is a simple indexer for use with IEnumerable.
	/// </summary>
	/// <version> 1.8.5.0 </version>
	internal class StringSplitter : IEnumerable
	{
		internal const string RevisionTag = "$Revision:   1.8.5.0  $";

		private string[] _Parts;

		internal StringSplitter( string text, char[] separators )
		{
			_Parts = text.Split( separators );
		}

		public IEnumerator GetEnumerator()
		{
			return new SplitEnumerator( this );
		}

		private class SplitEnumerator : IEnumerator
		{
			private StringSplitter _Owner;
			/// <summary>
			/// Starts before the first piece, so Current is valid only after MoveNext returns true.
			/// </summary>
			private int _Index = -1;

			internal SplitEnumerator( StringSplitter owner )
			{
				this._Owner = owner;
			}

			/// <summary>
			/// Skips empty pieces: "a  b" split on spaces gives a, "", b, and only a and b are
			/// returned.
			/// </summary>
			public bool MoveNext()
			{
				while( _Index < _Owner._Parts.Length - 1 )
				{
					_Index++;
					if( !_Owner._Parts[ _Index ].Equals( "" ) )
					{
						return true;
					}
				}
				return false;
			}
			public void Reset()
			{
				_Index = -1;
			}
			public object Current
			{
				get
				{
					return _Owner._Parts[ _Index ];
				}
			}
		}
	}
}
