/*
 * Holds the state of one batched statement: its parser object and parameters from AddCommand, the
 * package section token assigned by BuildBatch, and outcome fields read after execution.
 * ParserObject holds either a BaseSQL parse tree or a DB2StoredProcedureInfo; the typed properties
 * cast it with as, so IsProcedure, CommandText and ProcedureName all follow from which of the two
 * it is.
 */
namespace JalroNia.DB2
{
    using System;
    using System.Data.Common;

    using MiviTra.Parser;
    using JalroNia.DB2.DRDA;

    /// <summary>
    /// This object keeps track of command information during batching.
    /// </summary>
    sealed class DB2CommandInfo
    {
        internal readonly DB2Parameter[] Parameters;
        internal object ParserObject; // Holds onto a replaced parameters marker parse tree
        internal DRDAPkgNamCsn PackageConsistencyToken;
        internal bool ShouldFreeSection;
        internal int RowsAffected;
        internal int ExpectedSqlCACount;
        internal Exception Exception;
        internal bool UpdateAttempted;

        internal string CommandText 
        {
            get
            {
                // Procedures give their native call text; otherwise the parser formats the SQL. If
                // ParserObject is neither type, Parser is null and this throws
                // NullReferenceException.
                if (SpInfo != null)
                {
                    return SpInfo.NativeProcedureCall;
                }
                else 
                {
                    return Parser.getFormatted();
                }
            }
        }

        internal BaseSQL Parser 
        {
            get
            {
                return this.ParserObject as BaseSQL;
            }
            set
            {
                this.ParserObject = value;
            }
        }

        internal DB2StoredProcedureInfo SpInfo 
        {
            get
            {
                return this.ParserObject as DB2StoredProcedureInfo;
            }
            set
            {
                this.ParserObject = value;
            }
        }

        internal bool IsProcedure
        {
            get
            {
                return (SpInfo != null);
            }
        }

        internal string ProcedureName
        {
            get 
            {
                return SpInfo.FullProcedureName;
            }
        }

        internal bool HasParameters
        {
            get 
            {
                // False for both a null and an empty array.
                return (this.Parameters != null && this.Parameters.Length > 0);
            }
        }

        internal DB2CommandInfo(object parserObject, DB2Parameter[] parameters)
        {
            this.ParserObject = parserObject;
            this.Parameters = parameters;
        }
    }

} // end namespace
