/*
 * Builds the DRDA command stream that binds SQL statements into a server package: a begin-bind
 * command, a bind-statement command per SQL statement with its text and parameter descriptions, an
 * end-bind command, and a command that drops the package. The constructor copies collection,
 * isolation level, qualifier, owner and database from the connection and builds one package
 * consistency token that every command reuses, with its section number updated per statement. Each
 * writer method opens a packet header, writes a command code point and its parameters, then
 * patches the code point and packet lengths once the body is known. processCodePoint handles the
 * replies, resetting communication overrides on bind reply codes and raising errors for bind-state
 * conflicts.
 */
using System;
using System.Data;
using JalroNia.DB2;

namespace JalroNia.DB2.DRDA
{
	internal class DRDABindRequest : DRDARequest
	{
		internal new const string footprint = "$Revision:   1.9  $";

		// Package attributes.
		internal virtual string PackageName
		{
			get
			{
				return m_packageName;
			}
			set
			{
				// Keeps the consistency token in step; the commands write the token, not
				// m_packageName, so assigning the field directly would leave them on the old name.
				m_packageName = value;
				PackageConsistencyToken.PackageName = value;
			}
		}

		internal DRDABindParameterCollection ParameterDescriptions
		{
			get
			{
				return m_parameterDescriptions;
			}
			set
			{
				m_parameterDescriptions = value;
			}
		}

		internal virtual IsolationLevel IsolationLevel
		{
			get
			{
				return m_isolationLevel;
			}
			set
			{
				m_isolationLevel = value;
			}
		}

		// Attributes
		protected internal string m_packageName;
		/// <summary>
		/// Assigned by writeBNDSQLSTT and read by writeSQLSTTVRB while that call is in progress.
		/// </summary>
		private DRDABindParameterCollection m_parameterDescriptions;

		protected IsolationLevel m_isolationLevel;
		protected String m_defaultQualifier;
		protected String m_packageOwner;
		protected String m_collectionId;
		protected String m_packageVersion;
		protected int m_dynamicSections;

		internal DRDABindRequest(DB2ConnectionImpl implConn,DRDACommunication comm, DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer) 
			: base (implConn, comm, reader, writer)
		{
			m_packageName = string.Empty;
			m_collectionId = implConn.CollectionId;
			m_isolationLevel = implConn.IsolationLevel;
			m_defaultQualifier = implConn.DefaultQualifier;
			m_packageOwner = implConn.PackageOwner;
			m_database = implConn.Database;
			m_packageVersion = DEFAULT_VERNAME_PROP;
			// The token starts with the still-empty package name, so setting PackageName later is
			// what gives the commands a real package name.
			PackageConsistencyToken = new DRDAPkgNamCsn(DataBase,m_collectionId,m_packageName,1,null);
		}

		/// <summary>
		/// Maps a one-letter code, ignoring case, to U ReadUncommitted, C ReadCommitted, R
		/// RepeatableRead or S Serializable; for example "r" becomes "R" and gives RepeatableRead.
		/// Any other code returns the out-of-range value -1, which writeBGNBND sends as NOCOMMIT,
		/// and a null code throws from ToUpper.
		/// </summary>
		internal static IsolationLevel IsolCode2IsolationLevel(string isolCode)
		{
			string isolCodeUpper = isolCode.ToUpper();
			if(isolCodeUpper.Equals("U")) 
			{
				return IsolationLevel.ReadUncommitted;
			}
			else if(isolCodeUpper.Equals("C")) 
			{
				return IsolationLevel.ReadCommitted;
			}
			else if(isolCodeUpper.Equals("R"))
			{
				return IsolationLevel.RepeatableRead;
			}
			else if(isolCodeUpper.Equals("S"))
			{
				return IsolationLevel.Serializable;
			}
			else
			{
				return (IsolationLevel)(-1);
			}
		}

		internal virtual void writeBGNBND()
		{
			// writePacketHeader and writeCodePoint return positions that writePacketLength and
			// writeCodePointLength patch once the body is written.
			int begindss = writer.writePacketHeader(1,0);

			int svrcod = writer.writeCodePoint(CodePoint.BGNBND); // Command

			// write the database name
			writer.writeInt16( Math.Max(22,DataBase.Length+4) ); // length
			writer.writeInt16((short)(CodePoint.RDBNAM)); // code point
			// The name is padded to at least 18 characters, so the length above is at least 22
			// (name plus 4 header bytes); a 7-character name goes out as 18 characters with length
			// 22, and a 25-character name goes out unpadded with length 29.
			writer.writeString(DataBase.PadRight(Math.Max(18,DataBase.Length)));

			writer.writePKGNAMCT(PackageConsistencyToken);

			// PRPDAAGLVL
			if((comm.DDMAgentLevel >= 6) && comm.ServerType == DRDAPlatform.MVS)
			{
			}

			// write the release bound package code point
			writer.writeInt16( 0x0006 ); 
			// Each fixed option here is 6 bytes: a 2-byte length, a 2-byte code point and a 2-byte
			// value.
			writer.writeInt16( (short)CodePoint.RELEASE ); 
			writer.writeInt16( (short)CodePoint.UNTIL_COMMIT );

			// AS400 servers are not sent the CNTINTSTR option.
			if (comm.ServerType != DRDAPlatform.AS400)
			{
				writer.writeInt16( 0x0006 );  
				writer.writeInt16( (short)CodePoint.CNTINTSTR );
				writer.writeInt16( 0x001f ); 
			}

			if(m_defaultQualifier != null)
			{
				// The length is taken from the padded value so it matches the bytes written.
				string qualifier = m_defaultQualifier.PadRight(Math.Max(18,DataBase.Length));
				writer.writeInt16( qualifier.Length+4 );  
				writer.writeInt16( CodePoint.QUALIFIER );
				writer.writeString(qualifier);
			}

			// Isolation Level
			short tranlevel = (short)0;
			// Serializable is sent as READ_STABILITY and the -1 value from IsolCode2IsolationLevel
			// as NOCOMMIT; any other level not listed throws before the rest of the command is
			// written.
			if(m_isolationLevel == IsolationLevel.ReadUncommitted)
				tranlevel = (short)CodePoint.READ_UNCOMMITTED;
			else if(m_isolationLevel == IsolationLevel.ReadCommitted)
				tranlevel = (short)CodePoint.READ_COMMITTED;
			else if(m_isolationLevel == IsolationLevel.RepeatableRead)
				tranlevel = (short)CodePoint.REPEATABLE_READ;
			else if(m_isolationLevel == IsolationLevel.Serializable)
				tranlevel = (short)CodePoint.READ_STABILITY;
			else if(m_isolationLevel == (IsolationLevel)(-1))
				tranlevel = (short)CodePoint.NOCOMMIT;
			else
				throw DB2Exception.create(DB2ExceptionReason.INVALID_TRANSACTION_LEVEL,m_isolationLevel.ToString());

			writer.writeInt16( (short)0x0006 );  
			writer.writeInt16( (short)CodePoint.CNTINTEG );
			writer.writeInt16( (short)tranlevel );

			if(m_packageOwner != null)
			{
				// The owner has variable length, so its length is patched after the string is
				// written.
				int ownerPosition = writer.writeCodePoint(CodePoint.PKGOWNID);
				writer.writeString(m_packageOwner);
				writer.writeCodePointLength(ownerPosition);
			}

            // write the default date/time parameters to produce an ISO format
            writer.writeInt16(0x0006);
            // Requests ISO date and time formats along with the further fixed options; the last
            // option is written with literal numbers.
            writer.writeInt16((short)CodePoint.DATFMT);
            writer.writeInt16((short)CodePoint.ISO);
            writer.writeInt16(0x0006);
            writer.writeInt16((short)CodePoint.TIMEFMT);
            writer.writeInt16((short)CodePoint.ISOMODE);
            writer.writeInt16(0x0006);
            writer.writeInt16((short)CodePoint.CURRENTSQLID);
            writer.writeInt16((short)CodePoint.QTLOCAL);
            writer.writeInt16(0x0006);
            writer.writeInt16((short)CodePoint.BINDOPTIONS);
            writer.writeInt16((short)CodePoint.RUNTIME);
            writer.writeInt16(0x0006);
            writer.writeInt16((short)0x2120);
            writer.writeInt16((short)0x2426);
			// The command length is patched first, then the packet length that encloses it.
			writer.writeCodePointLength(svrcod);
			
			writer.writePacketLength( begindss );
		}

		/// <summary>
		/// Writes one descriptor per parameter in little-endian order: precision, scale, length,
		/// type, CCSID, a reserved zero, the name, a zero 32-bit value and, at SQLAM level 7 or
		/// higher, a 0xFF byte.
		/// </summary>
		private void writeSQLSTTVRB()
		{
			try
			{
				writer.encodeInBigEndian = false;
				// The parameter count goes out as 16 bits ahead of the descriptors.
				writer.writeInt16((short)ParameterDescriptions.Count); // # parameters 
				for(int i=0; i<ParameterDescriptions.Count; i++)
				{
					DRDABindParameter stinfo = ParameterDescriptions[i];
					writer.writeInt16( (short)stinfo.Precision );
					writer.writeInt16( (short)stinfo.Scale );

					if(comm.SQLAMLevel >= 6 || comm.ServerType == DRDAPlatform.AS400)
						writer.writeInt64( (long)stinfo.Length );
					else
						writer.writeInt32( (int)stinfo.Length );

					writer.writeInt16((short)stinfo.DB2Type);
					writer.writeInt16(stinfo.CCSID);
					writer.writeInt16((short)0x0); // Reserved

					string varName = stinfo.Name; // Variable name
					if(varName != null)
					{
						// The name alone is written big-endian in the client encoding, and the
						// writer then returns to EBCDIC and little-endian for the remaining
						// fields; a null name is written as a zero length.
						writer.encodeInBigEndian = true;
						writer.Encoding = comm.ClientEncoding;
                        writer.writeStringWithLength16(varName);
						writer.Encoding = comm.EbcdicEncoding;
						writer.encodeInBigEndian = false;
					}
					else
						writer.writeInt16( 0x0 );
					
					writer.writeInt32( (int)0x0 );

					if(comm.SQLAMLevel >= 7) // Extended Name
						writer.writeInt8(0xff);

				} // for

				// Restores big-endian order for the writes that follow this object.
				writer.encodeInBigEndian = true;
			} // try
			catch(Exception)
			{
				// Any failure while writing the descriptors reaches the caller as a plain
				// Exception with a fixed message.
				throw (new Exception("Error, can't convert!"));
			}
		}

		/// <summary>
		/// Writes up to three objects: the BNDSQLSTT command naming database, package and section,
		/// the SQL text in SQLSTT, and the SQLSTTVRB descriptors when paramCollection is not null.
		/// The second writePacketHeader argument is 80 exactly when another object follows in this
		/// call and 0 on the last one.
		/// </summary>
		public virtual void writeBNDSQLSTT(string sql, int sectionNumber, DRDABindParameterCollection paramCollection)
		{
			ParameterDescriptions = paramCollection;

			// Start the Bind SQL Structured Variable command.
			int beginbnd = writer.writePacketHeader(1,80);

			int bndsqlsttOffset = writer.writeCodePoint(CodePoint.BNDSQLSTT); // Command

			// write the database name
			writer.writeInt16( Math.Max(22,DataBase.Length+4) ); // length
			writer.writeInt16( CodePoint.RDBNAM ); // code point
			writer.writeString(DataBase.PadRight(Math.Max(18,DataBase.Length)));

			// Write PKGNAMCSN
			PackageConsistencyToken.SectionNumber = sectionNumber;
			writer.writePKGNAMCSN(PackageConsistencyToken);

			// An 8-byte parameter: 2-byte length, 2-byte code point and the 4-byte section number.
			writer.writeInt16(0x08); 
			writer.writeInt16(CodePoint.RBDSQLCSTCS); 
			writer.writeInt32(sectionNumber); 
			writer.writeCodePointLength(bndsqlsttOffset);
			writer.writePacketLength( beginbnd );

			// Write SQLSTT (BNDSQLSTT output directory)
			int sqlsttOffset;
			if(paramCollection != null)
				sqlsttOffset = writer.writePacketHeader(3,80);
			else
				sqlsttOffset = writer.writePacketHeader(3,0);

			int cid = writer.writeCodePoint(CodePoint.SQLSTT);
			writer.Encoding = comm.ClientEncoding;
			// Above SQLAM level 6 the text gets a 0xFF byte, a zero byte and a 32-bit length
			// prefix; otherwise a zero 16-bit value and a 16-bit length prefix. Either way it is
			// encoded in the client encoding, and the writer is switched back to EBCDIC
			// afterwards.
			if(comm.SQLAMLevel > 6)
			{
				writer.writeUInt8(0xFF);
				writer.writeUInt8(0x0);   // CCSID for Data
				writer.writeStringWithLength32(sql);
			}
			else
			{
				writer.writeInt16( 0x0 );
				writer.writeStringWithLength16(sql);
			}
			writer.Encoding = comm.EbcdicEncoding;
			writer.writeCodePointLength(cid);
			// Patch the length
			writer.writePacketLength( sqlsttOffset );

			if(paramCollection != null)
			{
				// Write SQLSTTVRB
				int sqlstvrbOffset = writer.writePacketHeader(3,0);
				int svbvrbOffset = writer.writeCodePoint(CodePoint.SQLSTTVRB);
				writeSQLSTTVRB();
				writer.writeCodePointLength(svbvrbOffset);
				// Patch the length
				writer.writePacketLength( sqlstvrbOffset );
			}
		}

		/// <summary>
		/// Ends the bind for the package named in the token; PKGSN with the highest section number
		/// is sent only when maxSecNum is positive, so 0 omits it.
		/// </summary>
		public virtual void writeENDBND(int maxSecNum)
		{
			int begincom = writer.writePacketHeader(1,0);
			int endsqlsOffset = writer.writeCodePoint(CodePoint.ENDBND); // Command

			writer.writeInt16( Math.Max(22,DataBase.Length+4) ); // Length
			writer.writeInt16( CodePoint.RDBNAM );  // code point
			writer.writeString(DataBase.PadRight(Math.Max(18,DataBase.Length)));

			writer.writePKGNAMCT(PackageConsistencyToken);

			if(maxSecNum > 0)
			{
				writer.writeInt16( 0x06 );
				writer.writeInt16( CodePoint.PKGSN );
				writer.writeInt16( maxSecNum );
			}

			writer.writeCodePointLength(endsqlsOffset );
			writer.writePacketLength( begincom );
		}

		/// <summary>
		/// Drops the package named by the token, sending m_packageVersion (DEFAULT_VERNAME_PROP
		/// from the constructor) as PKGVER.
		/// </summary>
		public virtual void writeDRPPKG()
		{
			int begincom = writer.writePacketHeader(1,0);
			int drppkgOffset = writer.writeCodePoint(CodePoint.DRPPKG); // Command

			writer.writeInt16( Math.Max(22,DataBase.Length+4) ); // length
			writer.writeInt16( CodePoint.RDBNAM ); // code point
			writer.writeString(DataBase.PadRight(Math.Max(18,DataBase.Length)));

			writer.writePKGNAM(PackageConsistencyToken);

			int versionOffset = writer.writeCodePoint( CodePoint.PKGVER );
			writer.writeString(m_packageVersion);
			writer.writeCodePointLength( versionOffset );

			writer.writeCodePointLength( drppkgOffset );
			writer.writePacketLength( begincom );
		}

		/*
			This function parses the attributes of the incoming reply data stream.
			Each reply object will override this function to perform reply specific
			parsing.  

			If true is return, it will tell the caller to continue parsing,
			else parsing ends.
		*/

		internal override bool processCodePoint(short length, short codePoint)
		{
			try
			{
				switch(codePoint)
				{
					// ENDBNDCRM and BNDCRTRM only reset overrides and let parsing continue;
					// BNDVLDRM and CMDNSPRM reset overrides and then throw bind-active and
					// bind-not-active errors; any other code point goes to the base class.
					case CodePoint.ENDBNDCRM:
						comm.ResetOverrides();
						break;
					case CodePoint.BNDCRTRM:
						comm.ResetOverrides();
						break;
					case CodePoint.BNDVLDRM:
						comm.ResetOverrides();
						throw DB2Exception.create(DB2ExceptionReason.BIND_PROCESS_ACTIVE);
                    case CodePoint.CMDNSPRM:
                        comm.ResetOverrides();
                        throw DB2Exception.create(DB2ExceptionReason.BIND_PROCESS_NOT_ACTIVE);
                    default:
                        return base.processCodePoint(length, codePoint);
				}
			}
			catch(MiviTra.Utility.UtilException ue)
			{
				throw ue;
			}

			// Only the two reply codes that break out of the switch reach this point, and true
			// tells the caller to keep parsing.
			return true;
		}
	}
}
