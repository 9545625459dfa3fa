/*
 * Walks the sibling list that starts at leftmostParameter. It treats nodes of type PARAM_MARKER as
 * parameters and COMMA nodes as separators, and renders parameters to SQL text through the
 * inherited generator. The constructor calls the virtual setLeftmostparameter, so a subclass
 * override runs before that subclass's own constructor body. The base version does nothing, which
 * leaves leftmostParameter null, ParameterCount zero, getParameter null and getAllParameters
 * empty.
 */
using System;
using System.Text;
using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class CommonEscapeParameterList :CommonEscape
    {
        internal const string footprint = "$Revision:   1.2  $"; 
        private const int PARAM_MARKER = 1024;
        private const int COMMA = 1019;
        internal BaseSQLTreeNode leftmostParameter;

        internal CommonEscapeParameterList(BaseSQLTreeNode escapeRoot)
            :base(escapeRoot)
        {
            this.setLeftmostparameter();
        }
        internal int ParameterCount
        {
            get
            {
                BaseSQLTreeNode bNode = this.leftmostParameter;
                int paramCount = 0;
                while (bNode != null)
                {
                    if (bNode.Type == PARAM_MARKER) paramCount++;
                    bNode = bNode.getRightSibling();
                }
                return paramCount;
            }
        }
        /// <summary>
        /// The index is 1-based: 1 returns the first parameter, while 0 or a number past the count
        /// returns null.
        /// </summary>
        public StringBuilder getParameter(int parameterIndex)
        {
            BaseSQLTreeNode bNode = this.leftmostParameter;
            int paramCount = 0;
            while (bNode != null)
            {
                if (bNode.Type == PARAM_MARKER)
                {
                    paramCount++;
                    if (paramCount == parameterIndex)
                    {
                        return new StringBuilder(this.generateText(bNode));
                    }
                }
                bNode = bNode.getRightSibling();
            }
            return null;
        }
        /// <summary>
        /// Other node types are skipped. A parameter whose generation fails contributes nothing,
        /// and each comma becomes ", ".
        /// </summary>
        public string getAllParameters()
        {
            StringBuilder sb = new StringBuilder();
            BaseSQLTreeNode bNode = this.leftmostParameter;
            while (bNode != null)
            {
                if (bNode.Type == PARAM_MARKER)
                {
                    sb.Append(this.generateText(bNode));
                }
                else
                {
                    if (bNode.Type == COMMA)
                      sb.Append(", ");
                }
                bNode = bNode.getRightSibling();
            }
            return sb.ToString();
        }
        internal virtual void setLeftmostparameter()
        {}
        /// <summary>
        /// Returns null when generation throws, so callers get a missing text instead of the
        /// exception.
        /// </summary>
        private string generateText(BaseSQLTreeNode node)
        {
            try
            {
                return this.generator.generateSQL(node, false);
            }
            catch(Exception )
            {
                return null;
            }
        }
    }
}
