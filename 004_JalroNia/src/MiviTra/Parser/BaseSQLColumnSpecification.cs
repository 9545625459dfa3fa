using System.Collections;
using System.Text;
namespace MiviTra.Parser
{
  /// <summary>packaging of a column specification that is used during the tables() fake prepare</summary>
  internal sealed class BaseSQLColumnSpecification
  {
    internal const string footprint = "$Revision:   1.2  $";
    // columnSpec will contain the text of a column specification as an ArrayList of strings
    // each element of the ArrayList will correspond to an individual BaseSQLTreeNode within the tree,
    // as white-space preserving parsing is used (e.g. not using the scanner skipWhite )
    internal BaseSQLColumnSpecification(ArrayList columnSpec, SQLDialect dialect)
    {
      this.columnSpec = columnSpec;
      m_dialect = dialect;
    }

    internal string getFullSpecification()
    {
      int      cSSeICount = columnSpec.Count;
      StringBuilder  temp = new StringBuilder(cSSeICount);
      for (int i = 0; i < cSSeICount; i++)
        temp.Append((string)columnSpec[i]);
      return temp.ToString();
    }

    /// <summary>
    /// False if the first part cannot start an identifier or any part starts with '(' or '*'; parts
    /// are tested by their first character only, so an empty part throws.
    /// </summary>
    internal bool isTableColumn()
    {
      for (int i = 0; i < columnSpec.Count; i++)
      {
        char first = ((string)columnSpec[i])[0];
        if (!BaseSQLScanner.isWhiteSpace(first))
        {
          if (i == 0 && !BaseSQLScanner.isValidFirstCharForIdentifierOrKeyword(m_dialect, first))
            return false;
          if (first == '(' || first == '*')
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// True only when the parts are whitespace and '*', so "t.*" and "count(*)" are false.
    /// </summary>
    internal bool isUnqualifiedStar()
    {
      bool returnVal = false;
      for (int i = 0; i < columnSpec.Count; i++)
      {
        char temp = ((string)columnSpec[i])[0];
      { 
        if (temp == '*')
        {
          returnVal = true;
        }
        else
          if ((temp == '(') || (!BaseSQLScanner.isWhiteSpace(temp))) //  ( is included for case column spec like  'min ( * )'  which is invalid anyway
          {
            return false;
          }
      }
      }
      return returnVal;
    }

    /// <summary>
    /// True when a '*' is present alongside some other non-whitespace part and no part starts with
    /// '('; example "t.*".
    /// </summary>
    internal bool isQualifiedStar()
    {
      bool returnVal = false;
      bool nonWhitespaceFound = false;
      for (int i = 0; i < columnSpec.Count; i++)
      {
        char temp = ((string)columnSpec[i])[0];
        if (temp == '*')
        {
          returnVal = true;
        }
        else
          if (temp == '(')
          {
            return false;
          }
          else
            if (BaseSQLScanner.isWhiteSpace(temp) == false)
            {
              nonWhitespaceFound = true;
            }
      }
      if (returnVal == true)
      {
        if (nonWhitespaceFound == true)
        {
          return true;
        }
      }
      return false;
    }

    // instance variables
    private ArrayList columnSpec;
    private SQLDialect m_dialect;
  }
}
