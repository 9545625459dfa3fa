using System;
using System.Data;
using MiviTra.Utility;
using MiviTra.Common;
using SQLState = MiviTra.Common.CommonConstants.SQLState;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	/// <summary>
	/// This class encapsulates the Blob data consisting of a byte array or a locator.
	/// </summary>
	internal class DB2BlobImpl
	{
		internal DB2ConnectionImpl con; // database connection
		private int length;             // length of the Blob data
		private PagedTempBuffer blobData; // holds the DB2 Blob contents

		private byte[] locator; // DB2 BLOB locator
		private bool isInitialized; // is this Blob object initialized to contain its contents
		internal const string footprint = "$Revision:   1.10  $";

		//---------------------------------------------------------------------------
		// Constructor for the Blob object
		//  conImpl: the Connection Implementation object
		//  locator: the locator for the LOB
		//---------------------------------------------------------------------------
		internal DB2BlobImpl(DB2ConnectionImpl conImpl, byte[] locator)
		{
			this.locator = locator;
			// -1 marks the length as unknown until readBlobData fills it in.
			length = -1;
			this.con = conImpl;
			this.isInitialized = false;
		}

		//---------------------------------------------------------------------------
		// Constructor for Blob object
		//  conImpl: the Connection Implementation object
		//  len:  length of Blob data
		//  buff: content for the Blob object
		//---------------------------------------------------------------------------
		internal DB2BlobImpl(DB2ConnectionImpl conImpl, int len, PagedTempBuffer buff)
		{
			locator = null;
			length = len;
			this.con = conImpl;
			this.isInitialized = true;
			this.blobData = buff;
		}

		//---------------------------------------------------------------------------
		// get the data : from the object locator or the blob data buffer.
		//  If we have a locator, this method obtains the actual Blob content and return that as a byte array.
		//  If the blob data buffer is available, we return the byte array from the contents of the buffer
		//  else we return null
		// Returns: the content of the Blob as a byte array or null.
		//---------------------------------------------------------------------------
		internal object getData()
		{
			// A locator-built Blob fetches its contents from the server on first access only.
			if (!isInitialized)
				readBlobData();

			// A freed locator leaves blobData null, which surfaces as DBNull rather than an empty
			// array.
			if (blobData == null)
				return System.DBNull.Value;
			else
				return blobData.ReadBytes(0, length);
		}

		//---------------------------------------------------------------------------
		// Return byte[] representation of BLOB.
		//
		//  This method is used by the Column class while generating the DB2DataReader 
		//  results.
		//
		//  This method returns the byte array 
		//  representation from the contents of the Blob.
		// Returns: the content of the Blob as a byte array or null.
		//---------------------------------------------------------------------------
		internal byte[] getBytes()
		{
			byte[] bytes = null;
			object val = getData();
			// DBNull and null both map to a null array.
			if (val != System.DBNull.Value && val != null)
				bytes = (byte[])val;
			return bytes;
		}

		//---------------------------------------------------------------------------
		// copy from position fieldOffset of source Blob to the buffer 
		//  fieldOffset: specifies read starting index
		//  buffer:  destination buffer to be filled with length or all available bytes
		//  bufferOffset:  specifies index where copy starts in buffer
		//  length: amount of bytes to copy
		// Return Value: number of bytes actually written to the destination buffer
		//---------------------------------------------------------------------------
		internal long getBytes(long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			// Blocks are capped at 16383 bytes, e.g. a 40000-byte request reads 16383, 16383, then
			// 7234.
			int BlockSize = 16 * 1024 - 1;    // Maximum block size to fetch data.
			byte[] data;
			int totDataCount = 0;
			bool isComplete = false;

			if (!isInitialized)
				readBlobData();

			if (blobData == null)
				return 0;

			do 
			{
				// The last block shrinks to the remaining count, so the loop never asks for more
				// than length bytes.
				int restBytesCount = length - totDataCount;
				if (restBytesCount <= BlockSize)
					BlockSize = restBytesCount;

				// Reads at most BlockSize bytes per pass from fieldOffset plus bytes already
				// copied; fieldOffset is truncated to int.
				data = blobData.ReadBytes((int)fieldOffset+totDataCount, BlockSize);
				if (data != null && data.Length > 0)
				{
					// Completion is detected when a block exactly fills the remaining count; a
					// short block continues the loop until read returns nothing.
					if (data.Length == restBytesCount)
						isComplete = true;

					// Copy data from getdata buffer to user specified target buffer.
					Array.Copy(data, 0, buffer, bufferOffset+totDataCount, data.Length);
					totDataCount += data.Length;
				}
				else {
					// we have finished reading the source buffer, so stop
					isComplete = true;
				}
			} while (!isComplete);
			return totDataCount;
		}

		//  Internal Methods: read Blob's data from server
		private void readBlobData()
		{
			// Set before the server call so a failed fetch is not retried on the next access.
			isInitialized = true;
			// Get Data from server.
			DRDAByteOrderedDataReader tempReader = con.Communication.createReader(); 
			tempReader.setToBigEndian();

			DB2ParameterCollection parameters = new DB2ParameterCollection();
			parameters.Add(new DB2Parameter("locator", DB2DbType.Binary));
			parameters[0].Direction = System.Data.ParameterDirection.Input;
			parameters[0].Value = locator;

			// Create a DRDAParameter for a LOB locator type.
			DRDAParameter drdaParam = new DRDAParameter(parameters[0], 25, 4, 0, false, null);
			drdaParam.isLobLocator = true;
			parameters[0].m_drdaParam = drdaParam;

			// Get an available static section for read from a LOB locator statement.
			DRDAPkgNamCsn pkgNamObj = con.getStaticPackageSectionObject(DRDAStaticStmtType.READ_BLOB);

			// Create a DRDAExecuteStaticStmtRequest object to hold the parameter
			// information to be used in the Execute Static SQL Request.
			DRDAExecuteStaticStatementRequest request = new DRDAExecuteStaticStatementRequest(con, con.Communication, tempReader, con.Communication.Writer, pkgNamObj);
			request.Parameters = parameters;
			request.chainCommit = false;
			request.lobLocParam = drdaParam;

			// Write the DRDA sequence of commands to read length and data of Blob object
			request.writeEXCSQLSTT();

			// Submit the request and receive the reply
			request.submitRequest(-1);

			// Process the reply
			request.processMode = 1;
			request.processReply();

			// The reply returns a buffer-backed Blob whose buffer and length are adopted here.
			if (request.IntoParameters != null && request.IntoParameters[0].Value != null &&
                request.IntoParameters[0].Value != System.DBNull.Value)
			{
				DB2BlobImpl blob = (DB2BlobImpl)request.IntoParameters[0].Value;
				this.blobData = blob.blobData;
				this.length = blob.length;
			}
			else
			{
				// Locator was freed
				this.blobData = null;
				// Zero length pairs with null data when the server returned no value for the
				// locator.
				this.length = 0;
			}
		}
	}
}
