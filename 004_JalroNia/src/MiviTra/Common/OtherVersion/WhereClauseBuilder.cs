using MiviTra.Parser;
namespace MiviTra.Common
{
    internal class WhereClauseBuilder
    {
        internal const string RevisionTag = "$Revision:   1.10.4.0  $";
        internal const int KindNone = 0;
        internal const int KindSingle = 1;
        internal const int KindMultiple = 2;

        /// <summary>
        /// Returns the builder to its initial state so that it can be reused for another request.
        /// -1 marks that no row is selected.
        /// </summary>
        internal virtual void Reset()
        {
            schemaName = null;
            this.restriction = null;
            this.RowIndex = -1;
        }

        /// <summary>
        /// The base builders return null, meaning no restriction text. Subclasses override the
        /// kinds they support.
        /// </summary>
        internal virtual string BuildTableClause(TableSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildViewClause(ViewSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildIndexClause(IndexSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildColumnClause(DefaultParser ax)
        {
            return null;
        }

        /// <summary>
        /// The argument is ignored in the base class, so every kind allows at most two
        /// restrictions.
        /// </summary>
        internal virtual int GetMaxRestrictions(int ax)
        {
            return 2;
        }

        /// <summary>
        /// Each entry is written as its name, followed by a space and the qualifier when the
        /// qualifier is not null, and entries are joined with ", ". For example, entries (A, ASC)
        /// and (B, null) give "A ASC, B". An empty list gives an empty string.
        /// </summary>
        internal virtual string FormatRestrictionList(RestrictionList ax)
        {
            bool bc = true;
            bool bd;
            System.Text.StringBuilder be = new System.Text.StringBuilder("");
            while (true)
            {
                // MoveNext is called before each read, so the enumerator must be positioned before
                // the first entry when it is passed in. The enumerator is consumed, not reset.
                bd = ax.MoveNext();
                if (!bd)
                {
                    break;
                }
                string ba = ax.GetName();
                string bb = ax.GetQualifier();
                // The first flag keeps a separator from being written before the first entry.
                if (bc)
                {
                    bc = false;
                }
                else
                {
                    be.Append(", ");
                }
                be.Append(ba);
                if (bb != null)
                {
                    be.Append(" ");
                    be.Append(bb);
                }
            }
            return be.ToString();
        }

        internal virtual void AppendRestrictionValue(System.Text.StringBuilder ax, int ba)
        {
        }

        internal string SchemaName()
        {
            return schemaName;
        }

        internal string Restriction()
        {
            return this.restriction;
        }

        /// <summary>
        /// This exposes the same value as RowIndex, so it reads -1 after Reset.
        /// </summary>
        internal int _Deleted
        {
            get
            {
                return this.RowIndex;
            }
        }
        string schemaName;
        string restriction;
        internal int RowIndex = -1;
    }
}
