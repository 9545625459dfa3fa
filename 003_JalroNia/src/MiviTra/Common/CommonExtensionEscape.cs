/*
 * Reads the name and value of an extension escape from fixed positions in its parse tree: the
 * third and fourth children of the root. validateExtensionName accepts only ROWSETSIZE, compared
 * with the current culture and ignoring case.
 */
using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class CommonExtensionEscape : CommonEscape
    {
        internal const string footprint = "$Revision:   1.1  $";

        internal CommonExtensionEscape(BaseSQLTreeNode escapeRoot)
            :base (escapeRoot)
        {
        }
        internal static bool validateExtensionName(string name)
        {
            if (string.Compare(name, "ROWSETSIZE", true) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the Value of the root's third child as is; ExtensionValue below returns the
        /// fourth.
        /// </summary>
        internal string ExtensionName
        {
            get
            {
                BaseSQLTreeNode eNode = this.escapeRoot;
                eNode = this.escapeRoot.leftMostChild();   // Past escape token
                eNode = eNode.getRightSibling();           // Past 'x'.
                eNode = eNode.getRightSibling();           // Past Brace Token.
                return eNode.Value;
            }
        }
        internal string ExtensionValue
        {
            get
            {
                BaseSQLTreeNode eNode = this.escapeRoot;
                eNode = this.escapeRoot.leftMostChild();    // Past escape token
                eNode = eNode.getRightSibling();            // Past 'x'.
                eNode = eNode.getRightSibling();            // Past Brace Token.
                eNode = eNode.getRightSibling();            // Past leafName.
                return eNode.Value;
            }
        }

    }
}
