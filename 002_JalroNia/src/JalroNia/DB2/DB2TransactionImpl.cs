/*
 * Binds a DB2Transaction to its DB2ConnectionImpl. Construction applies the requested isolation
 * level to the connection, and commit and rollback are forwarded to the connection's
 * commitTransaction and rollbackTransaction.
 */
using System.Data;
using MiviTra.Common;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2
{
    internal class DB2TransactionImpl : CommonTransactionImpl
    {
        internal const string footprint = "$Revision:   1.4  $";

        #region Private_members
        private DB2Transaction m_transaction;
        #endregion

        #region Public_properties
        internal DB2Transaction Transaction
        {
            get { return m_transaction; }
        }
       
        internal override IDbTransaction DbTransaction
        {
            get { return m_transaction; }
        }

        internal DB2ConnectionImpl ConnectionImpl
        {
            get { return (DB2ConnectionImpl)base.ConnectionImpl; }
        }
        #endregion

        #region Constructors

        internal DB2TransactionImpl(DB2Transaction transaction, DB2ConnectionImpl connectionImpl, IsolationLevel level)
            : base(connectionImpl, level)
        {
            // The level is set on the connection after the base constructor runs and stays in
            // force for the connection until something changes it again.
            connectionImpl.IsolationLevel = level;            
            m_transaction = transaction;
        }

        #endregion

        #region Public_methods

        protected override void doCommit()
        {
            ConnectionImpl.commitTransaction();
        }

        protected override void doRollback()
        {
            ConnectionImpl.rollbackTransaction();
        }

        #endregion
    }
}
