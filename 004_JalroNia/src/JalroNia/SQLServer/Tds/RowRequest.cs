using System.Transactions;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;


#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds
{
    // For fetching rows one at a time.
    internal class RowRequest : RpcRequest
    {
        internal const string RevisionTag8 = "$Revision:   1.13.4.0  $";

        private int statementIndex;
        private CommandBatch batch = null;

        internal RowRequest( TdsConnection tds ) : base( tds ){}
        internal RowRequest( TdsConnection tds, CommandBatch fr ) : base( tds )
        {
            batch = fr;
        }

        // Batch execution for an arbitrary sql batch
        internal override void Execute( SQLServerCommand cmd )
        {
            // Reset fields for ServerBatch execution
            if ( batch == null )
            {
                for (int i = 0; i < rowStatuses.Length; i++)
                    rowStatuses[i] = SQLServerRowStatus.OK;

                statementIndex = 0;
            }

            this.SendRequest( cmd );
            this.ProcessTokens();
        }

		/** <summary>Process response tokens.</summary> */
		internal override bool HandleToken( byte token )
		{
		    int status, curCmd, doneCount;

            CommandBatch.BatchedCommand fc;
			//
			// Special TDS token-handling cases
			//
			if ( batch == null ) {
				if ( this.statementIndex >= 0 ) {
                    switch( token ) {
                        case 170: // ERROR
                            rowStatuses[ this.statementIndex ] = SQLServerRowStatus.Failed;
                        break;
                        case 254: // DONEPROC
                            status = packetReader.ReadUInt16();		// status flags
                            curCmd = packetReader.ReadUInt16();		// curCmd
                            doneCount = packetReader.ReadDoneCount();
                            if ( ( ( status & 0x80 ) != 0 )
                                 || status == 0
                                )
                            {
                                this.statementIndex++;
                            }
                            this.ProcessDoneStatus( status, curCmd, doneCount );

                            return true;
                    }
                }
            } else {
				switch( token )
				{
					case 171: // INFO
						this.ReadInfoMessage( );
						return true;
						
					case 170: // ERROR
						this.ReadErrorMessage();
						this.batch.collectErrors = true;
						return true;

					case 254:	// This comes after each statement in the sql batch
						status = packetReader.ReadUInt16();		// status flags
						curCmd = packetReader.ReadUInt16();		// curCmd
						doneCount = packetReader.ReadDoneCount();
						if (	( ( status & 0x80 ) != 0 ) 
							 || status == 0
						)
						{
						    fc = this.batch.batchedCommands[ this.statementIndex ];
                            this.statementIndex++;

							fc.RowCount = rowsAffected;
                            if (errors !=null)
                            {
                                fc.Errors = errors;
                                errors = null;
                            }
							if ( infoMessages != null )
							{
								fc.Warnings = infoMessages;
								infoMessages = null;
							}
						}
						this.ProcessDoneStatus( status, curCmd, doneCount );

						return true;
				}
            }
            return base.HandleToken( token );
        }
    } // Class
}
