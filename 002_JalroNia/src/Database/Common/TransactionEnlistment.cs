namespace Database.Common
{
    using System;
    using System.Transactions;

    internal sealed class TransactionEnlistment : IEnlistmentNotification
    {
        internal const string RevisionTag = "$Revision:   1.0.2.0  $";

        internal JalroNia.DB2.ConnectionSession session;
        internal JalroNia.DB2.DB2Transaction db2Transaction;
        internal CommittableTransaction committableTransaction;

        // Joins the given transaction as a volatile resource.
        internal void Enlist(Transaction transaction, JalroNia.DB2.DB2Transaction dbTransaction, JalroNia.DB2.ConnectionSession connectionSession)
        {
            this.session = connectionSession;
            this.db2Transaction = dbTransaction;
            // Volatile enlistment: the transaction manager does not recover this resource after a
            // process failure.
            transaction.EnlistVolatile(this, EnlistmentOptions.None);
        }

        public void Commit(System.Transactions.Enlistment enlistment)
        {
            // The session is committed only in phase two; Prepare never checks it.
            this.db2Transaction.CommitSession(this.session);
            enlistment.Done();
        }

        public void InDoubt(System.Transactions.Enlistment enlistment)
        {
            throw new NotSupportedException();
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // Votes yes at once, so the transaction can commit even if the session commit later
            // fails.
            preparingEnlistment.Prepared();
        }

        public void Rollback(System.Transactions.Enlistment enlistment)
        {
            this.db2Transaction.FinishRollback();
            enlistment.Done();
            // A connection closed inside the transaction has left its session to it (the
            // connection's own rollback no longer reaches it): the session is rolled back here.
            if (this.session.Transaction != null)
            {
                lock (this.session)
                {
                    this.session.Rollback();
                }
            }
        }
    }
}
