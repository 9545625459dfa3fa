/*
 * A tree node with an integer kind and optional text, linked by parent, first-child and
 * right-sibling references instead of a child list. Children form a singly linked chain that
 * starts at the parent's first child, so appending, finding a previous sibling and replacing a
 * range all walk that chain. The pre-order walkers move through the tree with GetFirstChild,
 * GetNextSibling and GetParent, and ReplaceChild asks SiblingOrderChecker where a range ends.
 */
using System;

namespace Sql.Parser
{
	/// <summary>
	/// This class describes a node in the internal tree structure.
	/// </summary>
	/// <version> 1.16.5.0 </version>
	internal class ParseNode
	{
		internal const string RevisionTag = "$Revision:   1.16.5.0  $";

		internal const int Code8192 = 8192;

		internal const int Code8193 = 8193;

		internal const int Code8194 = 8194;

		internal const int Code8196 = 8196;

		internal const int Code8200 = 8200;

		internal const int Code8208 = 8208;

		internal const int Code8209 = 8209;

		internal const int Code8210 = 8210;

		internal const int Code8212 = 8212;

		internal const int Code8214 = 8214;
		internal const int Code1001 = 1001;
		internal const int Code1002 = 1002;
		internal const int Code1003 = 1003;
		internal const int Code1004 = 1004;
		internal const int Code1005 = 1005;
		internal const int Code1006 = 1006;
		internal const int Code1007 = 1007;
		internal const int Code1008 = 1008;
		internal const int Code1009 = 1009;
		internal const int Code1010 = 1010;
		internal const int Code1011 = 1011;
		internal const int Code1012 = 1012;
		internal const int Code1013 = 1013;
		internal const int Code1014 = 1014;
		internal const int Code1015 = 1015;
		internal const int Code1016 = 1016;
		internal const int Code1018 = 1018;
		internal const int Code1019 = 1019;
		internal const int Code1020 = 1020;
		internal const int Code1021 = 1021;
		internal const int Code1022 = 1022;
		internal const int Code1023 = 1023;
		internal const int Code1024 = 1024;
		internal const int Code1035 = 1035;
		internal const int Code1036 = 1036;
		internal const int Code1037 = 1037;
		internal const int Code1038 = 1038;
		internal const int Code1039 = 1039;
		internal const int Code1040 = 1040;
		internal const int Code1041 = 1041;
		internal const int Code1042 = 1042;
		internal const int Code1043 = 1043;
		internal const int Code1044 = 1044;
		internal const int Code1045 = 1045;
		internal const int Code1046 = 1046;
		internal const int Code1047 = 1047;
		internal const int Code1048 = 1048;
		internal const int Code1049 = 1049;
		internal const int Code1050 = 1050;
		private int type;
		private string text;
		/// <summary>
		/// parent of this node.
		/// </summary>
		private ParseNode _Parent;
		/// <summary>
		/// right sibling of this node.
		/// </summary>
		private ParseNode _RightSibling;
		/// <summary>
		/// Head of the child chain; later children are reached through each one's _RightSibling.
		/// </summary>
		private ParseNode first;
		/// <summary>
		/// </summary>
		/// <param name="type"></param>
		internal ParseNode( int type )
		{
			this.type = type;
		}

		/// <summary>
		/// </summary>
		/// <param name="type"></param>
		/// <param name="txt"></param>
		internal ParseNode( int type, string txt )
		{
			this.type = type;
			text = txt;
		}

		internal int get_type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		internal string get_text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}
		internal ParseNode get_parent
		{
			get
			{
				return _Parent;
			}
			set
			{
				_Parent = value;
			}
		}

		internal void SetParent( ParseNode parent )
		{
			_Parent = parent;
		}

		internal ParseNode GetParent()
		{
			return _Parent;
		}

		internal bool MatchesText( string txt )
		{
			if( String.Compare( txt, text, true ) != 0 )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Appends child, plus any siblings already chained after it, at the end of the chain and
		/// points each of them at this parent; null is ignored. With children A, B, adding C whose
		/// sibling is D gives A, B, C, D.
		/// </summary>
		internal void AddChild( ParseNode child )
		{
			if( child != null )
			{
				child._Parent = this;
				if( first == null )
				{
					first = child;
				}
				else
				{
					ParseNode f2 = first;
					while( f2._RightSibling != null )
					{
						f2 = f2._RightSibling;
					}
					f2._RightSibling = child;
				}
				while( child._RightSibling != null )
				{
					child._RightSibling._Parent = this;
					child = child._RightSibling;
				}
			}
		}

		/// <summary>
		/// Replaces the link only; nodes formerly after this one drop out of the chain and no
		/// parent changes.
		/// </summary>
		internal void SetNextSibling( ParseNode sibling )
		{
			_RightSibling = sibling;
		}

		/// <summary>
		/// Links sibling after the last node of this chain and gives it this node's parent; nodes
		/// chained after sibling keep their own parents.
		/// </summary>
		internal void AppendSibling( ParseNode sibling )
		{
			if( sibling != null )
			{
				ParseNode f3 = this;
				while( f3._RightSibling != null )
				{
					f3 = f3._RightSibling;
				}
				f3._RightSibling = sibling;
				sibling._Parent = _Parent;
			}
		}

		internal ParseNode GetFirstChild()
		{
			return first;
		}

		internal ParseNode GetNextSibling()
		{
			return _RightSibling;
		}

		/// <summary>
		/// Scans from the parent's first child; the first child gets its parent back, and a node
		/// without a parent gets null.
		/// </summary>
		internal ParseNode GetPrevSibling()
		{
			ParseNode previous = null;
			if( _Parent != null )
			{
				for( ParseNode node = _Parent.first; node != this; node = node._RightSibling )
				{
					previous = node;
				}
				if( previous == null )
				{
					previous = _Parent;
				}
			}
			return previous;
		}

		/// <summary>
		/// Empties the chain and clears each former child's parent, leaving their sibling links as
		/// they were.
		/// </summary>
		internal void ClearChildren()
		{
			if( first != null )
			{
				ParseNode node = first;
				first = null;
				for( ; node != null; node = node._RightSibling )
				{
					node._Parent = null;
				}
			}
		}

		/// <summary>
		/// Sets the head without unlinking the old children; child must not be null.
		/// </summary>
		internal void SetFirstChild( ParseNode child )
		{
			first = child;
			child._Parent = this;
		}

		/// <summary>
		/// Replaces the siblings from X through Y with Z.
		/// </summary>
		internal void ReplaceChild( ParseNode X, ParseNode Y, ParseNode Z )
		{
			// X's parent must exist; Z goes in X's place, either as the new head or after X's
			// previous sibling.
			ParseNode mama = X.GetParent();
			ParseNode iggy;
			if( mama.first == X )
			{
				mama.first = Z;
				// Z takes X's parent.
				Z._Parent = mama;
			}
			else
			{
				iggy = mama.first;
				while( iggy._RightSibling != X )
				{
					iggy = iggy._RightSibling;
				}
				iggy._RightSibling = Z;
				Z._Parent = iggy._Parent;
			}
			// Advances from X until walk reports true for Y, then Z takes over that node's next
			// sibling, which cuts the range out of the chain.
			ParseNode pizza = X;
			while( !walk( pizza, Y ) )
			{
				pizza = pizza._RightSibling;
			}
			Z._RightSibling = pizza._RightSibling;
		}

		/// <summary>
		/// True at once for the same node; otherwise SiblingOrderChecker judges their order in the
		/// sibling chain.
		/// </summary>
		private bool walk( ParseNode source, ParseNode test )
		{
			if( source == test )
			{
				return true;
			}
			SiblingOrderChecker visitor = new SiblingOrderChecker();
			return visitor.walk( source, test );
		}
	}
}
