using System;
using System.Text;

using MiviTra.Parser;

namespace MiviTra.Common
{
	/// <summary summary="CommonEscape and its derived classes are common representations for
	/// escape clauses.">
	/// </summary>

	class CommonEscape
	{
		internal const string footprint = "$Revision:   1.3  $";

        internal const int TIME = 0x2001;
        internal const int DATE = 0x2002;
        internal const int TIMESTAMP = 0x2004;

		internal const int FUNCTION = 0x2008;
		internal const int OUTER_JOIN = 0x2010;
		internal const int CALL_PROCEDURE = 0x2011;
		internal const int CALL_FUNCTION = 0x2012;
		internal const int ESCAPE = 0x2014;

        internal const int EXTENSION = 0x2016;

		internal BaseSQLStringGenerator generator = null;

		internal BaseSQLTreeNode escapeRoot = null;

		internal CommonEscape(BaseSQLTreeNode escapeRoot)
		{
			this.escapeRoot = escapeRoot;
            generator = new BaseSQLStringGenerator ();
		}

		internal int EscapeType
		{
			get
			{
				return escapeRoot.Type;
			}
		}
	} // end CommonEscape class

	class CommonEscapeParameterList : CommonEscape
	{
		internal const string footprint = "$Revision:   1.2  $";

		internal BaseSQLTreeNode leftmostParameter = null;

		internal CommonEscapeParameterList(BaseSQLTreeNode escapeRoot)
            : base(escapeRoot)
		{
			// This virtual call runs while the base is still being constructed, before any derived
			// constructor body, so an override may only rely on escapeRoot, which CommonEscape has
			// already set. The base version leaves leftmostParameter null, so ParameterCount is 0
			// and getAllParameters returns an empty string.
			setLeftmostparameter();
		}

		internal int ParameterCount
		{
			get
			{
				// Only PARM siblings count; LIST separators between them are ignored.
				int count=0;
				for (BaseSQLTreeNode node = leftmostParameter;
					node != null;
					node = node.getRightSibling())
				{
					if (node.Type == ((int)ASTNode.PARM))
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary summary="When called with a parameterIndex it return the string representation of the corresponding parameter. Index starts at 1."/>
		public StringBuilder getParameter(int parameterIndex) 
		{
			// Counting is 1-based and skips non-PARM siblings, so an index of 0, a negative index
			// or one past the last parameter returns null.
			int count=0;
			for (BaseSQLTreeNode node = leftmostParameter; node != null; node = node.getRightSibling())
			{
				if (node.Type == (int)ASTNode.PARM)
				{
					count++;
					if (count == parameterIndex)
					{
                       return new StringBuilder (generateText(node)); 
					}
				}
			}
			return null;
		}

		/// <summary summary="Returns a string representation of all the parameters of the corresponding procedure call"/>
		public String getAllParameters()
		{
			StringBuilder allParameters = new StringBuilder ();

			// PARM nodes give their SQL text and LIST nodes give ", ", so siblings PARM, LIST,
			// PARM build "a, b". A parameter whose text is null appends nothing.
			for (BaseSQLTreeNode node = leftmostParameter; node != null; node =
					node.getRightSibling()) {
				if (node.Type == (int)ASTNode.PARM) {
                    allParameters.Append (generateText(node));
				} 
				else if (node.Type == (int)ASTNode.LIST) {
					allParameters.Append (", ");
				}
			}
			return allParameters.ToString();
		}

		internal virtual void setLeftmostparameter() {}

        private string generateText(BaseSQLTreeNode node)
        {
            string text = null;
            // Any generator exception is swallowed and reported as null text.
            try
            {
                text = this.generator.generateSQL(node, false);
            }
            catch (Exception unexpected)
            {
                text = null;
            }
            return text;
        }

	} // end CommonEscapeParameterList class

	class CommonCallEscape : CommonEscapeParameterList
	{
		internal const string footprint = "$Revision:   1.2  $";

		internal CommonCallEscape( BaseSQLTreeNode escapeRoot)
            : base(escapeRoot)
		{

		}

        internal StringBuilder ProcedureName
		{
			get
			{
				BaseSQLTreeNode procNode = escapeRoot.leftMostChild();
				// A procedure call skips two siblings to reach the name; any other type, including
				// CALL_FUNCTION, skips four.
				if (EscapeType == CommonEscape.CALL_PROCEDURE)
				{
                    // will point to the ?, assign =, or CALL keyword; proc name will follow
					procNode = procNode.getRightSibling();
                    procNode = procNode.getRightSibling();
				}
				else
				{
					procNode = procNode.getRightSibling();
					procNode = procNode.getRightSibling();
					procNode = procNode.getRightSibling();
					procNode = procNode.getRightSibling();
				}
                // Any exception from the generator yields null instead of a name.
                try
                {
                    return new StringBuilder (generator.generateSQL(procNode, false));
                }
                catch (Exception unexpected)
                {
                    return null;
                }
			}
		} // end property ProcedureName

	    /// <summary>
	    /// Walks from the clause's first child to the children of the parameter list node. It
	    /// assumes every sibling exists; a missing node makes a later step dereference null.
	    /// </summary>
	    internal override void setLeftmostparameter()
		{
			leftmostParameter = escapeRoot.leftMostChild();
			if (EscapeType == CALL_FUNCTION)
			{
				// move past RETVAL =, if this is a call function clause.
				leftmostParameter = leftmostParameter.getRightSibling();
				leftmostParameter = leftmostParameter.getRightSibling();
			}
			// move past CALL
			leftmostParameter = leftmostParameter.getRightSibling();
			// move past procname
			leftmostParameter = leftmostParameter.getRightSibling();
			// move past LPAREN
			leftmostParameter = leftmostParameter.getRightSibling();
			// parameter list node
			leftmostParameter = leftmostParameter.leftMostChild();
		}
	} // end CommonCallEscape derived class
} // end namespace MiviTra.Common
