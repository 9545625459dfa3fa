/*
 * Holds the text of one argument and sorts it into a kind. Text that starts with "?" after
 * trimming becomes a user parameter, and any other text becomes an expression. A cursor number
 * gives a cursor parameter whose text is ":cv" plus that number. Name, data type, the
 * explicit-default flag and direction are set through properties after construction.
 */
using System;
using System.Data;

namespace JalroNia.Oracle
{
    /// <include file='doc\OracleArgument.uex' path='docs/doc[@for="OracleArgument"]/*' />
    internal class OracleArgument
    {
        internal const string footprint = "$Revision:   1.4  $";

        internal OracleArgument (string text)
        {
            // Text must not be null, because Trim would throw; surrounding blanks are removed
            // before the "?" test, so " ?x" counts as a user parameter.
            m_text = text.Trim();
            if (m_text.StartsWith("?"))
            {
                m_argumentType = OracleArgumentType.USER_PARAMETER;
            }
            else
            {
                m_argumentType = OracleArgumentType.EXPRESSION;
            }
        }

        internal OracleArgument (int cursorNumber, ParameterDirection cursorDirection)
        {
            // For example, cursor number 3 gives the text ":cv3".
            m_text = ":cv" + cursorNumber.ToString();
            m_argumentType = OracleArgumentType.CURSOR_PARAMETER;
            m_direction = cursorDirection;
        }

        internal OracleArgumentType Type
        {
            get {return m_argumentType;}
        }

        internal string Text
        {
            get {return m_text;}
            set {m_text = value;}
        }

        internal ParameterDirection Direction
        {
            get {return m_direction;}
            set {m_direction = value;}
        }

        internal string Name
        {
            get {return m_name;}
            set {m_name = value;}
        }

        internal bool ExplicitDefault
        {
            get {return m_explicitDefault;}
            set {m_explicitDefault = value;}
        }

        internal string DataType
        {
            get {return m_dataType;}
            set {m_dataType = value;}
        }
        
        private OracleArgumentType m_argumentType;
        private string m_text;
        private string m_name;
        private bool m_explicitDefault;
        private string m_dataType;
        /// <summary>
        /// Only the text constructor keeps this Input default; the cursor constructor replaces it
        /// with the direction it is given.
        /// </summary>
        private ParameterDirection m_direction = ParameterDirection.Input;
    }
}
