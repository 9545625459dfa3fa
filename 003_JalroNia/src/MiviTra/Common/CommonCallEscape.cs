/*
 * Exposes two parts of a call escape's parse tree: the procedure name as generated SQL text, and
 * the first node inside the argument list for the inherited parameter walk. Both members find
 * their node by stepping a fixed number of right siblings from the root's leftmost child. The
 * function-call form needs two more steps than the procedure form.
 */
using System;
using System.Text;
using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class CommonCallEscape : CommonEscapeParameterList
    {
        internal const string footprint = "$Revision:   1.2  $"; 

        internal CommonCallEscape (BaseSQLTreeNode escapeRoot)
            :base (escapeRoot)
        {
        }
        /// <summary>
        /// Returns null when SQL generation for the name node throws. The else branch handles every
        /// escape type other than CALL_PROCEDURE and steps four siblings instead of two.
        /// </summary>
        internal StringBuilder ProcedureName
        {
            get
            {
                BaseSQLTreeNode pNode = escapeRoot.leftMostChild();
                if (EscapeType == CALL_PROCEDURE)
                {
                    pNode = pNode.getRightSibling();
                    pNode = pNode.getRightSibling();
                }
                else  //  functionCall
                {
                    pNode = pNode.getRightSibling();    // BRACE_OPEN
                    pNode = pNode.getRightSibling();    // '?'
                    pNode = pNode.getRightSibling();    // '='
                    pNode = pNode.getRightSibling();    // CALL Token.
                }
                try
                {
                    return new StringBuilder(this.generator.generateSQL(pNode, false));
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        /// <summary>
        /// Runs from the base constructor. Parameter lookups then start at the first child of the
        /// node right after the procedure name, in either call form.
        /// </summary>
        internal override void setLeftmostparameter()
        {
            this.leftmostParameter = this.escapeRoot.leftMostChild();
            if (EscapeType == CALL_FUNCTION)
            {
                this.leftmostParameter = this.leftmostParameter.getRightSibling();  // Past Brace_Open
                this.leftmostParameter = this.leftmostParameter.getRightSibling();  // Past '?'
            }

            this.leftmostParameter = this.leftmostParameter.getRightSibling();
            this.leftmostParameter = this.leftmostParameter.getRightSibling();
            this.leftmostParameter = this.leftmostParameter.getRightSibling();  // Past procedure name.
            this.leftmostParameter = this.leftmostParameter.leftMostChild();    // Into parameters.
        }
    }

}
