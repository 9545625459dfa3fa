using JalroNia.DB2;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// A transaction request is a DRDARequest that ends a transaction.
	/// </summary>
	internal class DRDATransactionRequest : DRDARequest
	{
		private const string footprint =  "$Revision:   1.11  $";

		/// <summary>
		/// Starts as rolled back so an SQLCARD without a preceding UOWDSP does not raise
		/// COMMIT_FAILED.
		/// </summary>
		private DRDAUowDsp disposition = DRDAUowDsp.ROLLEDBACK;

		internal DRDATransactionRequest(DB2ConnectionImpl connImpl,
			DRDACommunication commObj,
			DRDAByteOrderedDataReader rdr,
			DRDAByteOrderedDataWriter wtr) : base(connImpl,commObj, rdr, wtr)
		{

		}

		internal virtual void submitRequest(int timeout, DRDAUowDsp uowDisp)
		{
			// send this request
			int len = writer.writePacketHeader(1, 0);

	 		// Non-XA connections send a plain commit (0x200E) or rollback (0x200F). XA connections
	 		// send SYNCCTL with disposition 3 or 4.
	 		if (!connImpl.IsXAConnection)
			{
				// now write the commit or rollback command
				int cmdStart;
				if (uowDisp == DRDAUowDsp.COMMITTED)
					cmdStart = writer.writeCodePoint(0x200E); // commit
				else
					cmdStart = writer.writeCodePoint(0x200F); // rollback


				// write the packet length and the command header
				writer.writeCodePointLength(cmdStart);
				writer.writePacketLength(len);
			}
			else
			{ // write sync control to XA connections
				int synccmd = writer.writeCodePoint(CodePoint.SYNCCTL); // 
				// SYNCCTL specification for XA connections
				// Unit of work disposition - commit 0x03 -  SQLCMTST   
				// Synchronzation type - force 0xffffffff    - SQLSYTOR
				// Synchronzation level - commit - 0x10000000  - SQLSYLSS
				// Send abandon tran unchained - 0x0005         - SQLADTUC
				writer.writeInt16(5); // length of abandon syncpt unchained, sync type and sync level
				writer.writeInt16((short)0x1187);
				if (uowDisp == DRDAUowDsp.COMMITTED)
					writer.writeInt8(3); // Unit of work disposition (SQLCMTST(3) - commit or SQLRBKST(4) - rollback)
				else
					writer.writeInt8(4); // Unit of work disposition (SQLCMTST(3) - commit or SQLRBKST(4) - rollback)
				writer.writeInt16(0x08);
				writer.writeInt16((short)0x1801);
				writer.writeInt32(-1);  // unit of work disposition code? ( force heuristic commit of logged data)
				writer.writeInt16(8); // length of sync level
				writer.writeInt16((short)0x1903);
				writer.writeInt32(0x10000000); // transaction resource sync level TRSYNCONLY

				writer.writeCodePointLength(synccmd);
				writer.writePacketLength(len);
			}

			// Sent only after the command and packet lengths are filled in.
			base.submitRequest(timeout);
		}

		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
				switch(codePoint)
				{
                    case 0x220C: // end of unit of work
						comm.ResetOverrides();
						break;
					case CodePoint.UOWDSP:
						disposition = (DRDAUowDsp) reader.readInt8(); // get the disposition
						// make sure isCursorOpen is set properly based on the disposition of the
						// transaction.

						if ((disposition != DRDAUowDsp.COMMITTED) ||
							(!isCursorHeldOpen) || (!isCursorOpen)
							)
							isCursorOpen = false;
						break;
					case 0x2408: // SQLCARD, this just ends the request
						reader.readAndDiscardBytes(length);
						// Only committed or rolled back counts as success. Any other disposition
						// read from UOWDSP fails the request.
						if ((disposition != DRDAUowDsp.COMMITTED) &&
							(disposition != DRDAUowDsp.ROLLEDBACK))
							throw DB2Exception.create(DB2ExceptionReason.COMMIT_FAILED);
						break;
					default:
						return base.processCodePoint(length, codePoint);
				}
			}
			catch( MiviTra.Utility.UtilException e)
			{
				throw e;
			}
			return true;

		}
	}
}
