/*
 * Accumulates string tokens in order and answers by token count: the joined text, the first token,
 * the last token, or a table name picked by position.
 */
using System;
using System.Collections;

namespace Sql.Parser
{
	/// <version> 1.1.5.0 </version>
	internal sealed class TokenCollector
	{
		internal const string RevisionTag = "$Revision:   1.1.5.0  $";
		internal ArrayList tokens = new ArrayList();
		private int dotCount;
		internal string trailingText = "";

		internal void AddToken( string token )
		{
			if( String.Compare( token, ".", true ) == 0 )
			{
				dotCount++;
			}
			tokens.Add( token );
		}

		internal void SetTrailing( string text )
		{
			trailingText = text;
		}

		internal string GetTrailing()
		{
			return trailingText;
		}

		internal string GetFirstToken()
		{
			// Fewer than four tokens give an empty string.
			if( tokens.Count >= 4 )
			{
				return ( string )tokens[ 0 ];
			}
			return "";
		}

		/// <summary>
		/// Five tokens give the third one and three tokens give the first; any other count gives an
		/// empty string. For example, x . y . z gives y.
		/// </summary>
		internal string GetTableName()
		{
			int count = tokens.Count;
			if( count == 5 )
			{
				return ( string )tokens[ 2 ];
			}
			if( count == 3 )
			{
				return ( string )tokens[ 0 ];
			}
			return "";
		}

		/// <summary>
		/// Throws when no tokens have been added.
		/// </summary>
		internal string GetLastToken()
		{
			return ( string )tokens[ tokens.Count - 1 ];
		}

		internal string GetText()
		{
			int count = tokens.Count;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for( int i = 0; i < count; i++ )
			{
				sb.Append( ( string )tokens[ i ] );
			}
			return sb.ToString();
		}
	}
}
