namespace JalroNia.DB2.DRDA
{
	using MiviTra.Utility;
	using System;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Net.Sockets;
	using System.Text;

	/// <summary><para>Provides a mechanism for writing byte swapped values such as shorts, ints, etc to the socket</para></summary>
	///
	/// <include file='DB2JCC_JavaDoc.xml' path='class[@name="JalroNia.DB2.DRDA.DRDAByteOrderedDataWriter"]/*'/>
	sealed class DRDAByteOrderedDataWriter
	{
		// using internal, so that the constant is accessible within the include file. 
		internal const string footprint = "$Revision:   1.17  $";

		/// <summary>
		/// Setting Position to this value moves the insert point to the end of the data written so
		/// far.
		/// </summary>
		internal const int END_OF_BUFFER = int.MaxValue;

		// DRDA communication object
		internal DRDACommunication comm;

		/// <include file='DB2JCC_JavaDoc.xml' path='field[@name="setToLittleEndian"]/*'/>
		internal bool encodeInBigEndian;
		private Encoding currentEncoding;

		DRDATcpClient socket;
		NetworkStream socketOutputStream;

		byte[] requestBuffer;
		int currentBufferInsertPosition;
		int numBytesPlacedInBuffer;
		int bufferSizeIncrement;

		byte[] staticByteArray;
		private UtilTempBuffer tempBuffer;

		internal short corrid = 0;

		// Stores the last package name written to the buffer. We are doing token caching only for that package
		private string lastPackageNameWritten = null;
		private int tokenCacheSize = 0;             // length of token cache
		private byte[] pkgTokenCache = null;        // token cache in bytes


		internal bool isLittleEndian
		{
			get
			{
				return !encodeInBigEndian;
			}
		}

		internal Encoding Encoding
		{
			get
			{
				return currentEncoding;
			}
			set
			{
				currentEncoding = value;
			}
		}

		internal int Position
		{
			get
			{
				return currentBufferInsertPosition;
			}
			set
			{
				// Negative values clamp to 0. Values past the filled data, or END_OF_BUFFER, clamp
				// to the end of the data. Moving back lets later writes overwrite length fields
				// already reserved there.
				if (value < 0)
					currentBufferInsertPosition = 0;
				else if (value > this.numBytesPlacedInBuffer || value == END_OF_BUFFER)
					currentBufferInsertPosition = this.numBytesPlacedInBuffer;
				else
					currentBufferInsertPosition = value;
			}
		}

		internal DRDAByteOrderedDataWriter(DRDACommunication commObj, Encoding encObj)
		{
			comm = commObj;
			corrid = 0;
			currentEncoding = encObj;

			socket = comm.Socket;

			encodeInBigEndian = true;
			// This is the shared scratch array for string encoding, filler bytes and stream
			// copies.
			staticByteArray = new byte[256];    // temporary byte array for writing string values

			currentBufferInsertPosition = 0;
			numBytesPlacedInBuffer = 0;

			bufferSizeIncrement = 4096; // 4K

			requestBuffer = new byte[bufferSizeIncrement];

			// If getting the stream fails, the error is swallowed and the stream is left null. The
			// failure then shows up only when send runs.
			try
			{
				socketOutputStream = socket.GetStream();
			}
			catch (Exception)
			{
			}
		}



		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="setToLittleEndian"]/*'/>
		internal void setToBigEndian()
		{
			encodeInBigEndian = true;
		}

		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="setToLittleEndian"]/*'/>
		internal void setToLittleEndian()
		{
			encodeInBigEndian = false;
		}

		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="isInBigEndian"]/*'/>
		internal bool isInBigEndian()
		{
			return encodeInBigEndian;
		}

		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="empty"]/*'/>
		internal void empty()
		{
			currentBufferInsertPosition = 0;
			numBytesPlacedInBuffer = 0;
		}

		private void assureBufferSpace(int numBytes)
		{
			int currentBufferSize = (requestBuffer == null ? 0 : requestBuffer.Length);

			if (currentBufferInsertPosition + numBytes <= currentBufferSize)
				return;

			// Grows by the request rounded up to a whole increment, and the increment then
			// doubles. Example: 4096 bytes in use, 5000 more needed and an increment of 4096 gives
			// 4096 + 4096 + 4096 = 12288 bytes, with the next increment 8192. The room check
			// compares against the insert position, not the filled count.
			int numBytesToAllocate = currentBufferSize +
				(numBytes / bufferSizeIncrement) * bufferSizeIncrement +
				((numBytes % bufferSizeIncrement == 0) ? 0 : bufferSizeIncrement);

			byte[] newBuffer = new byte[numBytesToAllocate];
			bufferSizeIncrement *= 2;

			// copy data to the new buffer
			if (requestBuffer != null && numBytesPlacedInBuffer != 0)
				Array.Copy(requestBuffer, 0, newBuffer, 0, numBytesPlacedInBuffer);

			// point to the new buffer
			requestBuffer = newBuffer;
		}

		// Shift the data to the right by the specified number of bytes
		private void shiftRight(int startPos, int numBytesToShift)
		{
			// Room is checked against the filled count, so the tail can be moved right without
			// running past the array. The freed gap is zeroed and the filled count grows by the
			// shift size.
			if (numBytesPlacedInBuffer + numBytesToShift > requestBuffer.Length)
			{
				this.assureBufferSpace(numBytesPlacedInBuffer + numBytesToShift - currentBufferInsertPosition);
			}

			for (int index = this.numBytesPlacedInBuffer - 1; index >= startPos; index--)
			{
				this.requestBuffer[index + numBytesToShift] = this.requestBuffer[index];
			}

			// Create some free space in the middle
			for (int index = 0; index < numBytesToShift; index++)
			{
				this.requestBuffer[startPos + index] = 0;
			}

			this.numBytesPlacedInBuffer += numBytesToShift;
		}

		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="empty"]/*'/>
		internal void putByte(byte b)
		{
			// Any more room?
			if (numBytesPlacedInBuffer + 1 > requestBuffer.Length)
				assureBufferSpace(1);

			// Store this byte
			requestBuffer[currentBufferInsertPosition++] = b;
			// Keep track of the amount of data in this packet
			if (currentBufferInsertPosition >= numBytesPlacedInBuffer)
				numBytesPlacedInBuffer = currentBufferInsertPosition;
		}

		internal void putArrayOfBytes(byte[] b, int offset, int len)
		{
			if (len <= 0)
				return;

			// Any more room?
			if (numBytesPlacedInBuffer + len > requestBuffer.Length)
				assureBufferSpace(len);

			// copy the data
			Array.Copy(b, offset, requestBuffer, currentBufferInsertPosition, len);
			// Position right after this data
			currentBufferInsertPosition += len;

			// Keep track of the amount of data in this packet
			if (currentBufferInsertPosition > numBytesPlacedInBuffer)
				numBytesPlacedInBuffer = currentBufferInsertPosition;
		}

		/// <returns>number of bytes written</returns>
		/// <summary><para>Write the bytes to the socket</para></summary>
		///
		/// <param name="b"><para>Array of bytes to write to the socket</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeBytes"]/*'/>
		internal int writeBytes(byte[] b)
		{
			if (b == null)
				return 0;
			putArrayOfBytes(b, 0, b.Length);
			return b.Length;
		}

		/// <returns>number of bytes written</returns>
		/// <summary><para>Write byte[] to the socket.</para></summary>
		///
		/// <param name="b"><para>Array of bytes to write to the socket</para></param>
		///
		/// <param name="offset"><para>Starting array index position (inclusive) in the array "b" for the write operation</para></param>
		///
		/// <param name="len"><para>Number of bytes from the array "b" to write</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeBytes"]/*'/>
		internal int writeBytes(byte[] b, int offset, int len)
		{
			if (b == null || len <= 0)
				return 0;

			putArrayOfBytes(b, offset, len);
			return len;
		}

		/// <returns>number of bytes written</returns>
		/// <summary><para>Write the specified number of bytes to the length so that the request matches the size</para></summary>
		///
		/// <param name="numBytesToAdd"><para>Number of bytes to add</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeFillerBytes"]/*'/>
		internal int writeFillerBytes(byte b, int numBytesToAdd)
		{
			// Filler is written in chunks of at most the scratch array size. Zero or negative
			// counts write nothing but are still returned unchanged.
			int copyLength = (numBytesToAdd) > staticByteArray.Length ?
				staticByteArray.Length : numBytesToAdd;

			// Populate a static array with the filler bytes
			for (int i = 0; i < copyLength; i++)
				staticByteArray[i] = b;

			for (int remain = numBytesToAdd; remain > 0; )
			{
				putArrayOfBytes(staticByteArray, 0, copyLength);

				remain -= copyLength;
				copyLength = Math.Min(remain, staticByteArray.Length);
			}

			return numBytesToAdd;
		}

		/// <returns>number of bytes written, always 1</returns>
		/// <summary>Write a signed byte to the socket.</summary>
		///
		/// <param name="b"><para>a signed byte to write to the socket.</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt8"]/*'/>
		internal int writeInt8(sbyte b)
		{
			this.putByte((byte)b);

			return 1;

		}

		/// <summary>Write a signed int to the socket.</summary>
		///
		/// <param name="v"><para>a signed integer (an 8 bit 2's complement value) to write to the socket.</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt8"]/*'/>
		internal void writeInt8(int v)
		{
			putByte((byte)v);
		}

		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt8"]/*'/>
		internal void writeUInt8(byte b)
		{
			// 8 bits, no conversion necessary
			putByte((byte)b);
		}

		/// <returns>number of bytes written, always 2 for signed short</returns>
		/// <summary><para>Write a 16 bit integer (2 bytes) to the socket</para></summary>
		///
		/// <param name="shortValue"><para>A 16 bit integer to write to the socket</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt16(short value)"]/*'/>
		internal int writeInt16(short shortValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(shortValue);
			// BitConverter uses machine order, so the bytes are reversed only when that differs
			// from the order this writer uses.
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 2);

			putArrayOfBytes(tempStorage, 0, 2);

			return 2;

		}

		/// <summary>Write a 16 bit signed integer (2 bytes) to  the socket.</summary>
		///
		/// <param name="v"><para> A 16 bit signed int to write to the socket.</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt16"]/*'/>
		internal void writeInt16(int v)
		{
			this.writeInt16((short)v);
		}

		/// <returns>number of bytes written, always 2 for unsigned short</returns>
		/// <summary><para>Write a 16 bit integer (2 bytes) to the socket</para></summary>
		///
		/// <param name="ushortValue"><para>A 16 bit unsigned integer to write to the socket</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeUInt16(ushort ushortValue)"]/*'/>
		internal int writeUInt16(ushort ushortValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(ushortValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 2);

			putArrayOfBytes(tempStorage, 0, 2);

			return 2;
		}

		/// <returns>number of bytes written, always 4 for signed int</returns>
		/// <summary><para>Write a 32 bit integer (4 bytes) to the socket</para></summary>
		///
		/// <param name="intValue"><para>A 32 bit integer to write to the socket</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt32(int value)"]/*'/>
		internal int writeInt32(int intValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(intValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 4);

			putArrayOfBytes(tempStorage, 0, 4);

			return 4;
		}

		/// <returns>number of bytes written, always 4 for unsigned int</returns>
		/// <summary><para>Write a 32 bit unsigned integer (4 bytes) to the socket</para></summary>
		///
		/// <param name="uintValue"><para>A 32 bit unsigned integer to write to the socket</para></param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeUInt32(uint value)"]/*'/>
		internal int writeUInt32(uint uintValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(uintValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 4);

			putArrayOfBytes(tempStorage, 0, 4);

			return 4;
		}

		/// <returns>number of bytes written, always 8 for bigint</returns>
		/// <summary><para>Write a 64 bit signed integer (8 bytes) to the socket</para></summary>
		///
		/// <param name="longValue">
		///			A 64 bit signed integer to write to the socket
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt64"]/*'/>
		internal int writeInt64(long longValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(longValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 8);

			putArrayOfBytes(tempStorage, 0, 8);

			return 8;
		}

		/// <returns>number of bytes written, always 8 for unsigned bigint</returns>
		/// <summary><para>Write a 64 bit unsigned integer (8 bytes) to the socket</para></summary>
		///
		/// <param name="ulongValue">
		///			A 64 bit unsigned integer to write to the socket
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeInt64"]/*'/>
		internal int writeUInt64(ulong ulongValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(ulongValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 8);

			putArrayOfBytes(tempStorage, 0, 8);

			return 8;
		}

		/// <returns>number of bytes written, always 4 for 32 bit IEEE float</returns>
		/// <summary><para>Write a 32 bit IEEE float (4 bytes) to the socket</para></summary>
		///
		/// <param name="floatValue">
		///			A 32 bit IEEE float to write to the socket
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeIEEE32BitFloat"]/*'/>
		internal int writeIEEE32BitFloat(float floatValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(floatValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 4);

			putArrayOfBytes(tempStorage, 0, 4);

			return 4;
		}

		/// <returns>number of bytes written, always 8 for 64 bit IEEE double</returns>
		/// <summary><para>Write a 64 bit IEEE double (8 bytes) to the socket</para></summary>
		///
		/// <param name="doubleValue">
		///			A 64 bit IEEE double to write to the socket
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeIEEE64BitDouble"]/*'/>
		internal int writeIEEE64BitDouble(double doubleValue)
		{
			byte[] tempStorage = BitConverter.GetBytes(doubleValue);
			if (isLittleEndian != BitConverter.IsLittleEndian)
				Array.Reverse(tempStorage, 0, 8);

			putArrayOfBytes(tempStorage, 0, 8);

			return 8;
		}

		/// <returns>the number of bytes written</returns>
		/// <summary><para>Write a string to socket without the length </para>
		/// </summary>
		///
		/// <param name="stringValue">
		///         the string to be written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeString"]/*'/>
		internal int writeString(string stringValue)
		{
			if (stringValue == null) return 0;

			int stringByteCount = currentEncoding.GetByteCount(stringValue);
			// The shared scratch array only grows to fit the encoded string, and is reused by the
			// other string and stream writers.
			if (stringByteCount > staticByteArray.Length) staticByteArray = new byte[stringByteCount];
			stringByteCount = currentEncoding.GetBytes(stringValue, 0, stringValue.Length, staticByteArray, 0);

			this.putArrayOfBytes(staticByteArray, 0, stringByteCount);

			return stringByteCount;
		}

		/// <returns>length of object written</returns>
		/// <summary><para>Write a string preceded by a 16 bit length in the return buffer</para>
		/// </summary>
		///
		/// <param name="stringValue">
		///         the string to be written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeStringWithLength16"]/*'/>
		internal int writeStringWithLength16(string stringValue)
		{
			if (stringValue == null) return 0;

			int stringByteCount = currentEncoding.GetByteCount(stringValue);
			if (stringByteCount > staticByteArray.Length) staticByteArray = new byte[stringByteCount];
			stringByteCount = currentEncoding.GetBytes(stringValue, 0, stringValue.Length, staticByteArray, 0);

			// The byte count, not the character count, goes into the prefix. With multibyte
			// encodings these can differ.
			writeUInt16((ushort)stringByteCount);
			this.putArrayOfBytes(staticByteArray, 0, stringByteCount);

			return stringByteCount + 2;
		}

		/// <returns>the number of bytes written</returns>
		/// <summary><para>Write a string preceded by a 32 bit length in the request object
		///    using the current character encoding</para>
		/// </summary>
		///
		/// <param name="stringValue">
		///         the string to be written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeStringWithLength32"]/*'/>
		internal int writeStringWithLength32(string stringValue)
		{
			if (stringValue == null)
				return 0;

			int stringByteCount = currentEncoding.GetByteCount(stringValue);
			if (stringByteCount > staticByteArray.Length) staticByteArray = new byte[stringByteCount];
			stringByteCount = currentEncoding.GetBytes(stringValue, 0, stringValue.Length, staticByteArray, 0);

			writeInt32(stringByteCount);
			this.putArrayOfBytes(staticByteArray, 0, stringByteCount);

			return stringByteCount + 4;
		}

		/// <returns>the position where the header starts</returns>
		/// <summary>Write a DDM object header</summary>
		///
		/// <param name="dssType">
		///          The type of DSS, either REQDSS, RPYDSS, OBJDSS, CONTDSS, DSSERRCD, DSSCONT, DSSEXP, RQSDSSCONT, OBJDSSCONT
		/// </param>
		///
		/// <param name="dssFlags">
		///          The flags for the DDS,
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writePacketHeader"]/*'/>
		internal int writePacketHeader(short dssType, short dssFlags)
		{
			int lastPosition = this.Position;
			// Two zero bytes hold the place for the length, which writePacketLength or
			// writeNewPacketHeaderWithLen fills in later.
			writeFillerBytes(0x00, 2);
			writeInt8(0xD0);
			writeUInt8((byte)((byte)dssType | (byte)dssFlags));
			// The correlation id advances for every header except those whose low nibble of the
			// type is 3. Those headers reuse the current id.
			if ((byte)(dssType & 15) != 3)
				corrid++;
			writeInt16(corrid);

			return lastPosition;
		}

		/// <summary>Write a new DDM object header with its length at the position specified in the request.</summary>
		///
		/// <param name="startPos">
		///   Position in the return buffer same as the one previously written
		/// </param>
		///
		/// <param name="dssType">
		///   The type of DSS
		/// </param>
		///
		/// <param name="dssFlags">
		///   The flags for the DDS
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeNewPacketHeaderWithLen"]/*'/>
		internal void writeNewPacketHeaderWithLen(int startPos, short dssType, short dssFlags)
		{
			int lastPosition = this.Position;
			this.Position = startPos;
			// The length is measured from startPos up to the insert position on entry. The same
			// header bytes are then rewritten in place, and the insert position is restored
			// afterwards.
			writeInt16(lastPosition - startPos);
			writeInt8(0xD0);
			writeUInt8((byte)((byte)dssType | (byte)dssFlags));
			if ((byte)(dssType & 15) != 3)
				corrid++;
			writeInt16(corrid);
			this.Position = lastPosition;
		}

		/// <summary>Write a DDM object length at the specified position</summary>
		///
		/// <param name="startPos">
		///          Position in the return buffer same as the one previously written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writePacketLength"]/*'/>
		internal void writePacketLength(int startPos)
		{
			int lastPosition = this.Position;
			this.Position = startPos;
			int length = lastPosition - startPos;

			if (length > 32767)
			{
				// Each 32767-byte segment after the first gets a 2-byte length inserted at its
				// start, so the data shifts right by 2 and the end position grows by 2 every pass.
				// A segment whose remaining length exceeds 32765 gets 65535, marking that more
				// segments follow. Example: 40000 bytes from startPos writes 65535 at startPos,
				// inserts 2 bytes at startPos+32767, and the end moves to 40002, so that segment's
				// length is 7235.
				int extendedLength = lastPosition - startPos;
				// Save a space for the continuation flag chain in the header
				writeInt16(65535);
				// Point to the next DDM header
				startPos += 32767;
				// Keep updating the DSS chain lengths
				while (startPos < lastPosition)
				{
					this.shiftRight(startPos, 2);
					lastPosition += 2;
					this.Position = startPos;
					extendedLength = lastPosition - startPos;

					if (extendedLength > 32765)
						length = 65535;
					else
						length = extendedLength;

					writeInt16(length);
					startPos += 32767;
				}
			}
			else
				writeInt16(length);
			this.Position = lastPosition;
		}

		/// <summary>Write a DDM code point preceded by space for its length</summary>
		///
		/// <param name="codePoint">
		///          The code point to write
		/// </param>
		///
		/// <returns>
		///          The position where the code point object starts
		/// </returns>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeCodePoint"]/*'/>
		internal int writeCodePoint(short codePoint)
		{
			int lastPosition = this.Position;
			writeFillerBytes(0x00, 2);
			writeInt16(codePoint);
			return lastPosition;
		}

		/// <summary>Write a DDM object length at the specified position</summary>
		///
		/// <param name="startPos">
		///          Position in the return buffer same as the one previously written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeCodePointLength"]/*'/>
		internal void writeCodePointLength(int startPos)
		{
			int lastPosition = this.Position;
			this.Position = startPos;
			int length = lastPosition - startPos;
			// Lengths above 32767 don't fit the 2-byte field. The object is rewritten as 0x8008
			// followed by the codepoint, then 4 inserted bytes holding the length minus 4, and the
			// end position moves forward by those 4 bytes. Example: a 40000-byte object gets 39996
			// in the 4-byte field and ends 4 bytes later.
			if (length > 32767)
			{
				// Indicate that this is an extended length DDM object
				writeInt16(0x8008);
				this.Position += 2;
				this.shiftRight(this.Position, 4);
				writeInt32(length - 4);
				lastPosition += 4;
			}
			else writeInt16(length);
			this.Position = lastPosition;
		}

		// ----------- FDODSA -----------

		/// <returns>last position to which the triplets are written</returns>
		/// <summary>Start writing the FDODSA triplets</summary>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeFDOTripletsStart"]/*'/>
		internal int writeFDOTripletsStart()
		{
			int lastPosition = this.Position;

			// We'll store the length here when this function returns
			this.writeFillerBytes(0x00, 1);

			return lastPosition;
		}

		/// <summary>Repair the FDODSA length at the specified position</summary>
		///
		/// <param name="startPos">
		///          Position in the return buffer same as the one previously written
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writeFDOTripletsLength"]/*'/>
		internal void writeFDOTripletsLength(int startPos)
		{
			int lastPosition = this.Position;
			this.Position = startPos;
			// The triplet length must fit in one byte, and higher bits are dropped by the cast.
			writeInt8((byte)(lastPosition - startPos));
			this.Position = lastPosition;
		}

		internal void writePKGToken(DRDAPkgNamCsn pkgNamCsn)
		{
			// Cache hits compare the database, collection and package names. When all match, the
			// bytes cached from the last write are sent again.
			string pkgCacheKey = pkgNamCsn.DatabaseName + "\0" + pkgNamCsn.CollectionId + "\0" + pkgNamCsn.PackageName;
			if (lastPackageNameWritten != null && lastPackageNameWritten.Equals(pkgCacheKey))
			{
				writeBytes(pkgTokenCache);
			}
			else
			{
				int tokenCacheStartLocation = Position;
				// Package names are always encoded in EBCDIC, and the writer's encoding stays
				// EBCDIC after this call.
				Encoding = comm.EbcdicEncoding;

				if (comm.DDMAgentLevel > DRDAConstants.DDM_AGENT_LEVEL_6)
				{
					// Account for overhead for 2-byte length and 2-byte codepoint for each token
					int pkgLength = Math.Max(18, pkgNamCsn.DatabaseName.Length) +
						Math.Max(18, pkgNamCsn.CollectionId.Length) + Math.Max(18, pkgNamCsn.PackageName.Length) + 8;
					if (pkgLength > 62)
					{
						// Longer names are written each with a 16 bit length
						writeStringWithLength16(pkgNamCsn.DatabaseName.PadRight(Math.Max(18, pkgNamCsn.DatabaseName.Length)));
						writeStringWithLength16(pkgNamCsn.CollectionId.PadRight(Math.Max(18, pkgNamCsn.CollectionId.Length)));
						writeStringWithLength16(pkgNamCsn.PackageName.PadRight(Math.Max(18, pkgNamCsn.PackageName.Length)));
					}
					else
					{
						writeString(pkgNamCsn.DatabaseName.PadRight(Math.Max(18, pkgNamCsn.DatabaseName.Length)));
						writeString(pkgNamCsn.CollectionId.PadRight(Math.Max(18, pkgNamCsn.CollectionId.Length)));
						writeString(pkgNamCsn.PackageName.PadRight(Math.Max(18, pkgNamCsn.PackageName.Length)));
					}
				}
				else
				{
					writeString(pkgNamCsn.DatabaseName.PadRight(Math.Max(18, pkgNamCsn.DatabaseName.Length)));
					writeString(pkgNamCsn.CollectionId.PadRight(Math.Max(18, pkgNamCsn.CollectionId.Length)));
					writeString(pkgNamCsn.PackageName.PadRight(Math.Max(18, pkgNamCsn.PackageName.Length)));
				}

				// The bytes just written are copied into the cache so a later call with the same
				// package name can resend them as they are.
				tokenCacheSize = Position - tokenCacheStartLocation;
				pkgTokenCache = new byte[tokenCacheSize];
				Array.Copy(requestBuffer, tokenCacheStartLocation, pkgTokenCache,
					0, tokenCacheSize);
				lastPackageNameWritten = pkgCacheKey;
			}
		} // writePKGToken

		/// <summary>Used to write appl.req. <code>pkgnamcsn</code></summary>
		///
		/// <param name="pkgNamCsn">
		///        00 DBnamMax - Database Name data
		///        18 RDBcolIDMax - relational database collection ID
		///        36 RDBpkgIDMax - relational database package ID
		///        54 RDBpkgidMax - relational database package ID
		///        72 RDBpkgconstkenByte - relational database package consistency token.
		///        80 RDB
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writePKGNAMCSN"]/*'/>
		internal void writePKGNAMCSN(DRDAPkgNamCsn pkgNamCsn)
		{
			int lastPosition = writeCodePoint(DRDAConstants.CP_PKGNAMCSN);
			writePKGToken(pkgNamCsn);
			// Write the consistency token as a string padded with ' '
			writeString(pkgNamCsn.ConsistencyToken.PadRight(Math.Max(8, pkgNamCsn.ConsistencyToken.Length)));
			writeInt16(pkgNamCsn.SectionNumber);
			writeCodePointLength(lastPosition);
		}

		/// <summary>Used to write appl.req. <code>PKGNAMCT</code></summary>
		///
		/// <param name="pkgNamCsn">
		///   Package name consisting of the database, member id, package name, version and consistency token
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writePKGNAMCT"]/*'/>
		internal void writePKGNAMCT(DRDAPkgNamCsn pkgNamCsn)
		{
			int lastPosition = writeCodePoint(DRDAConstants.CP_PKGNAMCT);
			writePKGToken(pkgNamCsn);
			writeString(pkgNamCsn.ConsistencyToken);
			writeCodePointLength(lastPosition);
		}

		/// <summary>Used to write <code>PKGNAM</code> in the DDM layer</summary>
		///
		/// <param name="pkgNamCsn">
		///   Package name consisting of the database, member id, package name, version and consistency token
		/// </param>
		///
		/// <include file='DB2JCC_JavaDoc.xml' path='method[@name="writePKGNAM"]/*'/>
		internal void writePKGNAM(DRDAPkgNamCsn pkgNamCsn)
		{
			int lastPosition = writeCodePoint(DRDAConstants.CP_PKGNAM);
			writePKGToken(pkgNamCsn);
			writeCodePointLength(lastPosition);
		}

		internal void writeXID(DB2Xid xid)
		{
			int lastPosition = writeCodePoint(DRDAConstants.CP_XID);
			writeInt32(xid.formatID);

			// A format id of -1 is written alone, with no id lengths or id bytes.
			if (xid.formatID != -1)
			{
				writeInt32(xid.gtrid.Length);
				writeInt32(xid.bqual.Length);
				writeBytes(xid.gtrid);
				writeBytes(xid.bqual);
			}

			writeCodePointLength(lastPosition);
		}

		internal void writeSQLStatement(string stmt)
		{
			int lastPosition = writeCodePoint(DRDAConstants.CP_SQLSTATEMENT);

			// At SQLAM 7 and above the statement is a 0 byte, then the statement with a 32-bit
			// length, then 0xFF, all in the client multibyte encoding. Below that it is a zero
			// short followed by a 16-bit-length string.
			if (comm.SQLAMLevel >= DRDAConstants.SQLAM_7)
			{
				Encoding = comm.ClientMBCSEncoding;

				writeUInt8(0);
				writeStringWithLength32(stmt);
				writeUInt8(0xFF);
			}
			else //SQLAM level 4 and 6 uses SQLSTATEMENT_LOB format
			{
				Encoding = comm.ClientEncoding;

				writeInt16(0);
				writeStringWithLength16(stmt);
			}

			// The encoding goes back to EBCDIC so the writes that follow aren't encoded with the
			// statement's encoding.
			Encoding = comm.EbcdicEncoding;
			writeCodePointLength(lastPosition);
		}

		internal int writeFixedDecimal(decimal bd, int precision, int scale)
		{
			int NUM;

			int byteArrayIndex = 0;
			byte[] packedBytes;
			// Packed decimal keeps the sign in the low nibble of the last byte: 0xD for negative,
			// 0xC otherwise.
			if (bd < decimal.Zero)
			{
				NUM = 0xD;
				bd = Decimal.Negate(bd);
			}
			else
				NUM = 0xC;

			//create a temporary numeric format string for packing
			StringBuilder pad = new StringBuilder(32);
			StringBuilder packFormatStringBuf = new StringBuilder(32);

			int i = 1;

			// This builds a format of precision-scale integer zeros plus scale fraction zeros.
			// Example: precision 8 and scale 2 give "000000.00", and 145.23 formats as
			// "000145.23".
			while (i <= precision - scale)
			{
				pad.Append("0");
				i++;
			}

			if (scale > 0)
			{
				pad.Append('.');
				i = 1;
				while (i <= scale)
				{
					pad.Append("0");
					i++;
				}
			}

			packFormatStringBuf.Append(pad);

			string packFormatString = packFormatStringBuf.ToString();
			//formatString should look something like "000000.00" (bigd containing 145.23 would produce "000145.23")

			string bigdString =
				bd.ToString(packFormatString, CultureInfo.InvariantCulture);

			if (scale > 0)
			{
				//to pack correctly the numeric string needs to have decimal point inserted
				// at correct location each scale
				if ((bigdString.IndexOf('.')) != (precision - scale))
				{
					throw DB2Exception.create(DB2ExceptionReason.DRDACONVERSION_ERROR);
				}
			}
			else
			{
				if (bigdString.Length > precision) throw DB2Exception.create(DB2ExceptionReason.DRDACONVERSION_ERROR);
			}

			// There is one nibble per digit plus the sign nibble. Example: precision 5 gives 3
			// bytes, and precision 4 gives 3 bytes with a leading zero nibble.
			int packArraySize = precision / 2 + 1;
			packedBytes = new byte[packArraySize];

			byteArrayIndex = packArraySize;
			// back up and get set to put the sign in
			byteArrayIndex--;
			packedBytes[byteArrayIndex] = (byte)NUM;

			// the lowest digit shares the last byte with the sign
			bool alternateNibble = false;

			// Digits are packed from the lowest up. The first digit goes in the high nibble of the
			// sign byte, and each pair after that fills a byte toward the front.
			for (i = bigdString.Length - 1; i >= 0; --i)
			{
				char loopCharField = bigdString[i];
				if (loopCharField != '.')
				{
					byte loopNibble = (byte)(loopCharField - '0');

					if (alternateNibble)
					{
						// back up to get the next field to pack.
						byteArrayIndex--;
						packedBytes[byteArrayIndex] = loopNibble;
					}
					else
						packedBytes[byteArrayIndex] =
							(byte)(packedBytes[byteArrayIndex] | (loopNibble << 4));

					alternateNibble = !alternateNibble;
				}
			}
			return writeBytes(packedBytes);
		}

		internal int writeStream(Stream inp, int length)
		{
			int bytesRemaining = length;
			try
			{
				while (bytesRemaining > 0)
				{
					int bytesToRead = Math.Min(bytesRemaining, staticByteArray.Length);
					int bytesRead = inp.Read(staticByteArray, 0, bytesToRead);
					// A stream that ends before the given length is reached raises END_OF_STREAM
					// rather than sending a short value.
					if (bytesRead == 0)
						throw new UtilException(UtilExceptionReason.END_OF_STREAM);
					putArrayOfBytes(staticByteArray, 0, bytesRead);
					bytesRemaining -= bytesRead;
				}
			}
			catch (IOException ioe)
			{
				// Catch the IOException and consolidate the code path by throwing a single type of exception from this
				// function. While the type of this exception is UtilException, it's still derived from Exception
				throw new UtilException(UtilExceptionReason.GENERIC_SYSTEM_ERROR, ioe.ToString());
			}
			return length;
		}

		internal int writeStreamWithLength16(Stream inp, int length)
		{
			// The length prefix is written before any data is read. If the stream fails, the
			// prefix is already in the buffer.
			int bytesWritten = writeInt16((short)length);
			bytesWritten += writeStream(inp, length);
			return bytesWritten;
		}

		internal int writeStreamWithLength32(Stream inp, int length)
		{
			int bytesWritten = writeInt32(length);
			bytesWritten += writeStream(inp, length);
			return bytesWritten;
		}

		internal void send()
		{
			send(true); // reset correlation by default
		}

		// Flag for supporting specific correlation IDs from the driver (XA)
		internal void send(bool resetCorrelation)
		{
			try
			{
				// The buffer is emptied even when the write throws, so a failed request is never
				// resent. The correlation id is reset only after a successful send.
				socketOutputStream.Write(requestBuffer, 0, numBytesPlacedInBuffer);
				socketOutputStream.Flush();
			}
			finally
			{
				empty();
			}

			if (resetCorrelation)
				corrid = 0;
		}
	}
}
