using System;
using System.Text;
using System.Data;
using System.Data.Common;
using MiviTra.Utility;
using JalroNia.DB2.DRDA;
namespace JalroNia.DB2
{
	/// <summary>
	/// Implements the DbClob methods of the result set
	/// </summary>
	// !!! Do not remove must be used by driver for automatic client rerouting support !!!
	internal class DB2DbClobImpl
	{
		/// <summary>
		/// Revision marker string; nothing in the shown code reads it.
		/// </summary>
		internal const string footprint = "$Revision:   1.1  $";
		internal DB2ConnectionImpl con;
		private int length;
		private UtilPagedTempBuffer dbclobData;
		private byte[] locator;
		private bool isInitialized;
		// See bug 16821. This is only used if the user is copying data as UNICODE in the CopyFrom/ToServer API
		// where certain partners want UCS2 for their graphic columns. But we should
		// NOT implement any generic UCS2 support since that can break regular Xml column UNICODE data support.
		public Encoding dbclobEncoding;
		/// <summary>
		/// Server-side locator form: length -1 and not initialized until the first read fetches the
		/// data over the connection.
		/// </summary>
		internal DB2DbClobImpl(DB2ConnectionImpl conImpl, byte[] locator, Encoding enc)
		{
			this.locator = locator;
			this.length = -1;
			this.con = conImpl;
			this.isInitialized = false;
			this.dbclobEncoding = enc;
		}

		// Used for the input parameter scenario
		internal DB2DbClobImpl(DB2ConnectionImpl conImpl, int len, UtilPagedTempBuffer buff, Encoding enc)
		{
			this.locator = null;
			this.length = len;
			this.con = conImpl;
			this.isInitialized = true;
			this.dbclobEncoding = enc;
			this.dbclobData = buff;
		}

		// Get the dbclob as a string
		internal object getData()
		{
			if (!isInitialized)
				readDbClobData();

			// A null database value gives DBNull instead of an empty string.
			if (this.dbclobData == null)
			{
				return System.DBNull.Value;
			}
			else
			{
                // With no encoding given, the server's double-byte encoding is used and kept for
                // later calls.
                if (this.dbclobEncoding == null)
                    this.dbclobEncoding = this.con.Communication.ServerDBCSEncoding;
                byte[] buffer = this.dbclobData.read(0, length);
                return this.dbclobEncoding.GetString(buffer, 0, buffer.Length);
			}
		}

		// Calculate the # of characters in DBCLOB after converion.
		// the GetChars() calculation does not seem to work with certain
		// combination of data. (See bug1167)
		internal long GetChars(
			long			fieldOffset, 
			char[]			buffer, 
			int				bufferOffset, 
			int				length,
			Encoding			enc)
		{
			//  Encoding type will be derived from the code page from the server unless 
			//  enc is mentioned. Hence if its null we derive at initialisation itself.
			Encoding encoding = enc;

			// Bytes are decoded in chunks of at most 16383. For example, length 40000 from offset
			// 0 reads 16383, 16383 and then 7234, stopping because the last chunk equals what
			// remained.
			int bytesToRead = 16383;
			byte[] b;
			int numchars = 0;
			int ioffset = 0;
			bool flag = false;

			if (!isInitialized)
				readDbClobData();

			if (encoding == null)
				encoding = con.Communication.ServerDBCSEncoding;
			Decoder decoder = encoding.GetDecoder();

			do
			{
				// mod counts bytes left against length only, not length minus fieldOffset, so a
				// nonzero fieldOffset can ask for bytes past the end.
				int mod = length - ioffset;
				if (mod <= 16383) 
					bytesToRead = mod;

				b = this.dbclobData.read((int)(fieldOffset + ioffset),bytesToRead);       

				// An empty or null read also stops the loop, so a short buffer cannot loop
				// forever.
				if (b!=null && b.Length>0)
				{
					if (b.Length == mod) 
						flag = true;
					ioffset += b.Length;
					// numchars is the total characters written into buffer; the length parameter
					// does not limit it, so buffer must have room for the whole decoded value.
					numchars += decoder.GetChars(b, 0, b.Length, buffer, bufferOffset + numchars, flag);
				}
				else
					flag = true;
			}
			while (!flag);
		
			return numchars;
		}

		// Get the dblcob data from the server
		private void readDbClobData()
		{
			// Set first, so a failed fetch is not retried on the next call.
			isInitialized = true;

			DRDAByteOrderedDataReader reader = con.Communication.createReader();
			reader.setToBigEndian();

			DB2ParameterCollection parameters = new DB2ParameterCollection();
			DB2Parameter p = new DB2Parameter("locator", DB2DbType.Binary);
			p.Direction = ParameterDirection.Input;
			p.Value = locator;
			parameters.Add(p);
			// The locator goes to the server as a LOB locator input parameter to a static package
			// section.
			DRDAParameter drdaP = new DRDAParameter(p, 29, 4, 0, false, null);
			drdaP.isLobLocator = true;
			p.m_drdaParam = drdaP;

			DRDAPkgNamCsn sectNum = con.getStaticPackageSectionObject(DRDAStaticStmtType.READ_DBCLOB);
			DRDAExecuteStaticStatementRequest r = new DRDAExecuteStaticStatementRequest(con, con.Communication, reader, con.Communication.Writer, sectNum);

			r.Parameters = parameters;
			// The locator is only valid inside the current unit of work, so no commit is chained
			// onto this execute.
			r.chainCommit = false;         // Don't chain commit with this exec
			r.lobLocParam = drdaP;

			r.writeEXCSQLSTT();
			r.submitRequest(-1);
			// Mode 1 processes the reply as output parameters, which fill IntoParameters.
			r.processMode = 1;	// (get params)
			r.processReply();

			// The server returns a new DB2DbClobImpl holding the data; its buffer, encoding and
			// length are taken over. A null value leaves length 0 and dbclobData null, so getData
			// returns DBNull.
			if (r.IntoParameters != null && 
				r.IntoParameters[0].Value != null && 
				!((r.IntoParameters[0].Value as System.DBNull) == System.DBNull.Value))
			{
				DB2DbClobImpl data = (DB2DbClobImpl)r.IntoParameters[0].Value;
				dbclobData = data.dbclobData;
				dbclobEncoding = data.dbclobEncoding;
				length = data.length;
			}
			else
			{
				dbclobData = null;
				dbclobEncoding = null;
				length = 0;
			}
		}

	}
}
