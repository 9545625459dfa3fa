/*
 * Holds a root SqlToken and a TokenTextReader that subclasses use to turn tokens into text; Value
 * reports the root token's type.
 */
using System.Data.Common;
using MiviTra.License;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using Formula.Parser;
using System.Reflection.Emit;
using System.Data.SqlTypes;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Resources;
namespace MiviTra.Common
{
	internal class ParseNodeWrapper
	{
		internal const string RevisionTag = "$Revision:   1.3.6.0  $";

		/// <summary>
		/// Root token types that can be compared with Value(); ParseNodeItem tests the literals
		/// 8209 and 8210, which equal NodeKind6 and NodeKind7.
		/// </summary>
		internal const int NodeKind1 = 8193;

		internal const int		NodeKind2				= 8194;

		internal const int		NodeKind3				= 8196;

		internal const int		NodeKind4				= 8200;

		internal const int		NodeKind5				= 8208;

		internal const int		NodeKind6				= 8209;

		internal const int		NodeKind7				= 8210;

		internal const int		NodeKind8				= 8212;

		internal const int		NodeKind9				= 8214;

		internal TokenTextReader converter;

		internal SqlToken rootNode;

		internal ParseNodeWrapper(SqlToken node)
		{
			rootNode = node;
			converter = new TokenTextReader();
		}

		[SpecialName]
		internal int Value()
		{
			return rootNode.TokenType();
		}
	}
}
