/*
 * Walks a tree in pre-order and collects every node whose kind equals a code chosen from the
 * dialect options.
 */
using System.Collections;

namespace Sql.Parser
{
	/// <version> 1.4.5.0 </version>
	internal class ResultCodeChooser : ParserBase
	{
		internal const string RevisionTag = "$Revision:   1.4.5.0  $";
		private int _TypeName;
		private ArrayList _Items = new ArrayList();

		/// <summary>
		/// Transact-SQL is checked first, then DB2; any other dialect uses the default code.
		/// </summary>
		internal ResultCodeChooser( DialectOptions options )
		{
			if( ParseListener.IsTransactSql( options ) )
			{
				_TypeName = ParseNode.Code1049;
			}
			else if( ParseListener.IsDb2( options ) )
			{
				_TypeName = ParseNode.Code1050;
			}
			else
			{
				_TypeName = ParseNode.Code1018;
			}
		}

		/// <summary>
		/// The parameter markers of the chosen kind, in the order of the text.
		/// </summary>
		internal ArrayList GetParameterNodes( ParseNode root )
		{
			NodeVisitor walker = new NodeVisitor();
			walker.Attach( this );
			walker.walk( root );
			return _Items;
		}

		/// <summary>
		/// Always returns true so the walk continues; repeated calls append to the same list.
		/// </summary>
		internal override bool Visit( ParseNode node, int depth )
		{
			if( node.get_type == _TypeName )
			{
				_Items.Add( node );
			}
			return true;
		}

	}
}
