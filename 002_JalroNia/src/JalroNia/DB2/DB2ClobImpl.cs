using System;
using System.Data;
using System.Text;
using MiviTra.Utility;
using MiviTra.Common;
using SQLState = MiviTra.Common.CommonConstants.SQLState;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	/// <summary>
	/// This class encapsulates the Clob data consisting of a byte array or clob data buffer or a locator.
	/// </summary>
	internal class DB2ClobImpl
	{
		internal DB2ConnectionImpl con; // database connection
		private int length;             // length of the Clob data
        private PagedTempBuffer clobData; // holds the DB2 Clob contents
		
		private byte[] locator; // DB2 CLOB locator
		private bool isInitialized; // is this Clob object initialized to contain its contents
        public Encoding clobEncoding;
		internal const string footprint = "$Revision:   1.10  $";

		//---------------------------------------------------------------------------
		// Constructor for the Clob object
		//  conImpl: the Connection Implementation object
		//  locator: the locator for the LOB
        //  enc: the encoding of the Clob data
		//---------------------------------------------------------------------------
        internal DB2ClobImpl(DB2ConnectionImpl conImpl, byte[] locator, Encoding enc)
		{
			this.locator = locator;
			length = -1;
			this.con = conImpl;
			this.isInitialized = false;
            this.clobEncoding = enc;
		}

		//---------------------------------------------------------------------------
		// Constructor for Clob object
		//  conImpl: the Connection Implementation object
		//  len:  length of Clob data
		//  buff: content for the Clob object
        //  enc: the encoding of the Clob data
		//---------------------------------------------------------------------------
        internal DB2ClobImpl(DB2ConnectionImpl conImpl, int len, PagedTempBuffer buff, Encoding enc)
		{
			locator = null;
			length = len;
			this.con = conImpl;
			this.isInitialized = true;
            this.clobEncoding = enc;
			this.clobData = buff;
		}

		//---------------------------------------------------------------------------
		// get the data : from the object locator or the clob data buffer.
		//  If we have a locator, this method obtains the actual Clob content and return that as a string.
		//  If the clob data buffer is available, we return the string from the contents of the buffer
		//  else we return null
		// Returns: the content of the Clob as a string or null.
		//---------------------------------------------------------------------------
		internal object getData()
		{
			if (!isInitialized)
				readClobData();
			
			if (clobData == null)
				return System.DBNull.Value;
			else 
			{
				// The encoding is resolved lazily and cached, since a freed locator leaves it
				// null.
				if (this.clobEncoding == null)
					this.clobEncoding = this.con.Communication.ServerEncoding;
				byte[] dataBytes = clobData.ReadBytes(0, length);
				return this.clobEncoding.GetString(dataBytes, 0, dataBytes.Length);
			}
		}


		//---------------------------------------------------------------------------
		// copy from position fieldOffset of source Clob to the buffer 
		//  fieldOffset: specifies read starting index
		//  buffer:  destination buffer to be filled with the decoded characters
		//  bufferOffset:  specifies index where copy starts in buffer
		//  length: amount of bytes to read
		// Return Value: number of chars actually written to the destination buffer 
		//---------------------------------------------------------------------------
        internal long GetChars(long fieldOffset, char[] buffer, int bufferOffset, int length, System.Text.Encoding enc)
		{
            System.Text.Encoding encoding = enc;
            // Despite the name this caps bytes per read, not characters.
            int charCountBlock = 16 * 1024 - 1;
            byte[] dataBytes;
            int restCharCount = 0;
			int totDataCount = 0;
			bool isComplete = false;

			if (!isInitialized)
				readClobData();

			if (clobData == null)
				return 0;

            // A null column encoding falls back to the server encoding.
            if (encoding == null)
                encoding = con.Communication.ServerEncoding;
            Decoder decoder = encoding.GetDecoder();

			do 
			{
				// The count is in bytes read from the buffer, not characters, so multi-byte
				// encodings yield fewer chars than length.
				int restByteslCount = length - totDataCount;
				if (restByteslCount <= charCountBlock)
					charCountBlock = restByteslCount;

				
				dataBytes = clobData.ReadBytes((int)fieldOffset + totDataCount, charCountBlock);
				if (dataBytes != null && dataBytes.Length > 0)
				{
					if (dataBytes.Length == restByteslCount)
						isComplete = true;
                    totDataCount += dataBytes.Length;

                    // Convert the byte array into char array.
                    restCharCount += decoder.GetChars(dataBytes, 0, dataBytes.Length, buffer, (bufferOffset + restCharCount), isComplete);
				}
				else 
					isComplete = true;
				
			} while (!isComplete);

            // Returns characters written, which can differ from bytes consumed.
            return restCharCount;
		}

		//  Internal Methods: read Clob's data from server
		private void readClobData()
		{
			// Marked first so a failing fetch is not repeated on later calls.
			this.isInitialized = true;
			// Get Data from server.
			DRDAByteOrderedDataReader tempReader = con.Communication.createReader(); 
			tempReader.setToBigEndian();

			DB2ParameterCollection parameters = new DB2ParameterCollection();
            parameters.Add(new DB2Parameter("locator", DB2DbType.Binary));
			parameters[0].Direction = System.Data.ParameterDirection.Input;
			parameters[0].Value = locator;

            // Create a DRDAParameter for a LOB locator type.
            DRDAParameter drdaParam = new DRDAParameter(parameters[0], 27, 4, 0, false, null);
            drdaParam.isLobLocator = true;
            parameters[0].m_drdaParam = drdaParam;

            // Get an available static section for read from a LOB locator statement.
            DRDAPkgNamCsn pkgNamObj = con.getStaticPackageSectionObject(DRDAStaticStmtType.READ_CLOB);

            // Create a DRDAExecuteStaticStmtRequest object to hold the parameter
            // information to be used in the Execute Static SQL Request.
            DRDAExecuteStaticStatementRequest request = new DRDAExecuteStaticStatementRequest(con, con.Communication, tempReader, con.Communication.Writer, pkgNamObj);
			request.Parameters = parameters;
			request.chainCommit = false;
            request.lobLocParam = drdaParam;

			// Write the DRDA sequence of commands to read length and data of Clob object
			request.writeEXCSQLSTT();

			// Submit the request and receive the reply
			request.submitRequest(-1);

			// Process the reply
			request.processMode = 1;
			request.processReply();

			if (request.IntoParameters != null && request.IntoParameters[0].Value != null &&
				request.IntoParameters[0].Value != System.DBNull.Value)
			{
				DB2ClobImpl clob = (DB2ClobImpl)request.IntoParameters[0].Value;
				this.clobData = clob.clobData;
				// The encoding returned with the fetched Clob replaces the one given at
				// construction.
				this.clobEncoding = clob.clobEncoding;
				this.length = clob.length;
			}
			else
			{
				// Locator was freed
				this.clobData = null;
				// Clearing the encoding makes getData fall back to the server encoding.
				this.clobEncoding = null;
				this.length = 0;
			}
		}
	}
}
