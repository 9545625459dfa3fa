using System;

namespace MiviTra.Parser
{
    /// <summary>
    /// Called for each node during a tree walk. Returning false tells the traverser to stop
    /// visiting.
    /// </summary>
    internal abstract class BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.7  $";

        internal abstract bool visit(BaseSQLTreeNode node, int level);
    }

    internal class BaseSQLEscapeProcessor : BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.4  $";

        private MiviTra.Common.CommonEscapeTranslator translator;
        private BaseSQLTreeNode escapeNode;
        private BaseSQLTreeNode whereNode;

        internal void processEscapes(BaseSQLTreeNode root, MiviTra.Common.CommonEscapeTranslator translator)
        {
            BaseSQLTreePostOrderTraverser searchTreeNodes = new BaseSQLTreePostOrderTraverser();

            this.translator = translator;
            searchTreeNodes.setVisitor(this);
            searchTreeNodes.traverse(root);
        }

        /// <summary>
        /// Escape node types carry bit 8192. The walk is post-order, so inner escapes are
        /// translated before the escapes that enclose them.
        /// </summary>
        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            if (node != null)
            {
                if ((node.Type & 8192) != 0)
                {
                    this.escapeNode = node;
                    this.translator.translateEscape(this.escapeNode, getWhereClause(this.escapeNode));
                    replaceEscape(this.translator.getTranslation(), this.translator.getNewWhere());
                }
            }

            return true;
        }

        private string getWhereClause(BaseSQLTreeNode node)
        {
            // Find and format where clause, if one was specified.  This is used
            // for the sole purpose to replace any "{} nodes" and then to be later
            // converted back to a 'string' by BaseSQLStringGenerator.generateSQL().

            if (node.Type != 8208)
            {
                // Presently, we only check to see if the 'old' where clause has a
                // '?' in it when processing a 'call' clause.  If we are not in a
                // 'call' clause, then no processing occurs.

                return "";
            }

            bool keepLooking = true;
            string result = null;

            this.whereNode = null;

            // It is possible to be called from within the where clause, in which case we
            // don't want to locate the *next* where clause, but instead locate the
            // where clause that contained this node.

            while(node != null && keepLooking != false)
            {
                node = node.getParent();
                if (node != null && node.Type == 1008)
                {
                    keepLooking = false;
                }
            }

            // BaseSQLStringGenerator.generateSQL() takes for granted that if the node that
            // gets translated is a WHERE node that it already passed the 'first one' and is
            // now in an 'after' state and therefore must traverse the right sibling.

            if (node != null)
            {
                node = node.getRightSibling();
                // The sibling after node 1008 may be missing. When it is not a WHERE node
                // (1009), that sibling is still used as the WHERE text.
                if (node != null && node.Type == 1009)
                {
                    keepLooking = false;
                }
            }

            if (node != null)
            {
                this.whereNode = node;
                BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
                result = stringGenerator.generateSQL(node, false);

                if (result.Length == 0)
                {
                    result = null;
                }
            }

            return result;
        }

        private void replaceEscape(string escapeTranslation, string newWhereClause)
        {
            if (escapeTranslation != null)
            {
                BaseSQLTreeNode translatedStatement = null;
                bool parseParameters = true;
                bool parseWhere = true;
                bool parseEscape = true;

                // A reparse is needed only when the translation introduces markers or parentheses.
                // Otherwise it becomes a single literal node.
                if (escapeTranslation.IndexOf('?') == -1)
                {
                    parseParameters = false;
                }

                if (escapeTranslation.IndexOf('(') == -1)
                {
                    parseEscape = false;
                }

                if (newWhereClause == null || newWhereClause.IndexOf('?') == -1)
                {
                    parseWhere = false;
                }

                BaseSQLParser sp = null;

                if (parseParameters || parseEscape || parseWhere)
                {
                    sp = new BaseSQLParser(this.translator, 1);
                    sp.setUp(null);
                }

                bool simpleToken = false;

                if (escapeTranslation.Equals(string.Empty))
                {
                    simpleToken = true;
                }
                else
                {
                    // The text is padded with spaces so that it cannot merge with neighbouring
                    // tokens. An empty result becomes a node of type 1020 instead.
                    escapeTranslation = " " + escapeTranslation + " ";
                    simpleToken = false;
                }

                // When only the WHERE clause contains '?', sp is created and used only for the
                // WHERE reparse below.
                if (parseParameters || parseEscape)
                {
                    translatedStatement = sp.parse(escapeTranslation, '\"');
                }
                else if (simpleToken)
                {
                    translatedStatement = new BaseSQLTreeNode(1020, escapeTranslation);
                }
                else
                    translatedStatement = new BaseSQLTreeNode(1016, escapeTranslation);

                this.escapeNode.removeChildren();
                this.escapeNode.setNextChild(translatedStatement);

                if (this.whereNode != null && newWhereClause != null)
                {
                    newWhereClause = " " + newWhereClause + " ";
                    if (parseWhere)
                    {
                        translatedStatement = sp.parse(newWhereClause, '\"');
                    }
                    else
                    {
                        translatedStatement = new BaseSQLTreeNode(1016, newWhereClause);
                    }
                    this.whereNode.removeChildren();
                    this.whereNode.setNextChild(translatedStatement);
                }
            }
        }
    }

    /// <summary>
    /// The FROM Specification is multiple objects: correlation variable name
    /// as well as one or more catalog/table/object/file names.  It is delimited
    /// by the FROM keyword.  For our purpose, Collections.ArrayList is more than sufficient.
    /// </summary>
    internal class BaseSQLFromSpecificationGenerator : BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.6  $";

        private int fromLevel;
        private System.Collections.ArrayList objectsInSpecification = null;

        internal void generate(BaseSQLTreeNode rootNode)
        {
            BaseSQLTreePreOrderTraverser searchTreeNodes = new BaseSQLTreePreOrderTraverser();

            this.fromLevel = 0;

            searchTreeNodes.setVisitor(this);

            searchTreeNodes.traverse(rootNode);
        }

        internal int getSpecificationObjectCount()
        {
            int count = 0;

            if (this.objectsInSpecification != null)
            {
                count = this.objectsInSpecification.Count;
            }

            return count;
        }

        internal System.String getSpecificationObject(int ordinal)
        {
            return (string) this.objectsInSpecification[ordinal];
        }

        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            bool continueVisiting = true;

            // Skips nodes of type 1020 and statement-terminator nodes beginning with ';'.
            if (node.Value != null &&
                node.Type != 1020 &&
                node.Value[0] != ';')
            {
                // SELECT xxx /* comment */ FROM ... /* comment */ WHERE

                // Comments are space delimited, which is the way we use the value of SPACE
                // nodes; therefore a comment comes back as a single node with a 'value' of
                // the comment text.

                if (node.equalsIgnoreCase("FROM"))
                {
                    if (this.objectsInSpecification == null)
                    {
                        this.objectsInSpecification = new System.Collections.ArrayList();
                        this.fromLevel = level;
                    }
                    else
                    {
                        // A second FROM, as in a subquery or union, discards the list and ends the
                        // walk. getSingleTableFromSpecification then reports nothing.
                        this.objectsInSpecification = null;
                        continueVisiting = false;
                    }
                }
                else if (this.objectsInSpecification != null)
                {
                    // Collection ends at the first node that is no deeper than the FROM keyword
                    // itself, such as WHERE or ORDER BY.
                    if (level <= this.fromLevel)
                    {
                        continueVisiting = false;
                    }
                    else
                    {
                        this.objectsInSpecification.Add(node.Value);
                    }
                }
            }

            return continueVisiting;
        }
    }

    /// <summary>Base list manipulator.</summary>
    internal class BaseSQLListManipulator : BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.9  $";

        /// <summary>
        /// A flat list of pairs: an int element index followed by one node of that element. The
        /// readers step two entries at a time.
        /// </summary>
        protected System.Collections.ArrayList listElements;

        internal BaseSQLListManipulator()
        {
            this.listElements = new System.Collections.ArrayList();
        }

        internal System.Collections.ArrayList getElement(int index)
        {
            System.Collections.ArrayList result = new System.Collections.ArrayList();

            int size = this.listElements.Count;

            for (int i = 0; i < size; i++)
            {
                int key = (int) this.listElements[i];
                i++;
                BaseSQLTreeNode value = (BaseSQLTreeNode) this.listElements[i];

                if (key == index)
                {
                    result.Add(value.Value);
                }
            }

            if (result.Count == 0)
            {
                result = null;
            }

            return result;
        }

        internal System.Collections.ArrayList getElementNodes(int index)
        {
            System.Collections.ArrayList result = null;
            int size = this.listElements.Count;
            result = new System.Collections.ArrayList();

            for (int i = 0; i < size; i++)
            {
                int key = (int) this.listElements[i];
                i++;
                BaseSQLTreeNode value = (BaseSQLTreeNode) this.listElements[i];

                if (key == index)
                {
                    result.Add(value);
                }
            }

            if (result.Count == 0)
            {
                result = null;
            }

            return result;
        }

        internal void setElement(int index, string newValue)
        {
            BaseSQLTreeNode element = null;
            BaseSQLTreeNode firstChild = null;
            int size = this.listElements.Count;

            for (int i = 0; i < size; i++)
            {
                int key = (int) this.listElements[i];
                i++;
                BaseSQLTreeNode value = (BaseSQLTreeNode) this.listElements[i];

                if (key == index)
                {
                    // The replacement covers everything from the first non-blank node of the
                    // element through its last node, so leading whitespace is kept.
                    if (firstChild == null && value.Value.Trim().Length != 0)
                    {
                        firstChild = value;
                    }

                    element = value;
                }
            }

            if (element != null)
            {
                if (firstChild == null)
                {
                    firstChild = element;
                }

                BaseSQLParser sp = new BaseSQLParser();

                sp.setUp(null);

                BaseSQLTreeNode newTokens = sp.parse(newValue, '\"');

                firstChild.getParent().replaceRange(firstChild, element, newTokens);
            }
        }

        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            return true;
        }
    }
}
