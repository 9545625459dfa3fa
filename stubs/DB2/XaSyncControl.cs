// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): the XA manager's SYNCCTL. The session's
// SQLite transaction is the branch: a new unit of work (NEW_UOW) takes it on, END and PREPARE
// answer XA_OK (a prepared branch is listed by LIST_XIDS_TO_RECOVER until it ends, but only to
// its own session: SQLite holds no transaction past its connection), UOW_COMMITED commits it and
// UOW_ROLLEDBACK rolls it back. The reply is SYNCCRD with XARETVAL and, for a recover,
// PRPHRCLST.
namespace Stubs.DB2
{
	sealed partial class DrdaServerSession
	{
		// The XID object (formatID, lengths, gtrid, bqual) of a prepared branch, as sent.
		byte[] preparedXid;

		void SyncControl(Command command)
		{
			byte[] type;
			command.Parameters.TryGetValue(0x1187, out type);
			byte[] xid;
			command.Parameters.TryGetValue(0x1801, out xid);
			int code = 0;
			switch (type == null || type.Length == 0 ? 0 : type[0])
			{
			case 1:
				preparedXid = xid;
				break;
			case 3:
			case 4:
				if (transaction != null)
				{
					if (type[0] == 3)
						transaction.Commit();
					else
						transaction.Rollback();
					transaction = null;
				}
				preparedXid = null;
				break;
			case 6:
			case 9:
			case 11:
			case 12:
				break;
			default:
				code = -5;	// XAER_INVAL
				break;
			}
			reply.BeginDss(2, command.Correlation);
			reply.Begin(0x1248);
			reply.Begin(0x1904);
			reply.Short(code >> 16);
			reply.Short(code & 0xFFFF);
			reply.End();
			if (type != null && type.Length > 0 && type[0] == 12)
			{
				reply.Begin(0x1905);
				reply.Short(preparedXid == null ? 0 : 1);
				if (preparedXid != null)
					reply.Bytes(preparedXid);
				reply.End();
			}
			reply.End();
			reply.EndDss();
		}
	}
}
