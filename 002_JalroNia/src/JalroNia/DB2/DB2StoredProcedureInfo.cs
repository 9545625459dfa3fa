/*
 * Parses call text made of a name or dotted name, then a space, then comma-separated arguments,
 * into identifier parts and DB2Argument entries, and rebuilds a native CALL statement from them.
 * The constructor runs parseProcedureCall. When checkParameters is set, it rejects text with more
 * ? markers than totalParameters and appends ? arguments until the counts match.
 * FullProcedureName, ProcedureName and NativeProcedureCall are all derived from the two lists.
 * DB2Argument classifies an argument as a user parameter when its trimmed text starts with ?.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using MiviTra.Utility;
using JalroNia.DB2;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2
{
    internal enum DB2ArgumentType { EXPRESSION, USER_PARAMETER};
    /// <summary>
    /// Processes a stored procedure call. Identifes user parameters as "?".
    /// Reformats the procedure call using the true procedure name.
    /// </summary>
    /// 
    internal class DB2StoredProcedureInfo
    {
        internal const string footprint = "$Revision:   1.5  $";
        private StringCollection m_identifiers;
        private ArrayList m_arguments;
        /// <summary>
        /// RowSetSize is only stored and returned; parsing never touches it.
        /// </summary>
        private int m_rowsetsize = 0;

        internal int RowSetSize
        {
            get {return m_rowsetsize;}
            set {m_rowsetsize = value;}
        }

        internal StringCollection Identifiers { get { return m_identifiers; } }
               
        internal DB2StoredProcedureInfo(String cmdText, int totalParameters, bool checkParameters)
        {
            m_identifiers = new StringCollection();
            m_arguments = new ArrayList();

            parseProcedureCall(cmdText);
            // Example: text 'P ?' with totalParameters 3 has one marker, so two ? arguments are
            // appended, giving CALL P(?, ?, ?). The same text with totalParameters 0 throws
            // PARAMETER_COUNT_MISMATCH.
            if (checkParameters)
            {
                int parameterCount = ParameterCount;
                if (parameterCount > totalParameters)
                    throw DB2Exception.CreateReasonException(DB2ExceptionReason.PARAMETER_COUNT_MISMATCH, new string[0]);
                for (int i = parameterCount; i < totalParameters; i++)
                    addArgument("?");
            }
        }

        /// <summary>
        ///  Returns the fully qualified procedure name.
        /// </summary>
        internal String FullProcedureName
        {
            get
            {
                // Joins every identifier part with periods, exactly as parsed, keeping quotes and
                // case; parts A and B give A.B.
                StringBuilder sb = new StringBuilder();
                bool first = true;
                foreach (string iden in m_identifiers)
                {
                    if (!first)
                        sb.Append(".");
                    sb.Append(iden);
                    first = false;
                }
                return sb.ToString();
            }
        }

        /// <summary>
        ///  Returns the unqualified procedure name.
        /// </summary>
        internal String ProcedureName
        {
            get
            {
                // Uses only the last identifier part. A part starting with a double or single
                // quote loses the surrounding characters listed in DrdaConstants and keeps its
                // case. Any other part is upper-cased, so proc becomes PROC. Text with no
                // identifier makes the index -1 and throws.
                String procedureName = (String)m_identifiers[m_identifiers.Count-1];
                procedureName = procedureName.Trim();
                
                if (procedureName.StartsWith("\""))
                    procedureName = procedureName.Trim(DrdaConstants.QuoteChars);
                else if (procedureName.StartsWith("'"))
                    procedureName = procedureName.Trim(DrdaConstants.SingleQuoteChars);
                else 
                    procedureName = procedureName.ToUpper();

                return procedureName;
            }
        }

        /// <summary>
        /// Returns the native procedure call with the correct procedure name.
        /// </summary>
        internal String NativeProcedureCall
        {
            get 
            {
                // Arguments are rejoined with ', ' after their trim. For example, 'S.P ?,5' parses
                // to parts S and P and arguments ? and 5, giving CALL S.P(?, 5).
                StringBuilder sb = new StringBuilder();
                sb.Append("CALL ");
                sb.Append(FullProcedureName);
                sb.Append("(");
                bool first = true;
                foreach (DB2Argument argument in m_arguments)
                {
                    if (!first) 
                        sb.Append(", ");
                    sb.Append(argument.Text);
                    first = false;
                }
                sb.Append(")");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the number of user parameters (question marks).
        /// </summary>
        internal int ParameterCount
        {
            get
            {
                // Counts only USER_PARAMETER arguments, so 'P ?, 5, ?' gives 2 although there are
                // three arguments.
                int parameterCount = 0;
                foreach (DB2Argument argument in m_arguments)
                    if (argument.Type == DB2ArgumentType.USER_PARAMETER) 
                        parameterCount++;
                return parameterCount;
            }
        }

        internal int IdentifiersCount
        {
            get { return m_identifiers.Count; }
        }
        #region Private methods

        private void addIdentifier(String identifier)
        {
            m_identifiers.Add(identifier);
        }

        private void addArgument(String argumentText)
        {
            m_arguments.Add(new DB2Argument(argumentText));
        }

        private void parseProcedureCall(String cmdText)
        {
            int beginBuffer = 0;
            int indexArg, len;
            // This is a single pass over the text. Leading spaces are skipped, then characters
            // accumulate into an identifier until a '.' (another part follows) or a space
            // (arguments follow). After that, further spaces are skipped and arguments are split
            // on every comma. Quotes and parentheses get no special handling, so 'P(?)' stays one
            // identifier.
            ES state = ES.START;
            int bufferLen = 0;

            // Clearing both lists lets a repeated call start from scratch on the same instance.
            m_identifiers.Clear();
            m_arguments.Clear();

            len = cmdText.Length;
            for (indexArg = 0; indexArg < len; indexArg++)
            {
                char ch = cmdText[indexArg];

                switch (state)
                {
                    case ES.START:
                        if (ch == ' ')  // spaces are ignored during start state
                            continue;
                        beginBuffer = indexArg;
                        bufferLen = 1;
                        state = ES.IDEN;
                        break;
                    // The character right after a '.' always starts the next part, even if it is a
                    // space or another '.'.
                    case ES.IDEN_SEP:
                        // We already processed an identifier and we found a '.' so
                        // what follows is another identifier.
                        beginBuffer = indexArg;
                        bufferLen = 1;
                        state = ES.IDEN;
                        break;
                    case ES.IDEN:
                        if (ch == '.')
                        {
                            addIdentifier(cmdText.Substring(beginBuffer, bufferLen));
                            state = ES.IDEN_SEP;
                        }
                        else if (ch == ' ') 
                        {
                            // Only a space ends the name; a character such as '(' with no space
                            // before it stays in the identifier.
                            addIdentifier(cmdText.Substring(beginBuffer, bufferLen));
                            state = ES.IDEN_SPACE;
                        }
                        else
                            bufferLen++;

                        break;
                    case ES.IDEN_SPACE:
                        if (ch == ' ')  // spaces are ignored during start state
                            continue;
                        state = ES.ARGUMENT;
                        beginBuffer = indexArg;
                        bufferLen = 1;
                        break;
                    case ES.ARGUMENT:
                        // On a comma, the argument so far is stored. COMMA then restarts the
                        // buffer at the next character, so the comma never lands in argument text.
                        // A trailing comma adds no empty argument.
                        if (ch == ',') 
                        {
                            addArgument(cmdText.Substring(beginBuffer, bufferLen));
                            state = ES.COMMA;
                            beginBuffer = indexArg;
                            bufferLen = 1;
                        }
                        else
                            bufferLen++;
                        break;
                    case ES.COMMA:
                        state = ES.ARGUMENT;
                        beginBuffer = indexArg;
                        bufferLen = 1;
                        break;
                }
            }

            // Flushes the token that was still open at the end of the text. Ending in IDEN_SPACE,
            // IDEN_SEP or COMMA adds nothing.
            if (state == ES.IDEN)
                addIdentifier(cmdText.Substring(beginBuffer, bufferLen));
            else if (state == ES.ARGUMENT)
                addArgument(cmdText.Substring(beginBuffer, bufferLen));
        }

        #endregion

        #region Private enums
        private enum ES
        {
            START, END, IDEN_SEP, IDEN, IDEN_SPACE, ARGUMENT, COMMA
        }
        #endregion  // enums
    }

    internal class DB2Argument
    {
        private DB2ArgumentType m_argumentType;
        private String m_text;
        /// <summary>
        /// Defaults to Input; nothing in the parser changes it.
        /// </summary>
        private ParameterDirection m_direction = ParameterDirection.Input;
        internal DB2Argument(String text)
        {
            // Text is trimmed before the test, and only the first character is checked, so ' ?'
            // and '?x' both count as user parameters.
            m_text = text.Trim();
            if (m_text.StartsWith("?")) m_argumentType = DB2ArgumentType.USER_PARAMETER;
            else m_argumentType = DB2ArgumentType.EXPRESSION;
        }

        internal DB2ArgumentType Type { get { return m_argumentType; } }
        internal String Text { get { return m_text; } set { m_text = value; } }
        internal ParameterDirection Direction { get { return m_direction; } set { m_direction = value; } }
    }
}
