/*
 * Holds the statement state cached for one session: its session, DRDA request, schema table, SQL
 * text and cursor and statement names. OnAcquire stores the trace level it is given. OnRelease
 * clears a text request's command and, except under two isolation modes, finishes and detaches the
 * request.
 */
using System.Data;

using Database.Common;
using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
// Statement state kept for one session.
internal class SessionAdapter : StatementCacheEntry
{
    internal ConnectionSession Session;
    internal DrdaRequest Statement;
    internal DataTable SchemaTable;
    internal bool IsPendingResult;
    internal bool HasExecuted;
    internal string SqlText = string.Empty;
    internal string CursorName = string.Empty;
    internal string StatementName = string.Empty;
    internal CommonTraceLevel State = CommonTraceLevel.Level3;

    internal SessionAdapter(ConnectionSession session) : base(session)
    {
        this.Session = session;
    }

    internal override void OnAcquire(CommonTraceLevel state)
    {
        this.State = state;
    }

    internal override void OnRelease(CommonIsolationMode action)
    {
        // The command of a text request is cleared on every release, including the modes that keep
        // the request.
        DrdaTextRequest textRequest = this.Statement as DrdaTextRequest;
        if (textRequest != null)
        {
            ((DrdaRequest)textRequest).Command = null;
        }

        // Mode0 and Mode1 return here, leaving the request and its session link in place.
        switch (action)
        {
            case CommonIsolationMode.Mode0:
            case CommonIsolationMode.Mode1:
                return;
        }

        if (this.Statement != null)
        {
            // The request is finished with false, then unlinked from its session by passing null
            // before the reference is dropped.
            this.Statement.Finish(false);
            ((ReplyProcessor)this.Statement).AttachLink((ConnectionSession)null);
            this.Statement = null;
        }
    }
}

} // namespace JalroNia.DB2
