using System;
using MiviTra.Utility;
using System.Net.Sockets;
using System.EnterpriseServices;


namespace JalroNia.DB2.DRDA
{
	/// <summary>CP specialization for DRDACancelRequest.</summary>
	internal class DRDACancelRequest : DRDALoginRequest 
	{
		internal static string footprint = "$Revision:   1.10  $";
		
		internal DRDACancelRequest(DB2ConnectionImpl conn, DRDACommunication commObj, DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer) : base(conn, commObj, reader, writer) 
		{
		}
		//-----------------------------------------------------------------------
		// submitRequest (VIRTUAL) - 
		//-----------------------------------------------------------------------
		//

		internal override bool submitRequest(int timeout)
		{
			int oldTimeOut = 0;

			try 
			{
				// throw away any outstanding responses from previous requests
				reader.empty();
			
				if (timeout < 0) timeout  = 90; // 90 seconds by default.
				// The previous timeout is saved so the finally block can restore it for later
				// requests, even when sending or receiving throws.
				oldTimeOut = reader.TimeOutValue;
				if (oldTimeOut != timeout) reader.TimeOutValue = timeout;

				// Both requests are buffered and go out in one send, with the attributes exchange
				// first.
				writeEXCSAT(true);
				writeINTRDBRQS();
				writer.send();
				// wait for response
				reader.receive();
			}
			catch(UtilException e)
			{
				throw e;
			}
			finally
			{
				if(oldTimeOut != timeout) reader.TimeOutValue = oldTimeOut;
			}
			
			return true;
		}
		
		
		//-----------------------------------------------------------------------
		// writeINTRDBRQS - Write the interrupt request.
		//-----------------------------------------------------------------------
		//

		protected void writeINTRDBRQS()
        {
			// i.e INTRDBRQS
            int pktHdrPosn = writer.writePacketHeader(1, 0);  
            int drdaHdrPosn = writer.writeCodePoint(8195);      // x2003
			int outputCPLenPos = writer.writeCodePoint(8451);   // x2103
			writer.writeBytes(connImpl.InterruptToken);
			// This back-fills the length of the token parameter once its size is known.
			writer.writeCodePointLength(outputCPLenPos);
			//  2 (inputCPLength) + 2 (input cp) + MAX(18,pad(databasename.length))
			writer.writeInt16(Math.Max(22, DataBase.Length + 4));
			writer.writeInt16((short)8464);                     // x2110
			// Short names are padded with spaces to 18 characters and longer names are written
			// unpadded, which matches the length written above.
			writer.writeString(DataBase.PadRight(Math.Max(18, DataBase.Length)));
			writer.writeCodePointLength(drdaHdrPosn);
			writer.writePacketLength(pktHdrPosn);
		}

		
		//-----------------------------------------------------------------------
		// processCodePoint (VIRTUAL) - process individual codepoints withing the 
		// superstructure that is returned from the database. Databases will return 
		// error codes within this superstructure. 
		//-----------------------------------------------------------------------
		//
		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
				switch (codePoint)
				{
					// these codepoints shouldn't return anything or return anything interesting.
					// just get through them by reading then discarding the data.
					case 47:      // x002f
					case 53:      // x0035
					case 4398:    // x112e
					case 4423:    // x1147
					case 4442:    // x115a
					case 4446:    // x115e
					case 4461:    // x116d
					case 4512:    // x11a0
					case 4514:    // x11a2
					case 4572:    // x11dc
					case 5124:    // x1404
					case 8451:    // x2103
					case 8485:    // x2125
					case 8501:    // x2135
					case 9294:    // x244e
						// Consuming exactly length bytes keeps the reader aligned on the next code
						// point.
						reader.readAndDiscardBytes(length);
						break;                
            
					// No bytes are read here, so the data that follows is parsed as further code
					// points.
					case 5187:    // x1443
						break;

					case 5292:    // x14ac
						break;
            
					case 4633:    // x1219
						comm.ResetOverrides();
						break;
					
					default:
						return base.processCodePoint(length, codePoint);
                
				}
			}
			catch(UtilException e)
			{
				throw e;
			}
            
			return true;
		}
	}
}
