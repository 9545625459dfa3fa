using System;
using System.Data;
using JalroNia.DB2.DRDA;
using Sql.Parser;

namespace JalroNia.DB2
{
    /// <summary>
    /// Holds one statement's target, its bound parameters and its result. The target is either a
    /// ParseListener or a DB2StoredProcedureInfo.
    /// </summary>
    internal sealed class CommandSource
    {
        internal readonly DB2Parameter[] boundParameters;
        internal object commandTarget;
        internal ErrorContext sessionContext;
        internal bool resultFlag;
        internal int resultCount;
        internal Exception failure;
        internal bool succeeded;
        internal ParseListener Parser
        {
            get
            {
                // This returns null when the target is a DB2StoredProcedureInfo; SpInfo below does the
                // reverse.
                return commandTarget as ParseListener;
            }
            set
            {
                commandTarget = value;
            }
        }
        internal DB2StoredProcedureInfo SpInfo
        {
            get
            {
                return commandTarget as DB2StoredProcedureInfo;
            }
            set
            {
                commandTarget = value;
            }
        }
        internal bool HasParameters
        {
            get
            {
                return boundParameters != null && boundParameters.Length > 0;
            }
        }
        internal bool isActive = true;
        internal int lastIndex = -1;

        internal CommandSource(object o, DB2Parameter[] p)
        {
            this.commandTarget = o;
            this.boundParameters = p;
        }

        internal CommandSource(string sql, DB2Parameter[] p)
        {
            // The target is built from the text together with the parameters, with the type always
            // Text.
            commandTarget = DB2Command.CreateCommandTarget(sql, CommandType.Text, p);
            boundParameters = p;
        }
    }
}
