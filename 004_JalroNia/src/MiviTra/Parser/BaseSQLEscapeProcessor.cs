using System;

namespace MiviTra.Parser
{
  /// <summary>
  /// This class is used to replace parsed SQL escapes with their textual translations obtained
  /// from a translator - e.g. ODBC escapes with their MSSQL equivalents. 
  /// 
  /// It uses the tree traversal pattern to visit every node in the parsed tree, and if the node is an escape node,
  /// obtain a suitable translation from the translator object.  Any WHERE clause associated with the escape is
  /// also supplied to the translator object, and the translator can modify this if he sees fit.
  /// </summary>
  internal class BaseSQLEscapeProcessor : BaseSQLTreeTraversalVisitor
  {
    internal const string footprint = "$Revision:   1.5  $";

    // type of the node whose right sibling may hold the WHERE expression
    private const int WHERE_PRECEDING_NODE_TYPE = 1008;

    internal BaseSQLEscapeProcessor(SQLDialect dialect)
    {
      m_dialect = dialect;
    }

    internal void processEscapes(BaseSQLTreeNode root, MiviTra.Common.CommonEscapeTranslator translator)
    {
      // post order, since we are using a visitor, we could use pre order and remove unwanted replaced escapes...
      BaseSQLTreePostOrderTraverser tr = new BaseSQLTreePostOrderTraverser();
      this.translator = translator;
      tr.setVisitor(this);
      tr.traverse(root);
    }

    internal override bool visit(BaseSQLTreeNode node, int level)
    {
      if (node != null)
      {
        // Bitwise test: any node type sharing a bit with the generic escape type is treated as an
        // escape.
        if ((node.Type & (BaseSQLTreeNode.SQL_GENERIC_ESCAPE_7P0)) != 0)
        {
          escapeNode = node;
          translator.translateEscape(escapeNode, getWhereClause(escapeNode));
          String translation = translator.getTranslation();
          String newWhereClause = translator.getNewWhere();
          replaceEscape(translation, newWhereClause);
        }
      }
      return true;
    }

    /** 
     * get the where clause - but remove the tree node - to be set back by caller
     */
    private String getWhereClause(BaseSQLTreeNode node)
    {
      // this for escape statements only - must exit if not from correct level
      if (node.Type != BaseSQLTreeNode.SQL_ODBC_ESCAPE_7P0)
      {
        return "";
      }

      // if in set clause of update statement
      // or -
      // if in the where clause of a select to get now result nodes, return null
      bool skippingZeroResults = true;
      String scannedWhereString = null; // null means no value => no where clause
      whereNode = null;

      // ignore nodes that are starting from the relevant level
      while (node != null && skippingZeroResults != false)
      {
        node = node.getParent(); // move up tree
        if(node != null)
        {
          if(node.Type == WHERE_PRECEDING_NODE_TYPE)
          {
            skippingZeroResults = false; // stop
          }
        }
      }

      if (node != null)
      {
        node = node.getRightSibling();

        // The right sibling of the matching ancestor is used only when it is a WHERE expression.
        if (node != null && node.Type == BaseSQLTreeNode.SQL_WHERE_EXP_7P0)
        {
          skippingZeroResults = false;
        }
        else
        {
          node = null;
        }
      }

      if (node != null)
      {
        whereNode = node; // thats the where clause node!
        BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
        scannedWhereString = generator.generateSQL(node, false);
        // Empty generated text is reported as null, meaning no WHERE clause.
        if (scannedWhereString.Length == 0) // actually there was nothing there
        {
          scannedWhereString = null;
        }
      } 
      return scannedWhereString;
    }

    /// <summary>
    /// replace a parsed ODBC escape with the parse tree result of supplying its textual representation to a parse
    /// and generate phase.  this will effectively replace ODBC escapes with the specific RDBMS syntax
    /// </summary>
    /// <param name="escapeTranslation">  textual escape representation</param>
    /// 
    private void replaceEscape(string escapeTranslation, String newWhereClause)
    {
      if (escapeTranslation != null)
      {
        BaseSQLTreeNode                newNode = null;
        BaseSQLParser parser = null;
        bool                           translationContainsParameters, translationContainsParenExpList, newWhereClauseContainsParameters;

        // parse if the translation has a parameter
        translationContainsParameters = true;
        if (!BaseSQL.containsParameterMarker(escapeTranslation, m_dialect))
        {
          translationContainsParameters = false;
        }

        // parse if the translation contains "("
        translationContainsParenExpList = true;
        if (escapeTranslation.IndexOf('(') == -1)
        {
          translationContainsParenExpList = false;
        }

        // parse if the newWhereClause has a parameter
        newWhereClauseContainsParameters = true;
        if (newWhereClause == null || !BaseSQL.containsParameterMarker(newWhereClause, m_dialect))
        {
          newWhereClauseContainsParameters = false;
        }

        if (translationContainsParameters || translationContainsParenExpList || newWhereClauseContainsParameters)
        {
          parser = new BaseSQLParser(translator, MiviTra.Parser.BaseSQL.PROCESS_PARAMS, false, m_dialect);
          parser.setUp(null);
        }

        bool empty;
        // An empty translation becomes an empty whitespace node, which removes the escape from
        // output.
        if (escapeTranslation == String.Empty)
        {
          empty = true;
        }
        else
        {
          // the escapeTranslation should always be space terminated
          escapeTranslation = " " + escapeTranslation + " ";
          empty = false;
        }

        // textual result from escape replacement
        // evaluate whether to parse it or just use a special node to transport it upwards
        if (translationContainsParameters || translationContainsParenExpList)
        {
          newNode = parser.parse(escapeTranslation, '"');
        }
        else if (empty == true)
        {
          newNode = new BaseSQLTreeNode(BaseSQLTreeNode.SQL_WHITESPACE_7P0, escapeTranslation);
        }
        else
        {
          newNode = new BaseSQLTreeNode(BaseSQLTreeNode.SQL_OPERATOR_7P0, escapeTranslation);
        }

        // replace the escape node with new node
        escapeNode.removeChildren();
        escapeNode.setNextChild(newNode);

        if (whereNode != null && newWhereClause != null)
        {
          // the newWhereClause should always be space terminated
          newWhereClause = " " + newWhereClause + " ";
          // parse if necessary
          if (newWhereClauseContainsParameters)
          {
            // parser is non-null here because newWhereClauseContainsParameters was part of the
            // condition that created it.
            newNode = parser.parse(newWhereClause, '"');
          }
          else
          {
            newNode = new BaseSQLTreeNode(BaseSQLTreeNode.SQL_OPERATOR_7P0, newWhereClause);
          }
          whereNode.removeChildren();
          whereNode.setNextChild(newNode);          
        }
      }
    }

    // instance variables .............................

    private MiviTra.Common.CommonEscapeTranslator translator;
    // object containing escape text fed in at constructor time
    private BaseSQLTreeNode escapeNode;

    private SQLDialect m_dialect;
    private BaseSQLTreeNode whereNode;
  }
}
