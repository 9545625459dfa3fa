/*
 * Holds one prepared statement's text, cursor kind, id, active flag and use count for a
 * connection's statement cache. The cache is taken from the connection's Link at construction, and
 * ReturnToCache hands the statement back to it. Subclasses supply Close.
 */
namespace Database.Common
{
    /// <summary>
    /// Statement held in a connection's statement cache.
    /// </summary>
    internal abstract class CachedStatement
    {
        private CommonCursorKind cursorKind;
        private readonly StatementCache cache;
        protected string Text;
        private bool isActive;
        private int statementId;
        /// <summary>
        /// Read by StatementCache.CollectTopHits to rank the three most used statements.
        /// </summary>
        internal int UseCount;

        internal abstract void Close(CommonIsolationMode mode);

        internal CachedStatement(ConnectionBase connection)
        {
            cache = connection.Link;
        }

        internal string CommandText
        {
            get { return Text; }
            set { Text = value; }
        }

        internal bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        internal CommonCursorKind CursorKind
        {
            get { return cursorKind; }
            set { cursorKind = value; }
        }

        internal int StatementId
        {
            get { return statementId; }
            set { statementId = value; }
        }

        internal virtual void Touch(CommonTraceLevel level)
        {
        }

        internal void ReturnToCache()
        {
            cache.ReturnStatement(this);
        }

        /// <summary>
        /// A statement counts as empty until its text is set; subclasses may change this rule.
        /// </summary>
        internal virtual bool IsEmpty
        {
            get { return Text == null; }
        }
    }
}
