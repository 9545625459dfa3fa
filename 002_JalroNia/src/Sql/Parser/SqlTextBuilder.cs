using System;
using System.Collections;
using System.Text;

namespace Sql.Parser
{
	/// <version> 1.10.5.0 </version>
	internal class SqlTextBuilder : ParserBase
	{
		internal const string RevisionTag = "$Revision:   1.10.5.0  $";

		private bool _PeekAtFirstWordOnly;

		private bool _IsAnsi;

		private StringBuilder _Sql;

		private OutputSink _Streamer;

		private Encoding _Encoding;

		private int _Position = -1;

		/// <summary>
		/// </summary>
		/// <param name="root"> The root of the parse tree </param>
		/// <param name="firstWordOnly"> when true, only the leading statement keyword is returned. </param>
		internal string RenderSql( ParseNode root, bool firstWordOnly )
		{
			NodeVisitor visitor = new NodeVisitor();
			_PeekAtFirstWordOnly = firstWordOnly;
			_Sql = new StringBuilder();
			visitor.Attach( this );
			visitor.walk( root );
			if( firstWordOnly )
			{
				// Parentheses split too, so "select(" or "count(" yield the bare keyword.
				StringSplitter splitter = new StringSplitter( _Sql.ToString(), new char[] { ' ', '\t', '\n', '\r', '\f', '(' } );
				System.Collections.IEnumerator words = splitter.GetEnumerator();
				string word = "";
				if( words.MoveNext() )
				{
					word = ( string )words.Current;
					// Any word starting with SELECT, in any case, is reported as lowercase
					// "select".
					if( word.ToUpper().StartsWith( "SELECT" ) )
					{
						word = "select";
					}
					else if( word.ToUpper().StartsWith( "CREATE" ) && words.MoveNext() )
					{
						word = word + " " + ( string )words.Current;
					}
				}
				// Empty or whitespace-only text returns an empty string.
				return word;
			}
			return _Sql.ToString();
		}

		/// <summary>
		/// Sends output to the sink with the given encoding instead of building a string.
		/// </summary>
		public void RenderTo( ParseNode root, OutputSink b, Encoding encoding )
		{
			NodeVisitor visitor = new NodeVisitor();
			_Streamer = b;
			_Encoding = encoding;
			visitor.Attach( this );
			visitor.walk( root );
		}

		/// <summary>
		/// </summary>
		/// <param name="root"> The root of the parse tree </param>
		internal string RenderStatement( ParseNode root )
		{
			// The flag stays set on this instance after the call.
			_IsAnsi = true;
			return RenderSql( root, false );
		}

		/// <summary>
		/// Appends each node's text. With _IsAnsi the first WHERE clause is rendered as
		/// " where 0 = 1 " and its subtree left out; when only the first word is wanted, the walk
		/// stops at the first text other than whitespace, CREATE or "(".
		/// </summary>
		internal override bool Visit( ParseNode node, int depth )
		{
			string text = node.get_text;
			if( _IsAnsi && node.get_type == ParseNode.Code1009 && _Position == -1 )
			{
				Emit( " where 0 = 1 " );
				_Position = depth;
			}
			else
			{
				if( _Position >= depth )
				{
					_Position = -1;
				}
				if( _Position == -1 && text != null )
				{
					Emit( text );
				}
			}
			if( _PeekAtFirstWordOnly && text != null && node.get_type != ParseNode.Code1020
				&& !node.MatchesText( "create" ) && !node.MatchesText( "(" ) )
			{
				return false;
			}
			return true;
		}

		private void Emit( string text )
		{
			if( _Sql != null )
			{
				_Sql.Append( text );
			}
			else
			{
				_Streamer.Write( text, _Encoding );
			}
		}
	}
}
