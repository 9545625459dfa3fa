using System.Text;
namespace JalroNia.DB2.DRDA
{
    /// -------------------------------------------------------------------------
    /// <summary>Provides methods and properties for the construction
    /// of request buffers.</summary>
    /// -------------------------------------------------------------------------
    internal sealed class PacketWriter
    {
        #region -- Public Fields / Properties -- //

        internal const int MaxValue = 2147483647;

        /// <summary> Connection used to send buffers. </summary>
        internal DrdaSession Connection;

        /// <summary> True if Big Endian, false if Little Endian. </summary>
        internal bool BigEndian;

        /// <summary> The character encoding for this buffer. </summary>
        internal Encoding Encoding;

        /// <summary> The allocated data for the buffer. </summary>
        internal byte[] Buffer;

        /// <summary> The position of the next byte to be written. </summary>
        internal int WritePosition;

        /// <summary> The number of bytes written into the buffer. </summary>
        internal int Length;

        /// <summary> The size of the chunks in which the buffer grows. </summary>
        private int chunkSize;

        /// <summary> Byte array.  Reused whenever possible to perform data conversion. </summary>
        private byte[] scratch;

        /// <summary> The correlation ID written into each DSS header. It is
        /// incremented for each new request and reset after the buffer is sent
        /// when requested. </summary>
        internal short SequenceNumber;

        /// <summary> Used to split numeric values into their bytes. </summary>
        private ValueUnion converter;

        #endregion

        #region Byte Conversion

        #region -- Constructor(s) --

        /// -------------------------------------------------------------------------
        /// <summary> Public constructor that initializes private members.</summary>
        /// 
        /// <param name="connection">Connection used to send buffers.</param>
        /// <param name="encoding">The character encoding for this buffer. </param>
        /// 
        /// <remarks>Initializes buffer to Big Endian.
        ///			<para>The buffer starts at 4k; it grows automatically as
        ///			needed in chunks that double on each expansion.</para>
        /// </remarks>
        /// -------------------------------------------------------------------------
        internal PacketWriter(DrdaSession connection, Encoding encoding)
        {
            // The writer starts big-endian with a 4096-byte buffer and a 256-byte scratch array.
            // Both grow on demand.
            this.Connection = connection;
            this.Encoding = encoding;
            this.BigEndian = true;                 // default to big endian

            this.scratch = new byte[256];
            this.Length = 0;
            this.chunkSize = 4096;                 // 4k buffer size

            // start with a 4k buffer
            this.Buffer = new byte[this.chunkSize];
        }
        #endregion

        #region -- Public Functions --
        /// <summary> Sets the byte order to be Big Endian. </summary>
        internal void SetBigEndian()
        {
            this.BigEndian = true;
        }

        /// <summary> Sets the byte order to be Little Endian. </summary>
        internal void SetLittleEndian()
        {
            this.BigEndian = false;
        }

        /// -------------------------------------------------------------------------
        /// <summary> Identifies the current byte order.</summary>
        /// <returns>True if the byte order is Big Endian.</returns>
        /// -------------------------------------------------------------------------
        internal bool IsBigEndian()
        {
            return this.BigEndian;
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Resets this buffer to start writing from the beginning.
        /// </summary>
        /// -------------------------------------------------------------------------
        internal void Reset()
        {
            // Only the positions are cleared. The old bytes stay in the array and are overwritten
            // by later writes.
            this.WritePosition = 0;
            this.Length = 0;
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Expands this buffer to accommodate 'count' additional bytes.
        /// </summary>
        /// <param name="count"></param>
        /// -------------------------------------------------------------------------
        internal void EnsureCapacity(int count)
        {
            int available = (this.Buffer == null ? 0 : this.Buffer.Length);
            if (this.WritePosition + count <= available) {
                return;	// return if we have enough space to write the data
            }	// end if

            // calculate the new buffer size to accomodate at least 'count' bytes
            int newSize = available + count / this.chunkSize * this.chunkSize +
                (count % this.chunkSize == 0 ? 0 : this.chunkSize);

            byte[] newBuffer = new byte[newSize];		// allocate a new buffer

            // update the chunk size
            this.chunkSize *= 2;

            // copy the old buffer data into the new buffer if necessary
            if ((this.Buffer != null) && (this.Length != 0)) {
                // Only the first Length bytes are carried over into the new buffer.
                System.Array.Copy(this.Buffer, 0, newBuffer, 0, this.Length);
            }	 // end if

            this.Buffer = newBuffer;          // reset buffer pointer
        }	// end increaseAllocatedBufferSize()

        /// -------------------------------------------------------------------------
        /// <summary>This inserts 'count' bytes into the buffer at the point 'position'.</summary>
        /// <param name="position"></param>
        /// <param name="count"></param>
        /// 
        /// <remarks>The inserted bytes are set to '\0'.</remarks>
        /// -------------------------------------------------------------------------
        private void InsertBytes(int position, int count)
        {
            if (this.Length + count > this.Buffer.Length) {
                // WritePosition is moved to Length for the call, so EnsureCapacity measures room
                // from the end of the data and not from the insert point. It is then restored.
                int savedPosition = this.WritePosition;
                this.WritePosition = this.Length;
                this.EnsureCapacity(count);
                this.WritePosition = savedPosition;
            }

            //Move any existing input to the right to make room for insert
            for (int source = this.Length - 1; source >= position; source--) {
                this.Buffer[source + count] = this.Buffer[source];
            }

            for (int offset = 0; offset < count; offset++) {
                this.Buffer[position + offset] = (byte) '\0'; // set inserted bytes to '\0'
            }
            this.Length += count;
        }	// end insert()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Copies a byte into the buffer.
        /// </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteByte(byte value)
        {
            if (this.Length + 1 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(1);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition++] = value;

            if (this.WritePosition >= this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end copyByte()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes an array of bytes to the buffer.
        /// </summary>
        /// <param name="bytes"></param>
        /// -------------------------------------------------------------------------
        internal void WriteBytes(byte[] bytes)
        {
            if (this.Length + bytes.Length > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(bytes.Length);	// if not

                // expand our buffer so that we can now fit all the bytes that we have
            }	// end if		

            // do the copy	
            System.Array.Copy(bytes, 0, this.Buffer, this.WritePosition, bytes.Length);
            this.WritePosition += bytes.Length;

            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end copyBytes()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Similar to 'java.io.OutputStream.write' -- this function
        /// takes an offset and a length.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// -------------------------------------------------------------------------
        internal void WriteBytesRange(byte[] bytes, int offset, int count)
        {
            if (this.Length + count > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(count);	// if not
                // expand our buffer so that we can now fit all the bytes that we have
            }	// end if		
            // do the copy
            System.Array.Copy(bytes, offset, this.Buffer, this.WritePosition, count);

            this.WritePosition += count;

            if (this.WritePosition > this.Length)
                this.Length = this.WritePosition;
        }	// end copyBytes(byte[],int,int)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Sets a number of bytes of the buffer to the same value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="count"></param>
        /// -------------------------------------------------------------------------
        internal void WriteRepeatedByte(byte value, int count)
        {
            //  Copy 
            int chunk = (count > scratch.Length ? scratch.Length : count);

            //  Fill the scratch array with the same character.
            for (int index = 0; index < chunk; index++) {
                this.scratch[index] = value;
            }
            int remaining = count;
            while (remaining > 0) {
                chunk = System.Math.Min(remaining, this.scratch.Length);
                WriteBytesRange(this.scratch, 0, chunk);
                remaining -= chunk;
            }
        }	// end fillBytes()

        #region -- Write(U)Int(8/16/32/64) / Write(Float/Double) Methods --

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Appends a [signed] int8.
        /// </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteSByte(sbyte value)
        {
            if (this.Length + 1 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(1);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition++] = (byte) value;

            if (this.WritePosition >= this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt8()

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int8. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteTruncatedByte(int value)
        {
            if (this.Length + 1 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(1);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition++] = (byte) value;

            if (this.WritePosition >= this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt8(int)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int8. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void AppendByte(byte value)
        {
            if (this.Length + 1 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(1);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition++] = value;

            if (this.WritePosition >= this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt8(byte)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a [signed] int16 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteInt16(short value)
        {
            if (this.Length + 2 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(2);	// if not expand our buffer
            }
            this.converter.Short = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 1] = this.converter.RawByte;
                this.Buffer[this.WritePosition] = this.converter.Byte1;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 2;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;

                // increment the character count and return
                // consisten with how we do it on the other 
                //write methods
                this.WritePosition += 2;
            }
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt16(short)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Overload to handle a call to int16 where the integer value wasn't
        /// explicitly cast.
        /// </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteIntAsInt16(int value)
        {
            this.WriteInt16((short) value);
        }	// end writeSInt16(int)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int16 in big endian order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteBigEndianShortFromInt(int value)
        {
            if (this.Length + 2 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(2);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition + 1] = (byte) (value & 0xFF);
            this.Buffer[this.WritePosition] = (byte) ((value >> 8) & 0xFF);

            // increment the character count and return consistent with
            // how we do it on the other write methods
            this.WritePosition += 2;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt16(int)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a [signed] int16 in big endian order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteInt16BigEndian(short value)
        {
            if (this.Length + 2 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(2);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition + 1] = (byte) (value & 0xFF);
            this.Buffer[this.WritePosition] = (byte) (value >> 8);

            // increment the character count and return consistent with
            // how we do it on the other write methods
            this.WritePosition += 2;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt16(short)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int16 in big endian order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUInt16BigEndian(ushort value)
        {
            if (this.Length + 2 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(2);	// if not expand our buffer
            }
            this.Buffer[this.WritePosition + 1] = (byte) (value & 0xFF);
            this.Buffer[this.WritePosition] = (byte) (value >> 8);

            // increment the character count and return consistent with
            // how we do it on the other write methods
            this.WritePosition += 2;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt16(ushort)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int16 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUInt16(ushort value)
        {
            if (this.Length + 2 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(2);	// if not expand our buffer
            }
            this.converter.UShort = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 1] = this.converter.RawByte;
                this.Buffer[this.WritePosition] = this.converter.Byte1;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 2;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;

                // increment the character count and return
                // consisten with how we do it on the other
                //write methods
                this.WritePosition += 2;
            }
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt16(ushort)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a [signed] int32 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteInt32(int value)
        {
            if (this.Length + 4 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(4);	// if not expand our buffer
            }
            this.converter.Int = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 3] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte2;
                this.Buffer[this.WritePosition] = this.converter.Byte3;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 4;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;

                // increment the character count and return
                // consisten with how we do it on the other
                //write methods
                this.WritePosition += 4;
            }
            if (this.WritePosition > Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt32(int)

        /// <summary>
        /// Always writes a big endian SInt32
        /// </summary>
        internal void WriteInt32BigEndian(int value)
        {
            if (this.Length + 4 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(4);	// if not expand our buffer
            }
            this.converter.Int = value;

            // always write a big endian integer
            this.Buffer[this.WritePosition + 3] = this.converter.RawByte;
            this.Buffer[this.WritePosition + 2] = this.converter.Byte1;
            this.Buffer[this.WritePosition + 1] = this.converter.Byte2;
            this.Buffer[this.WritePosition] = this.converter.Byte3;

            // increment the character count and return consistent with
            // how we do it on the other write methods
            this.WritePosition += 4;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt32(int)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int32 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUInt32(uint value)
        {
            if (this.Length + 4 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(4);	// if not expand our buffer
            }
            this.converter.UInt = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 3] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte2;
                this.Buffer[this.WritePosition] = this.converter.Byte3;

                // increment the character count and return
                // consisten with how we do it on the other
                //write methods
                this.WritePosition += 4;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;

                // increment the character count and return
                // consisten with how we do it on the other
                //write methods
                this.WritePosition += 4;
            }
            if (this.WritePosition > Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt32(int)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a [signed] int64 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteInt64(long value)
        {
            if (this.Length + 8 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(8);	// if not expand our buffer
            }
            this.converter.Long = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 7] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte6;
                this.Buffer[this.WritePosition] = this.converter.Byte7;

                // increment the character count and return consistent
                // with how we do it on the other write methods
                this.WritePosition += 8;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte6;
                this.Buffer[this.WritePosition + 7] = this.converter.Byte7;

                // increment the character count and return consistent
                // with how we do it on the other write methods
                this.WritePosition += 8;
            }
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt64(long)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Always writes a big endian SInt64
        /// </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteInt64BigEndian(long value)
        {
            if (this.Length + 8 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(8);	// if not expand our buffer
            }

            this.converter.Long = value;
            // always write a big endian integer
            this.Buffer[this.WritePosition + 7] = this.converter.RawByte;
            this.Buffer[this.WritePosition + 6] = this.converter.Byte1;
            this.Buffer[this.WritePosition + 5] = this.converter.Byte2;
            this.Buffer[this.WritePosition + 4] = this.converter.Byte3;
            this.Buffer[this.WritePosition + 3] = this.converter.Byte4;
            this.Buffer[this.WritePosition + 2] = this.converter.Byte5;
            this.Buffer[this.WritePosition + 1] = this.converter.Byte6;
            this.Buffer[this.WritePosition] = this.converter.Byte7;
            // increment the character count and return consistent
            // with how we do it on the other write methods

            this.WritePosition += 8;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeSInt64(long)

        /// -------------------------------------------------------------------------
        /// <summary> Appends an unsigned int64 in the current byte order. </summary>
        /// <param name="value"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUInt64(ulong value)
        {
            if (this.Length + 8 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(8);	// if not expand our buffer
            }
            this.converter.ULong = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 7] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte6;
                this.Buffer[this.WritePosition] = this.converter.Byte7;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte6;
                this.Buffer[this.WritePosition + 7] = this.converter.Byte7;
            }

            // increment the character count and return consistent with
            // how we do it on the other write methods
            this.WritePosition += 8;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeUInt64(long)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a float in the current byte order. </summary>
        /// <param name="value">The float to write.</param>
        /// -------------------------------------------------------------------------
        internal void WriteSingle(float value)
        {
            if (this.Length + 4 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(4);	// if not expand our buffer
            }
            this.converter.Float = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 3] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte2;
                this.Buffer[this.WritePosition] = this.converter.Byte3;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 4;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 4;
            }
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeFloat(float)

        /// -------------------------------------------------------------------------
        /// <summary> Appends a double in the current byte order. </summary>
        /// <param name="value">The double to write.</param>
        /// -------------------------------------------------------------------------
        internal void WriteDouble(double value)
        {
            if (this.Length + 8 > this.Buffer.Length) {	// make sure we have room
                this.EnsureCapacity(8);	// if not expand our buffer
            }
            this.converter.Double = value;

            if (this.BigEndian) {
                this.Buffer[this.WritePosition + 7] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte6;
                this.Buffer[this.WritePosition] = this.converter.Byte7;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 8;
            }else {
                this.Buffer[this.WritePosition] = this.converter.RawByte;
                this.Buffer[this.WritePosition + 1] = this.converter.Byte1;
                this.Buffer[this.WritePosition + 2] = this.converter.Byte2;
                this.Buffer[this.WritePosition + 3] = this.converter.Byte3;
                this.Buffer[this.WritePosition + 4] = this.converter.Byte4;
                this.Buffer[this.WritePosition + 5] = this.converter.Byte5;
                this.Buffer[this.WritePosition + 6] = this.converter.Byte6;
                this.Buffer[this.WritePosition + 7] = this.converter.Byte7;

                // increment the character count and return consistent with
                // how we do it on the other write methods
                this.WritePosition += 8;
            }
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeDouble(double)

        #endregion

        #region -- Write(Char/String) Methods --

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a character array to the buffer using the encoding of
        /// this buffer. If the data is null, this function does nothing
        /// and returns cleanly.
        /// </summary>
        /// <param name="chars"></param>
        /// -------------------------------------------------------------------------
        internal void WriteCharArray(char[] chars)
        {
            if (chars == null) {
                return;
            }

            // pack the character data
            int byteCount = this.Encoding.GetByteCount(chars);
            // The scratch array grows to fit and stays that size for later conversions.
            if (byteCount > this.scratch.Length) { // expand our buffer if need be
                this.scratch = new byte[byteCount];
            }

            byteCount = this.Encoding.GetBytes(chars, 0, chars.Length, this.scratch, 0);
            // write the character data to our buffer
            WriteBytesRange(this.scratch, 0, byteCount);
        }   // writeChars()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a character array to the buffer using an alternate encoding
        /// that is specified independently from the encoding of this buffer.
        /// </summary>
        /// <param name="chars">The characters to write</param>
        /// <param name="encoding">The character encoding to use</param>
        /// -------------------------------------------------------------------------
        internal void WriteCharArrayWithEncoding(char[] chars, Encoding encoding)
        {
            if (chars == null) {
                return;
            }

            // pack the character data
            int charCount = chars.Length;
            int byteCount = encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount > this.Buffer.Length) {
                this.EnsureCapacity(byteCount);
            }

            byteCount = encoding.GetBytes(chars, 0, charCount, this.Buffer, this.WritePosition);
            this.WritePosition += byteCount;

            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }   // writeChars()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a character string to the buffer using the encoding of
        /// this buffer. If the data is null, this function does nothing
        /// and returns cleanly.
        /// </summary>
        /// <param name="text"></param>
        /// -------------------------------------------------------------------------
        internal void WriteString(string text)
        {
            if (text == null) {
                return;
            }

            int charCount = text.Length;
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount > this.Buffer.Length) {
                this.EnsureCapacity(byteCount);
            }

            byteCount = this.Encoding.GetBytes(text, 0, charCount, this.Buffer, this.WritePosition);
            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeChars(String)

        /// <summary>
        /// Writes a character string to the buffer using an alternate encoding
        /// that is specified independently from the encoding of this buffer.
        /// </summary>
        /// <param name="text">The string to write</param>
        /// <param name="encoding">The character encoding to use</param>
        internal void WriteStringWithEncoding(string text, Encoding encoding)
        {
            if (text == null) {
                return;
            }

            int charCount = text.Length;
            int byteCount = encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount > this.Buffer.Length) {
                this.EnsureCapacity(byteCount);
            }

            byteCount = encoding.GetBytes(text, 0, charCount, this.Buffer, this.WritePosition);
            this.WritePosition += byteCount;

            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeChars(String)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a string to the buffer with a 2 byte length prefix.
        /// </summary>
        /// <param name="chars"></param>
        /// -------------------------------------------------------------------------
        internal void WriteLengthPrefixedCharArray(char[] chars)
        {
            if (chars == null) {
                return;
            }

            // pack the character data
            int charCount = chars.Length;
            // The actual byte count is unknown until encoding, so room is reserved for the
            // encoding's maximum.
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount + 2 > this.Buffer.Length) {
                this.EnsureCapacity(byteCount + 2);
            }

            // The text is encoded first, 2 bytes past WritePosition, because its byte count is
            // only known afterwards. The prefix is then written into the gap, which advances
            // WritePosition by 2 before the data bytes are counted.
            byteCount = this.Encoding.GetBytes(chars, 0, charCount, this.Buffer, this.WritePosition + 2);

            // write out the length as int16
            this.WriteIntAsInt16(byteCount);

            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeStringWithShortLength()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a string to the buffer with a 2 byte length prefix. 
        /// This function treats the length as UNSIGNED.
        /// </summary>
        /// <param name="chars"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUnsignedLengthPrefixedCharArray(char[] chars)
        {
            if (chars == null) {
                return;
            }

            // pack the character data
            int charCount = chars.Length;
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount + 2 > this.Buffer.Length) {
                this.EnsureCapacity(byteCount + 2);
            }

            byteCount = this.Encoding.GetBytes(chars, 0, charCount, this.Buffer, this.WritePosition + 2);

            // write out the length as int16
            this.WriteUInt16BigEndian((ushort) byteCount);

            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeStringWithShortLength()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a string to the buffer with a 2 byte length prefix.
        /// </summary>
        /// <param name="text"></param>
        /// -------------------------------------------------------------------------
        internal void WriteLengthPrefixedString(string text)
        {
            if (text == null) {
                return;
            }
            int charCount = text.Length;
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount + 2 > this.Buffer.Length) {
                this.EnsureCapacity(byteCount + 2);
            }
            byteCount = this.Encoding.GetBytes(text, 0, charCount, this.Buffer, this.WritePosition + 2);
            // write out the length as int16

            this.WriteIntAsInt16(byteCount);

            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeStringWithShortLength()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a string to the buffer with a 2 byte length prefix.
        /// This function treats the length as UNSIGNED.
        /// </summary>
        /// <param name="text"></param>
        /// -------------------------------------------------------------------------
        internal void WriteUnsignedLengthPrefixedString(string text)
        {
            if (text == null) {
                return;
            }

            // pack the character data
            int charCount = text.Length;
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount + 2 > this.Buffer.Length) {
                this.EnsureCapacity(byteCount + 2);
            }

            byteCount = this.Encoding.GetBytes(text, 0, charCount, this.Buffer, this.WritePosition + 2);

            // write out the length as int16
            this.WriteUInt16BigEndian((ushort) byteCount);

            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeStringWithShortLength()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a character string to the buffer using the encoding of
        /// this buffer.  Prefixes the char data with 4 bytes indicating the length.
        ///	</summary>
        /// <param name="text"></param>
        /// -------------------------------------------------------------------------
        internal void WriteLongLengthPrefixedString(string text)
        {
            if (text == null) {
                return;
            }
            int charCount = text.Length;
            int byteCount = this.Encoding.GetMaxByteCount(charCount);
            if (this.Length + byteCount + 4 > this.Buffer.Length) {
                this.EnsureCapacity(byteCount + 4);
            }

            // Same order as the 2-byte variants. The data is encoded 4 bytes ahead, then the int32
            // prefix is written in the current byte order and advances WritePosition by 4.
            byteCount = this.Encoding.GetBytes(text, 0, charCount, this.Buffer, this.WritePosition + 4);
            // write out the length as int32
            this.WriteInt32(byteCount);

            this.WritePosition += byteCount;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end writeStringWithIntLength()

        #endregion

        #region -- DDM Specific Writing Methods --

        /// <summary> Writes a DSS header. </summary>
        /// <param name="command">Command code point.</param>
        /// <param name="modifier">Command modifier.</param>
        /// <returns>The position where the length should be filled in.</returns>
        internal int BeginDssHeader(short command, short modifier)
        {
            // The header is 6 bytes: a 2-byte length placeholder, the byte 208, command OR
            // modifier, and a 2-byte correlation ID. The returned start is meant for EndDssHeader
            // or FinishChainedLength.
            int start = this.WritePosition;

            // Skip over where length should go.
            WriteBigEndianShortFromInt(0);                       // write obj DDM len (filled in later)

            WriteTruncatedByte(208);        // write DDM length prefix byte

            // correlation ID
            AppendByte((byte)((byte) command | (byte) modifier));
            // Commands whose low nibble is 3 or 4 reuse the current correlation ID. Every other
            // command takes the next one.
            if ((byte)(command & 15) != 3
                && (byte)(command & 15) != 4) {
                this.SequenceNumber++;
            }
            // The correlation ID is written big-endian, whatever byte order is currently set.
            WriteInt16BigEndian(this.SequenceNumber);

            if (this.Connection.Statistics != null)
                this.Connection.Statistics.PacketsSent++;

            return start;
        }	// end writeNeutralDSSCommand(int, short)

        /// <summary>
        /// Use this function to fill in the 2-byte length in the beginning of each DDM command.
        /// 
        /// In order to work properly, the write pointer has to be at the
        /// end of the DDM command (right after the last byte of the command has been written).
        /// </summary>
        /// <param name="start">The position where the length is stored.</param>
        internal void EndDssHeader(int start, short command, short modifier)
        {
            int end = this.WritePosition;

            // Write the length at the start of the header.
            this.WritePosition = start;

            // The stored length includes the 6-byte header itself. For example, start 10 and end
            // 50 give 40. The whole header is then rewritten with the current SequenceNumber.
            this.WriteUInt16BigEndian((ushort) (end - start));

            // write DDM length prefix byte
            WriteTruncatedByte(208);
            AppendByte((byte)((byte) command | (byte) modifier));
            WriteUInt16BigEndian((ushort) this.SequenceNumber);

            // Set the back to where it was
            this.WritePosition = end;
        }	// end fillNeutralDSSCommandLength(int, short, short)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Fills in the length of a DSS that was started at the given position,
        /// splitting it into continuation segments when it exceeds 32767 bytes.
        /// </summary>
        /// <param name="start"></param>
        /// -------------------------------------------------------------------------
        internal void FinishChainedLength(int start)
        {
            int end = this.WritePosition;

            // Write the length at the start of the segment.
            this.WritePosition = start;

            int length = end - start;
            // A DSS longer than 32767 bytes is split into segments. The header gets 65535, and
            // then after every 32767 bytes a 2-byte continuation length is inserted. For example,
            // with length 40000 from start 0, the header gets 65535. Two bytes are inserted at
            // 32767, end becomes 40002, and that continuation gets 40002 - 32767 = 7235.
            if (length > 32767) {
                int remaining = end - start;
                this.WriteUInt16BigEndian((ushort) 65535);
                start += 32767;

                for (; start < end; start += 32767) {
                    // Inserting shifts all later data right by 2, so end moves with it. The next
                    // split point stays 32767 past this one.
                    this.InsertBytes(start, 2);
                    end += 2;
                    this.WritePosition = start;

                    remaining = end - start;
                    // The continuation length counts its own 2 bytes. Any remainder larger than
                    // one segment is marked 65535, which means more segments follow.
                    if (remaining > 32765)
                        length = 65535;
                    else
                        length = remaining;
                    this.WriteUInt16BigEndian((ushort) length);
                }
            }else {
                this.WriteUInt16BigEndian((ushort) length);
            }
            // Set the back to where it was
            this.WritePosition = end;
        }	// end fillMixedDSSCommandLength(int, short, short)

        /// <summary> Writes a length placeholder followed by the given code point. </summary>
        internal int BeginTypedSection(short codePoint)
        {
            int start = this.WritePosition;
            // A typed section starts with a 2-byte length placeholder and a 2-byte code point, 4
            // bytes in all. EndLongSection fills in the length.
            this.WriteBigEndianShortFromInt(0);	// assume buffer is big enough to hold length
            this.WriteInt16BigEndian(codePoint);	// write identifier as requested

            return start;
        }	// end writeNonMixedDSSCommand(short)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Fills in the length of a section started with BeginTypedSection. Lengths
        /// above 32767 are written as an extended 4 byte length.
        /// </summary>
        /// <param name="start"></param>
        /// -------------------------------------------------------------------------
        internal void EndLongSection(int start)
        {
            int end = this.WritePosition;

            this.WritePosition = start;

            int length = end - start;
            // An overlong section keeps the 32776 marker in the 2-byte length. The real length
            // goes in 4 bytes inserted right after the code point. For example, 40000 bytes become
            // marker, code point, then 39996, in the current byte order, so the section grows by 4
            // bytes.
            if (length > 32767) {
                this.WriteUInt16BigEndian((ushort) 32776);
                // Skips the code point, so the extended length is inserted after it rather than
                // over it.
                WritePosition += 2;
                this.InsertBytes(WritePosition, 4);
                this.WriteInt32(length - 4); //The length doesn't include the diff of the parameter.

                // The 4 inserted bytes push the section end forward.
                end = end + 4;
            }else {
                this.WriteUInt16BigEndian((ushort) length);
            }

            this.WritePosition = end;
        }	// end fillNonMixedDSSCommandLength(int)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Pushes a zero byte on the write buffer as a place holder for the
        /// length later.
        /// </summary>
        /// -------------------------------------------------------------------------
        internal int BeginLengthPlaceholder()
        {
            int start = this.WritePosition;           // return the index of where the write will be
            // The length is one byte and counts the placeholder itself. For example, start 20 and
            // end 25 store 5. Lengths above 255 keep only their low byte.
            this.WriteTruncatedByte(0);	                // write place holder
            return start;
        }	// end writeLengthPlaceHolder()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Fills in the length byte written by BeginLengthPlaceholder.
        /// </summary>
        /// <param name="start">Start of the command.</param>
        /// -------------------------------------------------------------------------
        internal void EndLengthPlaceholder(int start)
        {
            int end = this.WritePosition;          // remember where we are
            this.WritePosition = start;        // position ourselves to where we want to write

            this.WriteTruncatedByte(end - start);           // fill the value

            this.WritePosition = end;        // jump back to where we were
        }	// end writeLengthPlaceHolder()

        /// <summary>
        /// The byte ahead of a LOB's 8-byte length in the long (0x8009) form of its length,
        /// which the result side reads as one skipped byte and a 64-bit length.
        /// </summary>
        internal void WriteLengthPrefix(int value)
        {
            AppendByte((byte)value);
        }

        /// <summary> A LOB's length in the 4-byte form, big-endian as the result side reads it. </summary>
        internal void WriteLength(int length)
        {
            WriteInt32BigEndian(length);
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes the given value as a typed section.
        /// </summary>
        /// -------------------------------------------------------------------------
        internal void WriteCompositeValue(ErrorContext value)
        {
            int start = BeginTypedSection((short) 8458);	// write command header and make up length

            WritePackageToken(value);
            EndLongSection(start);	// write length into command

            return;
        }	// end writeTypedef()

        /// <summary>
        /// The database, collection and package names of a package section, in EBCDIC, each
        /// padded to 18; from agent level 7, names that together run past 62 bytes go each with
        /// a 2-byte length.
        /// </summary>
        internal void WritePackageToken(ErrorContext value)
        {
            this.Encoding = this.Connection.EbcdicEncoding;
            string[] names = { value.DatabaseName, value.CollectionId, value.PackageName };
            int length = 8;
            for (int i = 0; i < names.Length; i++) {
                names[i] = (names[i] ?? System.String.Empty).PadRight(18);
                length += System.Math.Max(18, names[i].Length);
            }
            for (int i = 0; i < names.Length; i++) {
                if (this.Connection.AgentLevel > 6 && length > 62)
                    WriteLengthPrefixedString(names[i]);
                else
                    WriteString(names[i]);
            }
        }

        /// <summary> PKGNAMCSN: the package token, the consistency token and the section number. </summary>
        internal void WritePackageSection(ErrorContext value)
        {
            int start = BeginTypedSection((short) 8467);
            WritePackageToken(value);
            WriteBytes(value.ConsistencyToken);
            WriteIntAsInt16(value.SectionNumber);
            EndLongSection(start);
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// writes sqlpart xid
        /// </summary>
        /// <param name="xid"></param>
        /// -------------------------------------------------------------------------
        internal void WriteXid(DB2Xid xid)
        {
            int start = BeginTypedSection((short) 6145);	// write command header and make up length

            // write string variables
            WriteInt32(xid.formatID);
            // A formatID of -1 stands for a null XID, so only the ID itself is written. Otherwise
            // both lengths come before both byte arrays.
            if (xid.formatID != -1) // if it is "NULL", skip the following steps
            {
                WriteInt32(xid.gtrid.Length);
                WriteInt32(xid.bqual.Length);

                WriteBytes(xid.gtrid);
                WriteBytes(xid.bqual);
            }

            EndLongSection(start);	// write length into command

            return;
        }	// end writeXID()

        /// <summary>
        /// Write SQL string.
        /// Depending on the server level, the string is written either with a 4-byte
        /// length between marker bytes or after a 2-byte zero flag with a 2-byte length.
        /// </summary>
        internal void WriteSqlString(string sql)
        {
            int start = BeginTypedSection((short) 9236);	// write command header and make up length

            // Server level 7 and above takes a 0 byte, a 4-byte length with the text, and a
            // closing 0xFF. Lower levels take a 2-byte zero and a 2-byte length with the text.
            // Each path sets its own Encoding because the string writers read that field.
            if (this.Connection.SqlamLevel >= 7)
            {
                Encoding = this.Connection.ClientMBCSEncoding;

                this.AppendByte(0);      // indicate that we're not going to specify a CCSID
                this.WriteLongLengthPrefixedString(sql);     // write string variables
                this.AppendByte(0xFF);   // indicate end of string
            }
            else
            {
                Encoding = this.Connection.ClientEncoding;
                this.WriteIntAsInt16(0);	// a 0 length as a flag for deferred CCSID
                this.WriteLengthPrefixedString(sql);	// write string variables
            }

            // Switch back to the default encoding
            Encoding = this.Connection.EbcdicEncoding;

            this.EndLongSection(start);	// write length into command
            return;
        }	// end writeSQLString()

        /// <summary>
        /// Write packed decimal state.
        /// The 'precision' parameter: total number of digits in number
        /// The 'scale' parameter: number of digits to the right of the decimal point
        /// </summary>
        internal void WritePackedDecimal(decimal value, int precision, int scale)
        {
            // A scale larger than the precision cannot be formatted, so it is rejected with a
            // conversion exception.
            if (precision < scale)
                throw ExceptionFactory.CreateConversionException(value.ToString() + " (p=" + precision + ", s=" + scale + ")");

            decimal magnitude = 0;
            byte sign = 0;
            // Sign nibble 13 marks a negative value and 12 a positive one. Only the magnitude is
            // formatted.
            if (value < 0) {
                sign = 13; //-
                magnitude = decimal.Negate(value);
            }else {
                sign = 12; //+
                magnitude = value;
            }
            // The format has exactly precision zeros, with '.' placed scale digits from the right.
            // For example, p=5 and s=2 gives "000.00", so missing leading digits are padded with
            // zeros. Extra fraction digits are rounded by the format.
            string format = new string('0', precision);

            if (scale > 0) {
                format = format.Insert(precision - scale, @".");
            }

            string digits = magnitude.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

            // Check to see if the resulting string matches the precision/scale in metadata
            if (scale > 0) {
                // An integer part too large for precision - scale pushes the '.' right. For
                // example, 1234.5 with p=5 and s=2 formats as "1234.50", the dot lands at index 4
                // instead of 3, and a conversion exception is thrown.
                if (digits.IndexOf('.') != precision - scale) {
                    throw ExceptionFactory.CreateConversionException(value.ToString() + " (p=" + precision + ", s=" + scale + ")");
                }
            }else {
                // With no scale, a value too large for the digit count shows up as a longer
                // string.
                if (digits.Length > precision) {
                    throw ExceptionFactory.CreateConversionException(value.ToString() + " (p=" + precision + ", s=" + scale + ")");
                }
            }

            // Packed decimal uses one nibble per digit plus a sign nibble. For example, -12.5 with
            // p=5 and s=2 formats as "012.50" and packs into 3 bytes: 01 25 0D.
            int byteCount = precision / 2 + 1;
            int index = byteCount - 1;
            bool lowNibble = false;

            // The sign sits in the low nibble of the last byte. Digits are then filled from the
            // right, alternating high and low nibbles and skipping the '.'.
            this.scratch[index] = sign;
            for (int position = digits.Length - 1; position >= 0; position--) {
                if (digits[position] != '.') {
                    if (lowNibble) {
                        // Set the character value, clearing the high nibble
                        this.scratch[index] = (byte)(digits[position] & 0x0f);
                    } else {
                        // Add the character value without overwriting the low nibble
                        scratch[index--] |= (byte)((digits[position] & 0x0f) << 4);
                    }
                    lowNibble = !lowNibble;
                }
            }
            this.WriteBytesRange(scratch, 0, byteCount);
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Sends a buffer.
        /// </summary>
        /// -------------------------------------------------------------------------
        internal void Flush()
        {
            this.FlushBuffer(true);
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Sends a buffer and indicates if you want to reset the correlation ID.
        /// </summary>
        /// <param name="resetSequence"></param>
        /// -------------------------------------------------------------------------
        internal void FlushBuffer(bool resetSequence)
        {
            // send the buffer to the remote side
            try {
                this.Connection.Send(this.Buffer, 0, this.Length);
            }
            finally {
                // The buffer is emptied even when sending throws. The correlation ID, however, is
                // reset only after a successful send.
                Reset();
            }
            if (resetSequence) {
                this.SequenceNumber = 0;    // reset correlation ID for the buffer
            }	// end if
        }	// end send()

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Converts the data that follows the 6 byte header at the given position
        /// in place and fills in its length, splitting it into continuation
        /// segments when it exceeds 32767 bytes.
        /// </summary>
        /// <param name="start"></param>
        /// -------------------------------------------------------------------------
        internal void EndCompressedBlock(int start)
        {
            int end = this.WritePosition;
            // Write the length at the start of the block.

            this.WritePosition = start;

            // The data after the 6-byte header is encrypted in place (the same array and offset as
            // source and destination), after room is made for the encrypted length.
            int dataStart = start + 6;
            int dataLength = end - (start + 6);
            this.EnsureCapacity(this.Connection.Crypto.GetOutputSize(dataLength));

            int length = this.Connection.Crypto.DESEncrypt(this.Buffer, dataStart, dataLength, this.Buffer, dataStart);

            // The returned data length is made to include the header. Splitting over 32767 bytes
            // then follows the same segment scheme as FinishChainedLength.
            length += 6;
            end = start + length;
            if (end > this.Length) {
                this.Length = end;
            }

            if (length > 32767) {
                int remaining = end - start;
                this.WriteUInt16BigEndian((ushort) 65535);
                start += 32767;

                for (; start < end; start += 32767) {
                    this.InsertBytes(start, 2);
                    end += 2;
                    this.WritePosition = start;

                    remaining = end - start;
                    if (remaining > 32765)
                        length = 65535;
                    else
                        length = remaining;
                    this.WriteUInt16BigEndian((ushort) length);
                }
            }else {
                this.WriteUInt16BigEndian((ushort) length);
            }
            // Set the back to where it was
            this.WritePosition = end;
            if (this.WritePosition > this.Length) {
                this.Length = this.WritePosition;
            }
        }	// end fillNonMixedDSSCommandLength(int)

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Copies the given number of bytes from the specified position
        /// into an array.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="destinationOffset"></param>
        /// <param name="sourceOffset"></param>
        /// <param name="count"></param>
        /// <returns>The number of bytes copied.</returns>
        /// -------------------------------------------------------------------------
        internal int CopyBytesTo(byte[] destination, int destinationOffset, int sourceOffset, int count)
        {
            // Offsets and count are not checked here. Array.Copy throws if they fall outside
            // either array.
            System.Array.Copy(this.Buffer, sourceOffset, destination, destinationOffset, count);
            return count;
        }	// end copyBytes()

        #endregion

        #endregion

        #endregion // Byte Conversion 	
    }

    /// <summary>
    /// Base class for DRDA requests.
    /// </summary>
    internal partial class DrdaRequest2 : ReplyProcessor
    {
        private const string RevisionTag = "$Revision:   1.47.1.0  $";

        internal bool IsCompleted;

        private string poolName;

        private string hostName;

        private string serverClass;

        /// <summary> The security mechanism sent with the access security request. </summary>
        private DRDASecMec securityMechanism;

        internal byte[] Payload;

        internal string CursorName;

        internal int RowCount;

        private byte[] packageName;

        private byte[] dataTypes;

        private object syncRoot;

        private string digest;

        private byte[] seed;

        private byte[] manClassLevel;

        /// <summary> Used to split numeric values into their bytes. </summary>
        private ValueUnion converter;

        /// <summary> Corresponds to the time of connection. </summary>
        private byte[] connectionTime;

        private byte[] serverAttributes;

        internal string PoolName
        {
            get {
                return this.poolName;
            }
            set {
                this.poolName = value;
            }
        }

        private string ProductPrefix {
            get {
                return DrdaConstants.ProductName;
            }
        }

        private string VendorPrefix {
            get {
                return DrdaConstants.DdtVendorPrefix;
            }
        }

        protected void SendRequest()
        {
            this.SendAndReceive(true);
        }

        /// <summary>
        /// Writes an access security request holding the security mechanism and the
        /// database name; for some mechanisms the security token is added as well.
        /// </summary>
        private void WriteAccessSecurity(bool chained)
        {
            int dssStart = 0;
            if (chained) {
                // Modifier 64 is used when the request is chained and 0 when it stands alone.
                dssStart = this.Binder.BeginDssHeader((short)1, (short)64);
            }
            else {
                dssStart = this.Binder.BeginDssHeader((short)1, (short)0);
            }

            int sectionStart = this.Binder.BeginTypedSection((short)4205);

            // A 6-byte parameter: its own length, code point 4514 and the security mechanism.
            Binder.WriteBigEndianShortFromInt(6);
            Binder.WriteInt16BigEndian((short)4514);
            Binder.WriteInt16BigEndian((short)securityMechanism);
            // The name is padded to at least 18 characters. Its length field is therefore at least
            // 22, which is 18 plus the 4-byte length and code point.
            Binder.WriteBigEndianShortFromInt(System.Math.Max(22, this.ObjectName.Length + 4));       // external name length
            Binder.WriteInt16BigEndian((short)8464);
            Binder.WriteString(this.ObjectName.PadRight(System.Math.Max(18, this.ObjectName.Length)));

            // Only these mechanisms add a token section with the client's public key. Other
            // mechanisms send just the mechanism and the name.
            switch (this.securityMechanism) {
            case DRDASecMec.USRENCPWD:
            case DRDASecMec.EUSRIDPWD:
            case DRDASecMec.EUSRIDNWPWD:
            case DRDASecMec.EUSRIDDTA:
            case DRDASecMec.EUSRPWDDTA:
            case DRDASecMec.EUSRNPWDDTA:
                int tokenStart = this.Binder.BeginTypedSection((short)4572);
                Binder.WriteBytes(this.Session.Crypto.GetConnectionKey());
                Binder.EndLongSection(tokenStart);
                break;
            }

            // Sections are closed innermost first, and the DSS last. Each length depends on the
            // bytes written inside it.
            Binder.EndLongSection(sectionStart); // fill in opened object length
            Binder.FinishChainedLength(dssStart);
        }

        private byte[] ManClassLevel
        {
            get {
                // Built on first access and kept afterwards.
                if (this.manClassLevel == null)
                    this.BuildManagerLevels();
                return this.manClassLevel;
            }
        }

        private byte[] ServerAttributes
        {
            get {
                // Built on first access and kept afterwards.
                if (this.serverAttributes == null)
                    this.BuildServerAttributes();
                return this.serverAttributes;
            }
        }

        private byte[] ConnectionTime
        {
            get {
                // Captured on first access, so the same bytes are returned for the life of this
                // request.
                if (this.connectionTime == null)
                    this.CaptureConnectionTime();
                return this.connectionTime;
            }
        }

        /// <summary> Stores six bytes of the current UTC time ticks. </summary>
        private void CaptureConnectionTime()
        {
            this.converter.Long = System.DateTime.UtcNow.Ticks;
            // Keeps six of the eight tick bytes, Byte2 through Byte7, and drops RawByte and Byte1.
            this.connectionTime = new byte[] {
                this.converter.Byte2,
                this.converter.Byte3,
                this.converter.Byte4,
                this.converter.Byte5,
                this.converter.Byte6,
                this.converter.Byte7
            };
        }
    }

    internal class InterruptCheckedRequest : DrdaRequest2
    {
        internal static string InterruptRevisionTag = "$Revision:   1.19.4.0  $";

        internal InterruptCheckedRequest(ConnectionSession session)
            : base(session)
        {
        }

        #region -- DDM Request handling --

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Writes a request carrying the stored payload. On failure the buffer
        /// is reset and the original exception is rethrown.
        /// </summary>
        /// -------------------------------------------------------------------------
        protected void SendPayloadRequest()
        {
            try {
                int dssStart = this.Binder.BeginDssHeader((short)1,
                    (short)0);
                int sectionStart = this.Binder.BeginTypedSection((short)8195);
                // The object length covers the 2-byte length, the 2-byte code point 8451 and the
                // payload. For example, a 10-byte payload gives 14.
                Binder.WriteBigEndianShortFromInt(Payload.Length + 4);       // DDM object length
                Binder.WriteInt16BigEndian((short)8451);
                Binder.WriteBytes(this.Payload);
                Binder.EndLongSection(sectionStart); // fill in opened object length
                Binder.FinishChainedLength(dssStart);	// fill in opened DSS length
            }
            catch {
                // The partly written request is discarded so it cannot go out with a later flush.
                // A failure while resetting is swallowed so that the original exception is the one
                // rethrown.
                try {
                    Binder.Reset();
                }
                catch {
                    // We were just trying to clean up the buffer.  We
                    // want to rethrow the original exception
                }
                throw;		// rethrow
            }
        }	// end requestRollback()

        internal override bool HandleCodepoint(short length, short codePoint)
        {
            short code = codePoint;

            // Code point 8720 raises an InterruptTokenInvalid exception after passing the length
            // to Buffer.a. All other code points go to the base handler.
            if (code == 8720) {
                this.Buffer.Skip((int)length);
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.INTERRUPT_TOKEN_INVALID,
                    new string[] { DB2Strings.INTERRUPT_TOKEN_INVALID });
            }

            return base.HandleCodepoint(length, codePoint);
        }	// end processDSSFormat()

        #endregion
    }

    /// -------------------------------------------------------------------------
    /// <summary> Base class for the converters that read and write column and
    /// parameter values.</summary>
    /// -------------------------------------------------------------------------  
	internal abstract class ValueHandler
	{
		internal abstract void ReadValue(Db2Parameter column, DrdaResultSet row);

		internal abstract void WriteValue(Db2Parameter column, DrdaResultSet row);

        internal abstract void WriteParameter(DB2Parameter parameter, DrdaRequest request);

        internal abstract void ReadParameter(DB2Parameter parameter, DrdaRequest request);

        internal static ValueHandler GetHandlerForColumn(Db2Parameter column)
        {
            switch (column.Handler) {
            // In these pairs the odd code maps to the Indicator variant of the codec used for the
            // even code.
            case ProtocolCode.Code500:
                return SmallIntCodec.Instance;

            case ProtocolCode.Code501:
                return SmallIntIndicatorCodec.Instance;

            case ProtocolCode.Code496:
                return IntCodec.Instance;

            case ProtocolCode.Code497:
                return IntIndicatorCodec.Instance;

            case ProtocolCode.Code492:
                return LongCodec.Instance;

            case ProtocolCode.Code493:
                return LongIndicatorCodec.Instance;

            case ProtocolCode.Code384:
                return FixedDateCodec.Instance;

            case ProtocolCode.Code385:
                return DateCodec.Instance;

            case ProtocolCode.Code392:
                return FixedLength26Codec.Instance;

            case ProtocolCode.Code393:
                return TimestampCodec.Instance;

            case ProtocolCode.Code388:
                return Binary8Codec.Instance;

            case ProtocolCode.Code389:
                return TimeCodec.Instance;

            case ProtocolCode.Code396:
            case ProtocolCode.Code452:
            case ProtocolCode.Code484:
            case ProtocolCode.Code912:
            case ProtocolCode.Code996:
                return FixedLengthCodec.Instance;

            case ProtocolCode.Code453:
                return CharArrayCodec.Instance;

            case ProtocolCode.Code397:
            case ProtocolCode.Code485:
            case ProtocolCode.Code913:
            case ProtocolCode.Code997:
                return LengthPrefixedCodec.Instance;

            // Offset 4 selects the 4-byte codec. Any other value selects the 8-byte one.
            case ProtocolCode.Code480:
                if (column.Offset == 4)
                    return Int32Codec.Instance;
                return Int64Codec.Instance;

            case ProtocolCode.Code481:
                if (column.Offset == 4)
                    return NullableInt32Codec.Instance;

                return NullableInt64Codec.Instance;

            case ProtocolCode.Code448:
            case ProtocolCode.Code456:
            case ProtocolCode.Code460:
            case ProtocolCode.Code476:
            case ProtocolCode.Code904:
            case ProtocolCode.Code908:
                return VarLengthCodec.Instance;

            case ProtocolCode.Code449:
                return StringParamCodec.Instance;

            case ProtocolCode.Code457:
            case ProtocolCode.Code461:
            case ProtocolCode.Code477:
            case ProtocolCode.Code905:
                return LongVarLengthCodec.Instance;

            case ProtocolCode.Code909:
                return BinaryParamCodec.Instance;

            case ProtocolCode.Code464:
            case ProtocolCode.Code472:
                return DbClobCodec.Instance;

            case ProtocolCode.Code465:
            case ProtocolCode.Code473:
                return NullableVarGraphicCodec.Instance;

            case ProtocolCode.Code468:
                return GraphicCodec.Instance;

            case ProtocolCode.Code469:
                return NullableGraphicCodec.Instance;

            // any of the lobs
            case ProtocolCode.Code404:
            case ProtocolCode.Code405:
            case ProtocolCode.Code408:
            case ProtocolCode.Code409:
            case ProtocolCode.Code412:
            case ProtocolCode.Code413:
            case ProtocolCode.Code960:
            case ProtocolCode.Code961:
            case ProtocolCode.Code964:
            case ProtocolCode.Code965:
            case ProtocolCode.Code968:
            case ProtocolCode.Code969:
            case ProtocolCode.Code988:
            case ProtocolCode.Code989:
                return LobCodec.Instance;

            // Any code not listed here is handled as decimal.
            default:
                return DecimalCodec.Instance;
            }
        }	// end getWriter4PrepareInput()


        /// -------------------------------------------------------------------------
        /// <summary> Returns the handler used to set and get parameter values,
        /// chosen by the parameter's DB2 type.
        /// </summary>
        /// -------------------------------------------------------------------------	
        internal static ValueHandler GetHandlerForParameter(DB2Parameter parameter)
        {

            // The type info is created on first use and kept on the parameter.
            if (parameter.TypeInfo == null)
                parameter.TypeInfo = new ParamTypeInfo(parameter);

            switch (parameter.TypeInfo.DbType) {
            case DB2DbType.SmallInt:
                return SmallIntIndicatorCodec.Instance;
            case DB2DbType.Integer:
                return IntIndicatorCodec.Instance;
            case DB2DbType.BigInt:
                return LongIndicatorCodec.Instance;
            case DB2DbType.Date:
                return DateCodec.Instance;
            case DB2DbType.Timestamp:
                return TimestampCodec.Instance;
            case DB2DbType.Time:
                return TimeCodec.Instance;
            case DB2DbType.Char:
                return CharArrayCodec.Instance;
            case DB2DbType.DataLink:
            case DB2DbType.Decimal:
            case DB2DbType.DecimalFloat:
                return LengthPrefixedCodec.Instance;
            case DB2DbType.LongVarBinary:
            case DB2DbType.VarBinary:
                return BinaryParamCodec.Instance;
            case DB2DbType.Binary:
                return VarBinaryCodec.Instance;
            case DB2DbType.Double:
                return NullableInt64Codec.Instance;
            case DB2DbType.Real:
                return NullableInt32Codec.Instance;
            case DB2DbType.LongVarChar:
            case DB2DbType.VarChar:
                return StringParamCodec.Instance;
            case DB2DbType.RowID:
                return LongVarLengthCodec.Instance;
            case DB2DbType.LongVarGraphic:
            case DB2DbType.VarGraphic:
                return NullableVarGraphicCodec.Instance;
            case DB2DbType.Graphic:
                return NullableGraphicCodec.Instance;
            case DB2DbType.Blob:
            case DB2DbType.Clob:
            case DB2DbType.DbClob:
            case DB2DbType.Xml:
                return LobCodec.Instance;
            case DB2DbType.Unknown:
            // Unknown and unlisted types fall back to the decimal handler.
            default:
                return DecimalCodec.Instance;
            }
        }	// end setWriter                


    }	// end abstract class ValueHandler


}
