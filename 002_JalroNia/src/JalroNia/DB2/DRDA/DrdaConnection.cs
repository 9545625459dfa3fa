using System;
using System.Collections;
using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// A request to the server's XA manager (SYNCCTL, the older DRDAXARequest on the session's
	/// reader and writer): the sync type, the XID and the XA flags go out, the XA return code and,
	/// for a recover, the XIDs to recover come back.
	/// </summary>
	internal class DrdaConnection : DrdaRequest2
	{
		internal DB2Xid Xid;
		internal int XAflags;

		/// <summary>With NONE, Submit sends nothing but still reads a reply, so it is set before use.</summary>
		internal DRDASyncType RequestType = DRDASyncType.NONE;

		internal XA_ReturnValue XArc;
		internal ArrayList XIDList;

		internal DrdaConnection(ConnectionSession session)
			: base(session)
		{
		}

		internal void Submit()
		{
			if (RequestType != DRDASyncType.NONE)
			{
				WriteSyncControl();
			}
			SendAndReceive(true);
		}

		/// <summary>
		/// SYNCCTL: the sync type, the XID (none for a recover) and the XA flags.
		/// </summary>
		private void WriteSyncControl()
		{
			int dssStart = Binder.BeginDssHeader((short)1, (short)0);
			int sectionStart = Binder.BeginTypedSection((short)0x1055);
			Binder.WriteInt16BigEndian(5);
			Binder.WriteInt16BigEndian((short)0x1187);
			Binder.AppendByte((byte)RequestType);
			if (Xid != null)
			{
				Binder.WriteXid(Xid);
			}
			Binder.WriteInt16BigEndian(8);
			Binder.WriteInt16BigEndian((short)0x1903);
			Binder.WriteInt32(XAflags);
			Binder.EndLongSection(sectionStart);
			Binder.FinishChainedLength(dssStart);
		}

		internal override bool HandleCodepoint(short length, short codePoint)
		{
			switch (codePoint)
			{
			case 0x1904:
				// The server's result code stays in XArc for the caller to check.
				XArc = (XA_ReturnValue)Buffer.ReadInt32();
				return true;

			case 0x1905:
			{
				int count = Buffer.ReadInt16();
				// Each entry's gtrid and bqual must fit in what is left of the list.
				int remaining = (ushort)length;
				XIDList = new ArrayList(count);
				for (int i = 0; i < count; i++)
				{
					int formatId = Buffer.ReadInt32();
					if (formatId == -1)
					{
						XIDList.Add(new DB2Xid(formatId, null, null));
						continue;
					}
					int gtridLength = Buffer.ReadInt32();
					int bqualLength = Buffer.ReadInt32();
					if (gtridLength < 0 || bqualLength < 0 || gtridLength > remaining || bqualLength > remaining - gtridLength)
					{
						throw new OverflowException();
					}
					remaining -= gtridLength + bqualLength;
					byte[] gtrid = new byte[gtridLength];
					byte[] bqual = new byte[bqualLength];
					Buffer.ReadBytes(gtrid, 0, gtridLength);
					Buffer.ReadBytes(bqual, 0, bqualLength);
					XIDList.Add(new DB2Xid(formatId, gtrid, bqual));
				}
				return true;
			}

			default:
				return base.HandleCodepoint(length, codePoint);
			}
		}
	}
}
