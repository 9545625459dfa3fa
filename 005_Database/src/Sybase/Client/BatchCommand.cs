/*
 * Queues commands as items and runs them in groups over the connection's session. ExecuteAll walks
 * the items from index 0 and adds the count returned by CountBatchCommands to current to find each
 * group's exclusive end. If a group's first item has HasOutput, the group is sent as that one
 * item's own text and parameters. Any other group is merged into one SQL text with renumbered
 * parameters. ExecuteBatch then sends the prepared text with the shared parameter collection,
 * gathers per-item errors and sums the row counts. A Prepare method must run before each
 * ExecuteBatch, because it sets batchSql, batchParams and tdsCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using JalroNia.Sybase.TdsSecurity;
using Database.Common;
using MiviTra.Parser;
using System.Text;
using System.Globalization;

namespace Sybase.Client
{
	internal sealed partial class BatchCommand : IDisposable
	{
		internal const string	RevisionTag = "$Revision:   1.7.2.0  $";
		
		SybaseConnection	 
			conn;
		/// <summary>
		/// One collection is reused for every group: each Prepare method clears and refills it, and
		/// ExecuteBatch binds it and hands it to the request.
		/// </summary>
		SybaseParameterCollection	 
			batchParams;
		/// <summary>
		/// Copied from the command given to the constructor; it stays zero, and conn stays null,
		/// when that command is null.
		/// </summary>
		int	commandTimeout;
		string	batchSql;

		internal List<BatchItem>	Items;
		Hashtable	commandToParam;	
		/// <summary>
		/// When true, ExecuteBatch turns any errors or warnings stored on the group's items into
		/// one thrown SybaseException.
		/// </summary>
		internal bool	CollectErrors;

		int	current;	// index of the first command of the current batch
		/// <summary>
		/// The request built by the last Prepare call; ExecuteBatch configures it, runs it and
		/// finishes it.
		/// </summary>
		TdsSession	tdsCommand;

		internal BatchCommand(SybaseCommand command)
		{
			Items = new List<BatchItem>();
			batchParams = new SybaseParameterCollection();
            commandToParam = new Hashtable();

			if (command != null) 
			{
				conn = command.Connection;
				commandTimeout = command.CommandTimeout;
			}
		}

		internal SybaseConnection
                     Connection
		{
			get
			{
				return conn;
			}
		}
		
		internal int	BatchCommandCount
		{
			get
			{
				return Items.Count;
			}
		}

		/// <summary>
		/// Returns the sum of what ExecuteBatch returns for each group; with no items the loop does
		/// not run and the result is 0. idx2 is the group's exclusive end, so the loop moves
		/// forward only when CountBatchCommands returns a positive count.
		/// </summary>
		internal int ExecuteAll()
		{
			int recordsAffected = 0;

			current = 0;

			while (current < Items.Count)
			{
				int cmdIndex = current;
				int idx2     = cmdIndex + this.CountBatchCommands();

				// Only the group's first item is checked. For an output group PrepareSPBatch uses
				// that item alone, yet ExecuteBatch still reads errors and row counts across the
				// whole range.
				if (Items[cmdIndex].HasOutput)
				{
					PrepareSPBatch(cmdIndex);
					recordsAffected += this.ExecuteBatch(cmdIndex, idx2);
				}
				else
				{
					PrepareStdBatch(cmdIndex, idx2);
					recordsAffected += this.ExecuteBatch(cmdIndex, idx2);
				}

				current = idx2;
			}

			return recordsAffected;
		}

		/// <summary>
		/// Returns false, with recordsAffected at -1, when the index is past the end or Dispose has
		/// released the items. Otherwise it hands back the item's stored count and, if the item
		/// holds errors, a new SybaseException built from them, which is returned, not thrown.
		/// </summary>
		internal bool TryGetResult
                  (int cmdIdx, 
                     out int recordsAffected, 
                     out Exception ex)
		{
			bool bRet = false;

			ex              = null;
			recordsAffected = -1;
			
			if (Items != null && cmdIdx < Items.Count)
			{
                recordsAffected = Items[cmdIdx].RowsAffected;
                bRet = true;
                BatchItem cmdInfo = Items[cmdIdx];
                if (cmdInfo.Errors != null)
                {
                    ex = new SybaseException(cmdInfo.Errors);
                }
			}

			return bRet;
		}

        /// <summary>
        /// Returns the item's own copy of the parameter, the clone made in the BatchItem
        /// constructor, so values set on it during execution are read here rather than from the
        /// original command.
        /// </summary>
        internal DbParameter GetParameter(int cmdIdx, int pIdx)
        {
            BatchItem cmdInfo = Items[cmdIdx];
            return cmdInfo.Parameters[pIdx]; 
        }

		/// <summary>
		/// Empties the collections but keeps them, so the object can be reused; the null checks let
		/// it run after Dispose as well.
		/// </summary>
		internal void Reset()
		{
			if (batchParams != null)
				batchParams.Clear();

			if (Items != null)
				Items.Clear();

			if (commandToParam != null)
				commandToParam.Clear();

			current = 0;	
			batchSql = null;
			tdsCommand = null;
		}

		/// <summary>
		/// Only drops references; after this, TryGetResult returns false for every index.
		/// </summary>
		public void Dispose()
		{
			conn = null;
			batchParams = null;
			Items = null;
			commandToParam = null;		
			tdsCommand = null;
		}
		
		// Create a batch command for a prepared standard command. 
		private void PrepareStdBatch(int cmdIdx, int endIdx)
		{
			// Parameters are numbered across the whole group so placeholders stay unique in the
			// joined text. If the first item has two parameters and the second has one, they
			// become @p0, @p1 and @p2, and each parameter's BatchIndex matches its number.
			batchParams.Clear();

			SybaseParameter	spr;
			string			spn;
			int				cmdParamCt = 0;
		
			StringBuilder	sb = new StringBuilder();
			for (int  
				cmdCt = cmdIdx; cmdCt < endIdx;
				cmdCt++)
			{
				BatchItem cmdInfo = Items[cmdCt];
				BaseSQL f  = cmdInfo.Parser;
				int paramCt = f.getParameterCount();

				for (int paramDx = 0; paramDx < paramCt; paramDx++)
				{				
					// If parameter placeholders are named correctly,
					// Then get the parameters by name and index parameters
					// according to the index of those placeholders.
					int index;
					// For this kind, the placeholder's name decides which parameter fills it, so
					// parameters may be listed in any order; for other kinds, the placeholder's
					// position is the parameter index.
					if (cmdInfo.Kind == CommonSslMode.Mode2)
					{
						String name = f.getParameterName(paramDx);		
						index = cmdInfo.FindParameterIndex(name);

					}
					else
					{
						index = paramDx;
					}
					
					// Now add the parameter in the batch parameter.
					spr = cmdInfo.Parameters[index];

					spr.BatchIndex = paramDx + cmdParamCt;
					spr.BatchName = String.Empty;
					batchParams.Add(spr);

					// Reformat the SQL statement so each prepared param will
					// have a unique name.
					spn = "@p" + 
						(paramDx + cmdParamCt).
						ToString(CultureInfo.InvariantCulture);
				
					// Rewrites the placeholder inside the item's parser, so getFormatted below
					// returns text that uses the new name.
					f.setParameter(paramDx, spn);
				}

				cmdParamCt += paramCt;

                sb.Append(f.getFormatted());
				// Each item's text goes on its own line, and the joined text becomes batchSql.
				sb.Append("\n");
			}
			
			batchSql = sb.ToString();
			// The request receives this object and the group's first index.
			tdsCommand = new TdsParameterizedRequest(conn.Session.GetTds(),
										this, cmdIdx);
		}
	
		/// <summary>
		/// Sends the first item's command text unchanged, with all of its parameters in their
		/// original order and names and no renumbering. IsBatch picks a TdsFetchRequest instead of
		/// a TdsParameterizedRequest.
		/// </summary>
		private void PrepareSPBatch(int cmdIdx)
		{
			batchParams.Clear();

			BatchItem  cmdInfo      = Items[cmdIdx];
			TdsConnection  curTds 		 = conn.Session;
						
			batchSql = cmdInfo.CommandText;
		
			for (int 
				paramCount = cmdInfo.Parameters.Length,
				paramDx    = 0; paramDx < paramCount; paramDx++)
			{	
				batchParams.Add(cmdInfo.Parameters[paramDx]);
			}

			if (cmdInfo.IsBatch)
			{
				tdsCommand = new TdsFetchRequest(curTds.GetTds(),
											this, cmdIdx);
			}
			else
			{
				tdsCommand = new TdsParameterizedRequest(curTds.GetTds(),
											this, cmdIdx);					
			}

		}

		/// <summary>
		/// Returns the sum of RowsAffected over items cmdIdx up to endIdx, skipping items that
		/// report -1: counts of 3, -1 and 2 give 5. The counts are read only after Run returns, and
		/// nothing is summed when Run or error collection throws.
		/// </summary>
		int ExecuteBatch(int cmdIdx, int endIdx)
		{
			TdsConnection dbTds = conn.Session;
			int recordsAffected = 0;

			if(TraceLogger.Level > 0)
			{
				TraceLogger.WriteTrace("{0} {1}", cmdIdx + ": " + batchSql, batchParams);
			}

			// Parameters are bound to the session before the request is configured and run.
			batchParams.Bind(dbTds);

			tdsCommand.CommandText = batchSql;
			tdsCommand.Parameters = batchParams;
			tdsCommand.Mode = TdsOption.Option0;
			tdsCommand.CommandTimeout = commandTimeout;
			
			try
			{
			tdsCommand.Run();

			// Every error of every item in the range goes into the collection first, then every
			// warning, so the thrown exception lists them in that order.
			if (this.CollectErrors)
			{
                SybaseErrorCollection sec = new SybaseErrorCollection();
				// Get all of the root errors in the batch and add to SybaseErrorCollection.
                for(int cmdCt = cmdIdx; cmdCt < endIdx; cmdCt++)
                {
                    BatchItem cmdInfo = Items[cmdCt];
                    if (cmdInfo.Errors != null)
                    {
                        for(int errCt=0; errCt<cmdInfo.Errors.Count; errCt++)
                        {
                            sec.Add(cmdInfo.Errors[errCt]);
                        }
                    }
                }
                // Get all of the collateral errors added to the SybaseErrorCollection
                for(int cmdCt = cmdIdx; cmdCt < endIdx; cmdCt++)
                {
                    BatchItem cmdInfo = Items[cmdCt];
                    if (cmdInfo.Warnings != null)
                    {
                        for(int errCt=0; errCt<cmdInfo.Warnings.Count; errCt++)
                        {
                            sec.Add(cmdInfo.Warnings[errCt]);
                        }
                    }
                }
                if(sec.Count > 0)
                {
                    throw new SybaseException(sec);
                }
			}
  
            for(int i = cmdIdx; i < endIdx; i++)
            {
                int affectedRecords = Items[i].RowsAffected;
                if (affectedRecords != -1)
                {
                    recordsAffected += affectedRecords;
                }
            }
			}
			finally
			{
				// Also runs when the collected errors are thrown above or Run fails.
				tdsCommand.Finish();
			}
			return recordsAffected;
			
		}
		
        /// <summary>
        /// Holds one queued command: its cloned parameters, text, parser and flags, plus the
        /// errors, warnings and row count recorded for it. RowsAffected starts at zero.
        /// </summary>
        internal sealed class BatchItem
        {
            internal readonly SybaseParameter[]
                                    Parameters;
            internal string
                                    CommandText;
            internal readonly bool
                                    IsBatch;
            internal readonly BaseSQL
                                    Parser;
            internal readonly int
                                    Position;
            internal readonly CommonSslMode
                                    Kind;
            internal readonly bool
                                    HasOutput;
            internal SybaseErrorCollection
                                    Errors;
            internal SybaseErrorCollection
                                    Warnings;
            internal int
                                    RowsAffected;

            /// <summary>
            /// Each argument is stored in the field assigned in the same order; for example,
            /// recordsAffect goes to Position and supportsNameOps to HasOutput. The parameters are
            /// cloned one by one, so later changes to the command's parameter collection do not
            /// reach the queued item.
            /// </summary>
            internal BatchItem(SybaseCommand command, string sqlBatch, bool isSPBatch, 
                            BaseSQL formatter, int recordsAffect, 
                            CommonSslMode mType, bool supportsNameOps)
            {	
                SybaseParameter[] sqlParam = new SybaseParameter[command.Parameters.Count];
                for (int sp = 0; sp < sqlParam.Length; sp++)
                {
                    SybaseParameter p = command.Parameters[sp];
                    sqlParam[sp] = ((ICloneable)p).Clone() as SybaseParameter;
                }    
							
                this.Parameters             = sqlParam;	
                this.CommandText            = sqlBatch;
                this.IsBatch                = isSPBatch;
                this.Parser                 = formatter;
                this.Position               = recordsAffect;
                this.Kind                   = mType;
                this.HasOutput              = supportsNameOps;
            }

            internal int FindParameterIndex(string name)
            {
                int i = SybaseParameterCollection.FindIndex(this.Parameters, name);
                if (i == -1)
                {
                    name = name.Substring(1);
                    i = SybaseParameterCollection.FindIndex(this.Parameters, name);
                }
        
                if (i == -1)
                {
                    throw ExceptionFactory.CreateNamedParameterMarkerMismatch(name);
                }

                return i;
            }
        }
	}
}
