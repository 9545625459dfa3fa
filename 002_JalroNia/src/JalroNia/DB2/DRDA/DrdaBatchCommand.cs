/*
 * Runs several statements through one request by swapping each statement's saved state into the
 * shared request fields. NextStatement stores the outgoing statement's CurrentIndex and
 * PendingException back into its CommandSource, then loads the next statement's index, exception,
 * parameters and context. AdvanceBatch calls NextStatement once a statement has produced
 * resultCount replies. ThrowPending keeps the first exception in PendingError instead of letting
 * it escape, and ProcessReplyStream throws that one only after the base has read the whole reply.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace JalroNia.DB2.DRDA
{
	internal class DrdaBatchCommand : DrdaTextRequest
	{
		internal List<CommandSource> Statements;
		internal int statementIndex;
		private int batchPosition;
		internal bool isActive;
		internal Dictionary<string, ErrorContext> NamedCursors;
		internal DrdaBatchCommand(ConnectionSession session)
			: base(session, null, null)
		{
			Statements = new List<CommandSource>();
			// -1 means no statement is current; the first NextStatement moves to index 0 and loads
			// it.
			statementIndex = -1;
			batchPosition = 0;
			isActive = true;
			NamedCursors = new Dictionary<string, ErrorContext>();
		}
		internal void AddStatement(CommandSource statement)
		{
			Statements.Add(statement);
		}
		internal void RemoveStatement(int index)
		{
			Statements.RemoveAt(index);
		}
		internal void RemoveStatements(int index, int count)
		{
			Statements.RemoveRange(index, count);
		}
		internal int StatementCount
		{
			get
			{
				return Statements.Count;
			}
		}
		internal void ClearStatements()
		{
			Statements.Clear();
			NamedCursors.Clear();
		}
		internal CommandSource GetStatement(int index)
		{
			return Statements[index];
		}
		private void RestartBatch()
		{
			statementIndex = -1;
			NextStatement();
		}
		private void NextStatement()
		{
			if (statementIndex >= 0 && statementIndex < Statements.Count)
			{
				CommandSource current = Statements[statementIndex];
				current.lastIndex = CurrentIndex;
				current.failure = PendingException;
			}
			statementIndex++;
			if (statementIndex >= 0 && statementIndex < Statements.Count)
			{
				CommandSource next = Statements[statementIndex];
				CurrentIndex = next.lastIndex;
				PendingException = next.failure;
				Parameters = next.boundParameters;
				Context = next.sessionContext;
			}
		}
		internal override void ProcessReplyStream()
		{
			PendingError = null;
			base.ProcessReplyStream();
			if (PendingError != null)
			{
				throw PendingError;
			}
		}
		public override void AdvanceBatch()
		{
			base.AdvanceBatch();
			batchPosition++;
			// With resultCount 2, the first call leaves batchPosition at 1 and the second reaches
			// 2, which moves to the next statement and restarts the count at 0.
			if (batchPosition >= Statements[statementIndex].resultCount)
			{
				NextStatement();
				batchPosition = 0;
			}
		}
		internal override void ResetState()
		{
			base.ResetState();
			Statements = new List<CommandSource>();
			statementIndex = -1;
			batchPosition = 0;
		}
		protected override void ThrowPending()
		{
			try
			{
				base.ThrowPending();
			}
			catch (Exception ex)
			{
				if (PendingError == null)
				{
					PendingError = ex;
				}
			}
		}
	}
}
