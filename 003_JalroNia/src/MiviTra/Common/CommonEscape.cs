/*
 * Wraps the root node of a parsed escape sequence together with a BaseSQLStringGenerator, which
 * subclasses use to turn subtrees back into SQL text. EscapeType reads the root node's Type, which
 * is compared against the integer codes declared here.
 */
using System;
using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class CommonEscape
    {
        internal const string footprint = "$Revision:   1.3  $";
        internal const int TIME = 8193;
        internal const int DATE = 8194;
        internal const int TIMESTAMP = 8196;
        internal const int FUNCTION = 8200;
        internal const int OUTER_JOIN = 8208;
        internal const int CALL_PROCEDURE = 8209;
        internal const int CALL_FUNCTION = 8210;
        internal const int ESCAPE = 8212;
        internal const int EXTENSION = 8214;
        internal BaseSQLStringGenerator generator;
        internal BaseSQLTreeNode escapeRoot;
 
        internal CommonEscape(BaseSQLTreeNode escapeRoot)
        {
            this.escapeRoot = escapeRoot;
            this.generator = new BaseSQLStringGenerator(); 
        }
        internal int EscapeType
        {
            get { return this.escapeRoot.Type; }
        } 
    }
}
