/*
 * Builds the request that opens a query cursor on the server and interprets the replies that come
 * back for it. openQuery writes one packet holding OPNQRY with the package name and a 32767 block
 * size, plus extra fields when the SQLAM level is 7 or above. When parameters exist, it writes a
 * second packet carrying the parameter descriptor and data. processCodePoint is called for each
 * reply code point: it updates the cursor flags, copies query data into lobBuffer, and passes
 * unknown code points to the base class.
 */
using System;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// A subclass of DRDAStatementRequest used to open a query cursor on the server and to process the replies to it.
	/// </summary>
	internal class DRDAQueryStatementRequest : DRDAStatementRequest
	{
		private const String footprint = "$Revision:   1.10  $";

		internal DRDAQueryStatementRequest (DB2ConnectionImpl connImpl, DRDACommunication commObj, DRDAByteOrderedDataReader rdr, DRDAByteOrderedDataWriter wtr, DRDAPkgNamCsn pkgCsn) : base (connImpl, commObj, rdr, wtr, pkgCsn)
		{}

		/// <summary>
		///Builds and sends an OPNQRY
		/// </summary>
		internal void openQuery ()
		{
			bool hasParameters = false;
			try
			{
				int curHeadPos;
				// Only a non-empty Parameters collection sets a different packet header flag and
				// leads to the second packet.
				if (Parameters != null && Parameters.Count != 0)
				{
					hasParameters = true;
					curHeadPos = writer.writePacketHeader (1, 80);
				}
				else
					curHeadPos = writer.writePacketHeader (1, 0);

				int ddmHeadPos = writer.writeCodePoint (CodePoint.OPNQRY);
				writer.writePKGNAMCSN (PackageConsistencyToken);
				writer.writeInt16 (8); // QRYBLKSZ
				writer.writeInt16 (((short)(CodePoint.QRYBLKSZ & 0x7fff))); // QRYBLKSZ
				if (comm.SQLAMLevel < 7)
				{
					writer.writeInt32 (32767);	 // QRYBLKSZ, the max allowed value
				}
				else
				{
					writer.writeInt32 (32767);	 // QRYBLKSZ, the max allowed value
					writer.writeInt16 (5);
					writer.writeInt16 ((short)0x215D);
					writer.writeInt8 (1);
					writer.writeInt16 (5);
					writer.writeInt16 ((short)0x215E);
					writer.writeInt8 (1);
				}
				writer.writeInt16 (6);
				writer.writeInt16 ((short)0x2141);
				writer.writeInt16 (0);
				// Lengths are patched in after the content is written, the inner code point first
				// and then the packet that holds it.
				writer.writeCodePointLength (ddmHeadPos);
				writer.writePacketLength (curHeadPos);
				if (hasParameters)
				{
					int paramSetHeadPos = 0;

					paramSetHeadPos = writer.writePacketHeader (3, 0);
					int fdodtabsHeadPos = writer.writeCodePoint (0x2412);
					int fdodtaHeadPos = writer.writeCodePoint (CodePoint.FDODSC);
					writeFDODSC (false);
					writer.writeCodePointLength (fdodtaHeadPos);

					int fdodtadataHeadPos = writer.writeCodePoint (CodePoint.FDODTA);
					writeFDODTA ();
					writer.writeCodePointLength (fdodtadataHeadPos);
					writer.writeCodePointLength (fdodtabsHeadPos);
					writer.writePacketLength (paramSetHeadPos);
				}
			}
			catch (Exception e)
			{
				// On any failure the writer is emptied before the original exception is rethrown,
				// and an error while emptying is ignored.
				try
				{
					writer.empty ();
				}
				catch (UtilException)
				{}

				throw e;
			}
		}

		internal override bool processCodePoint (short length, short codePoint)
		{
			try
			{
				switch (codePoint)
				{
					case 0x211F :
						// A byte of 0xF1 sets isCursorHeldOpen, and any other value clears it.
						if (reader.readUInt8 () == 0xF1)
							isCursorHeldOpen = true;
						else
							isCursorHeldOpen = false;
						break;
					
					case 0x146C :
						int remainingDataLength = 0;
						short qrydtaflag = 0;
						// When length plus 4 equals 0x8008, the real length follows as a 32-bit
						// integer. Otherwise the given length is used, and at SQLAM level 7 or
						// higher a leading flag byte is read and subtracted from it.
						if ((ushort)(length + 4) == 0x8008)
						{
							remainingDataLength = reader.readInt32 ();
						}
						else
						{
							remainingDataLength = length;
							if (comm.SQLAMLevel >= 7)
							{
								qrydtaflag = reader.readUInt8 ();
								remainingDataLength--;
							}
						}

						int bytes_read = 0;
						long cursorOffset = 0;
						lobBuffer = new UtilPagedTempBuffer ();
						byte[] tmpbuf = new byte[16348];
						// A flag of 0xFF skips the copy and leaves lobBuffer empty. For example,
						// 40000 remaining bytes are read in chunks of 16348, 16348 and 7304.
						if (qrydtaflag != 0xff)
						{
							while (remainingDataLength > 0)
							{
								bytes_read = reader.readBytes (tmpbuf, 0, Math.Min (16348, remainingDataLength));
								lobBuffer.write ((int) (cursorOffset), tmpbuf, 0, bytes_read);
								cursorOffset += bytes_read;
								remainingDataLength -= bytes_read;
							}
						}
						// This case returns false, while the other handled cases return true.
						return false;
					
					case 0x220F :
						comm.ResetOverrides ();
						reader.readAndDiscardBytes (length);
						// The cursor is marked closed after its payload has been discarded.
						isCursorOpen = false;
						break;
					default :
						return base.processCodePoint (length, codePoint);
				}
			}
			catch (UtilException ude)
			{
				throw ude;
			}
			return true;
		}
	}
}
