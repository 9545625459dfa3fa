using System;

namespace JalroNia.Oracle
{
  /// <summary>
  /// OracleTableNameParser
  /// Internal class that parses a given FROM clause
  /// and determines the table name used in the table.
  /// 
  /// NOTE: this class does NOT support nested queries
  ///       in the FROM clause.
  /// </summary>
  internal class OracleTableNameParser
  {
    /// <summary>
    /// Revision marker string; nothing in this class reads it.
    /// </summary>
    internal const String footprint = "$Revision:   1.6  $";

    /// <summary>
    /// States of the scanner in initialize. END stops the scan after the first identifier that is
    /// not followed by a dot.
    /// </summary>
    enum PS
    {
      START,        // start of state
      END,          // end of state
      IDEN_SEP,     // scanning identifier separator
      IDEN,         // scanning an unquoted identifier
      QUOTED_IDEN,  // scanning a quoted identifier
      QUOTED_IDEN_END,  // just finished scanning a quoted identifier
    };

    /// <summary>
    /// Stored by the constructor but not read anywhere in this class.
    /// </summary>
    OracleSession m_session;

    /// <summary>
    /// Set only when a second identifier arrives. It then takes the earlier name, so "A.B" gives
    /// schema A and table B.
    /// </summary>
    String        m_schemaName;
    String        m_tableName;
    
    /// <summary>
    /// Constructor
    /// </summary>
    internal OracleTableNameParser(OracleSession session)
		{
      m_session = session;
		}

    /// <summary>
    /// Initialize with this arg
    /// </summary>
    internal bool initialize(string fromClause)
    {
      // Scans the clause one character at a time. Identifiers separated by dots are collected, and
      // the scan stops at the first space after an unquoted name or at the first character after a
      // closing quote. For "scott.emp x" the table is EMP and the schema is SCOTT. The result is
      // always true, and the clause must not be null.
      PS state = PS.START;
      int length = fromClause.Length;
      int j;
      int idenStart = 0;
      int idenLength = 0;

      for (j = 0; j < length; j++)
      {
        char nextChar = fromClause[j];
        switch (state)
        {
          case PS.START:
          case PS.IDEN_SEP:
            // A double quote opens a quoted identifier, and the quote itself is counted in the
            // identifier.
            if (nextChar == '\"')
            {
              state = PS.QUOTED_IDEN;
            }
            else
            {
              state = PS.IDEN;
            }
            idenStart = j;
            idenLength = 1;
            break;

          // The first double quote seen here closes the identifier. The closing quote is counted
          // too, so the substring includes both quotes.
          case PS.QUOTED_IDEN:
            if (nextChar == '\"')
            {
              state = PS.QUOTED_IDEN_END;
            }
            idenLength ++;
            break;

          case PS.QUOTED_IDEN_END:
            // Runs one character after the closing quote, so the identifier is recorded no matter
            // what follows it.
            addIdentifier(fromClause.Substring(idenStart, idenLength));
            if (nextChar == '.')
            {
              state = PS.IDEN_SEP;
            }
            else
            {
              state = PS.END;
            }
            break;

          case PS.IDEN:
            if (nextChar == '.')
            {
              addIdentifier(fromClause.Substring(idenStart, idenLength));
              state = PS.IDEN_SEP;
            }
            else if (isWhiteSpace(nextChar))
            {
              addIdentifier(fromClause.Substring(idenStart, idenLength));
              state = PS.END;
            }
            else
            {
              idenLength ++;
            }
            break;
        }

        if (state == PS.END)  break;
      }

      // The clause ended while an identifier was still open, so that identifier is recorded here.
      // A quoted identifier with no closing quote is left unrecorded.
      if (state == PS.QUOTED_IDEN_END || state == PS.IDEN)
      {
        addIdentifier(fromClause.Substring(idenStart, idenLength));
      }
      
      return true;
    }

    internal String TableName
    {
      get
      {
        return m_tableName;
      }
    }

    internal String SchemaName
    {
      get
      {
        return m_schemaName;
      }
    }

    /// <summary>
    /// Space, tab, line feed, vertical tab, form feed and carriage return count as white space here.
    /// </summary>
    internal static bool isWhiteSpace(char c)
    {
      if (
           c == (char)0x20 // SP  
           || c == (char)0x09 // HT
           || c == (char)0x0A // LF
           || c == (char)0x0B // VT
           || c == (char)0x0C // FF
           || c == (char)0x0D // CR
          )
        return true;
      else
        return false;
    }

    /// <summary>
    /// A name in double quotes keeps its case and loses its quotes. Any other name is upper-cased
    /// with the invariant culture. The input "\"\"" is only two characters long, so it is upper-cased
    /// unchanged.
    /// </summary>
    internal static string normalizeIdentifier(string identifier)
    {
      string result;

      if (identifier.StartsWith("\"") && identifier.EndsWith("\"") && identifier.Length > 2)
      {
        result = identifier.Substring(1, identifier.Length - 2);
      }
      else
      {
        result = identifier.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      }
      
      return result;
    }

    /// <summary>
    /// Each new identifier becomes the table name, and the previous table name moves to the schema.
    /// With three parts "A.B.C", the schema ends up as B and the table as C.
    /// </summary>
    private void addIdentifier(String identifier)
    {
      String myIdentifier = normalizeIdentifier(identifier);

      if (m_tableName != null)    
      {
        m_schemaName = m_tableName;
      }
      m_tableName = myIdentifier;
    }
  }
}
