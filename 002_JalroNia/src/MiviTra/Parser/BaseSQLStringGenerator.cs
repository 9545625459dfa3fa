/*
 * Rebuilds SQL text from a parse tree by walking it in pre-order, with this object as the visitor,
 * and appending each node's Value. visit decides for each node what to append and whether the walk
 * goes on. With findVerbOnly the walk stops early and only the leading verb is returned.
 * generateSQLWhereZeroEqualOne replaces the nodes under a type 0x3f1 node with " where 0 = 1 ".
 */
namespace MiviTra.Parser
{
    using MiviTra.Common;
    using System;
    using System.Text;

    internal class BaseSQLStringGenerator : BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.7  $";
        private bool findVerbOnly;
        /// <summary>
        /// -1 means no nodes are being dropped; otherwise it holds the level of the type 0x3f1 node
        /// whose deeper nodes are left out.
        /// </summary>
        private int skipUntilBackToLevel = -1;
        private bool whereZeroEqualOne;
        private StringBuilder SQL;

        internal string generateSQL(BaseSQLTreeNode root, bool findVerbOnly)
        {
            BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
            this.findVerbOnly = findVerbOnly;
            this.SQL = new StringBuilder();
            traverser.setVisitor(this);
            traverser.traverse(root);
            if (findVerbOnly)
            {
                char[] delimiters = new char[] { ' ' };
                Tokens tokens = new Tokens(this.SQL.ToString(), delimiters, 2);
                System.Collections.IEnumerator enumerator = tokens.GetEnumerator();
                enumerator.MoveNext();
                string verb = (string)enumerator.Current;
                // Any verb starting with SELECT becomes lowercase "select". A CREATE verb gets the
                // next token added, so "CREATE" and "TABLE" give "CREATE TABLE". Other verbs are
                // returned unchanged.
                if (verb.ToUpper().StartsWith("SELECT"))
                {
                    verb = "select";
                }
                else if (verb.ToUpper().StartsWith("CREATE"))
                {
                    if (enumerator.MoveNext())
                    {
                        verb = verb + " " + (string)enumerator.Current;
                    }
                }
                return verb;
            }
            return this.SQL.ToString();
        }

        internal string generateSQLWhereZeroEqualOne(BaseSQLTreeNode root)
        {
            this.whereZeroEqualOne = true;
            string result = this.generateSQL(root, false);
            this.whereZeroEqualOne = false;
            return result;
        }

        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            bool continueTraversal = true;
            if (this.whereZeroEqualOne)
            {
                // Only the first 0x3f1 node starts skipping. The first later node at its level or
                // shallower ends the skip and is itself written. For example, with 0x3f1 at level
                // 3, its level-4 nodes are dropped and the next level-3 node is appended.
                if ((node.Type == 0x3f1) && (this.skipUntilBackToLevel == -1))
                {
                    this.SQL.Append(" where 0 = 1 ");
                    this.skipUntilBackToLevel = level;
                }
                else
                {
                    if (this.skipUntilBackToLevel >= level)
                    {
                        this.skipUntilBackToLevel = -1;
                    }
                    if ((this.skipUntilBackToLevel == -1) && (node.Value != null))
                    {
                        this.SQL.Append(node.Value);
                    }
                }
            }
            else if (node.Value != null)
            {
                this.SQL.Append(node.Value);
            }
            // The walk stops after the first node with a Value, unless that node is type 0x3fc or
            // reads "create", so a CREATE statement goes on to its next word.
            if (((this.findVerbOnly && (node.Value != null)) && (node.Type != 0x3fc)) && !node.equalsIgnoreCase("create"))
            {
                continueTraversal = false;
            }
            return continueTraversal;
        }
    }
}
