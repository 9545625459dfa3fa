/*
 * Records the inputs a command was prepared from (text, command type, behavior and the AddRowid
 * flag) together with values kept beside them: native SQL, the RowidAddedToSelectList flag and two
 * parsers. IsSameCommand lets a caller check a new request against those four inputs before
 * reusing the stored values.
 */
using System;

namespace JalroNia.Oracle
{
    using MiviTra.Parser;
    using MiviTra.Common;
    using System.Data;
    using System.Data.Common;


    class OraclePreparedInfo
    {
        #region Private Members

        bool m_addRowid;
        string m_commandText;
        CommandType m_commandType;
        CommandBehavior m_commandBehavior;
        string m_nativeSQL;
        bool m_rowidAddedToSelectList;
        BaseSQL m_parser;
        OracleProcedureParser m_procedureParser;

        #endregion

        #region Internal Methods and Properties

        internal bool AddRowid
        {
            get { return m_addRowid; }
            set { m_addRowid = value; }
        }

        internal string CommandText
        {
            get { return m_commandText; }
            set { m_commandText = value; }
        }

        internal CommandType CommandType
        {
            get { return m_commandType; }
            set { m_commandType = value; }
        }

        internal CommandBehavior CommandBehavior
        {
            get { return m_commandBehavior; }
            set { m_commandBehavior = value; }
        }

        internal string NativeSQL
        {
            get { return m_nativeSQL; }
            set { m_nativeSQL = value; }
        }

        internal bool RowidAddedToSelectList
        {
            get { return m_rowidAddedToSelectList; }
            set { m_rowidAddedToSelectList = value; }
        }

        internal BaseSQL Parser
        {
            get { return m_parser; }
            set { m_parser = value; }
        }

        internal OracleProcedureParser ProcedureParser
        {
            get { return m_procedureParser; }
            set { m_procedureParser = value; }
        }

        /// <summary>
        /// True only when all four inputs match; the static String.Equals treats two null texts as
        /// equal and compares ordinally, case-sensitive. NativeSQL, the parsers and
        /// RowidAddedToSelectList play no part.
        /// </summary>
        internal bool IsSameCommand(string commandText, CommandType commandType, CommandBehavior commandBehavior, bool addRowid)
        {
            bool result = true;

            if (!String.Equals(commandText, m_commandText) ||
                commandType != m_commandType ||
                commandBehavior != m_commandBehavior ||
                addRowid != m_addRowid)
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
