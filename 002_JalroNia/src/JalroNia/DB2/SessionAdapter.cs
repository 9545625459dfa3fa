using System.Data;

using Database.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
// Statement state kept for one session.
internal class SessionAdapter : ConnectionHandler
{
    internal ConnectionSession Session;
    internal DrdaRequest Statement;
    internal DataTable SchemaTable;
    internal bool IsPendingResult;
    internal bool HasExecuted;
    internal string SqlText = string.Empty;
    internal string CursorName = string.Empty;
    internal string StatementName = string.Empty;
    internal SessionStatus State = SessionStatus.d;

    internal SessionAdapter(ConnectionSession session) : base(session)
    {
        this.Session = session;
    }

    internal override void SetState(SessionStatus state)
    {
        this.State = state;
    }

    internal override void Release(CloseAction action)
    {
        DrdaTextRequest textRequest = this.Statement as DrdaTextRequest;
        if (textRequest != null)
        {
            ((DrdaRequest)textRequest).Command = null;
        }

        switch (action)
        {
            case CloseAction.a:
            case CloseAction.b:
                return;
        }

        if (this.Statement != null)
        {
            this.Statement.Finish(false);
            ((ReplyProcessor)this.Statement).a((ConnectionSession)null);
            this.Statement = null;
        }
    }
}

} // namespace JalroNia.DB2
