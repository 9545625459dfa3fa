/*
 * Joins an ambient System.Transactions transaction as a volatile participant and relays its
 * outcome to an Oracle transaction. Enlist must run first, since it sets the Connection and
 * Transaction fields that Commit and Rollback later use.
 */
using System.Transactions;
using JalroNia.Oracle;

namespace MiviTra.Common {
	internal sealed class OracleEnlistment : IEnlistmentNotification {
		public void Commit(Enlistment enlistment) {
			Transaction.method_0(Connection);
			enlistment.Done();
		}
		/// <summary>
		/// This participant has no path for an in-doubt outcome, so reaching this state always
		/// throws.
		/// </summary>
		public void InDoubt(Enlistment enlistment) {
			throw ExceptionFactory.CreateNotSupported();
		}
		public void Prepare(PreparingEnlistment preparingEnlistment) {
			// Prepare always votes yes without doing any work, so any failure can only surface
			// later, in Commit.
			preparingEnlistment.Prepared();
		}
		public void Rollback(Enlistment enlistment) {
			Transaction.method_1();
			enlistment.Done();
		}
		internal void Enlist(Transaction transaction, OracleTransaction oracleTransaction, ConnectionContext connection) {
			// Both fields are set before enlisting, because the coordinator may call back into
			// this object from then on.
			Connection = connection;
			Transaction = oracleTransaction;
			transaction.EnlistVolatile(this, EnlistmentOptions.None);
		}
		internal const string RevisionTag = "$Revision:   1.1.2.0  $";
		internal ConnectionContext Connection;
		internal OracleTransaction Transaction;
		internal CommittableTransaction LocalTransaction;
	}
}
