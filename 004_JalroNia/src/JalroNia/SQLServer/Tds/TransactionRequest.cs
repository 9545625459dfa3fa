using System.Transactions;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds
{
	internal class TransactionRequest : TdsRequest
	{
		internal const string RevisionTag5 = "$Revision:   1.13.4.0  $";
		private const int InvalidState = -1;
		private const int UnknownState = -2;
		private TransactionPhase phase;

		internal Transaction enlistedTransaction;
        internal int resultCount2;

		private enum TransactionPhase
		{
			Complete = -1,
			Begin	= 0,
			Enlist	= 1
		}

        internal TransactionRequest( TdsConnection tds ) : base( tds, 14 ) { }

        internal int ResultCount {
            get { return resultCount2; }
        }

        internal Transaction EnlistedTransaction {
            get { return enlistedTransaction; }
            set { enlistedTransaction = value; }
        }

		internal override void Execute( SQLServerCommand cmd )
		{
			phase = TransactionPhase.Begin;
			this.SendRequest( cmd );
			this.ProcessTokens();

			phase = TransactionPhase.Enlist;
			this.SendRequest( cmd );
			this.ProcessTokens();

			resultCount2 = 0;
        }

		internal void ReleaseTransaction( )
		{
			// Disconnected after prepare...transaction has been committed or rolled back.
			TransactionStatus status = this.enlistedTransaction.TransactionInformation.Status;
			if (	status == TransactionStatus.Aborted
				 || status == TransactionStatus.Committed
				)
			{
				phase = TransactionPhase.Complete;
				this.SendRequest( null );
				this.ProcessTokens();
			}


			resultCount2 = 0;
		}
	}
}
