using System;
using System.Text;
using System.IO;
using MiviTra.Common;

/*
 This class handles buffering blob data for text streaming in TDS
 There are three sources of data to this class
 -The TDS reader buffers
 -An up to 2MB byte[] array
 -An unbounded temp file
 */

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds 
{
	/** <summary>Utility for buffering TDS data.</summary> */
    internal class LargeValueBuffer : TdsConstants
    {
        
        internal const string RevisionTag = "$Revision:   1.5.3.0  $";

        private bool inMemory;
        private System.Text.Encoding encoding;
        private int dataType;

        private byte[] byteBuffer;
        private char[] charBuffer;
        private int charCount;
        private int byteLength;

        private int memoryLimit = 0x200000;
        private System.IO.FileStream tempFile;
        private System.IO.StreamReader tempReader;
        private int readerPosition;

        public LargeValueBuffer()
        {
        }
        
        /** <summary>Prepare to receive data and temp buffers.</summary> */
        internal void Load( TdsReader reader, int length, int type, System.Text.Encoding encoding )
        {
            this.byteLength = length;
            dataType = type;
            this.encoding = encoding;
            readerPosition = 0;
            this.charCount = 0;

            // If it fits in memory, read it into the byte buffer.
            if ( this.byteLength <= memoryLimit )
            {
                inMemory = true;
                EnsureByteBuffer( this.byteLength );
                reader.ReadBytes( byteBuffer, 0, this.byteLength );
                return;
            }

            // Else read it into a temp file
            inMemory = false;
            OpenTempFile();
            EnsureByteBuffer( 128*1024 );

            int count = this.byteLength;
            int current;
            for ( ; count > 0; count -= current )
            {
                current = System.Math.Min( count, byteBuffer.Length );

                reader.ReadBytes( byteBuffer, 0, current );
                this.tempFile.Write( byteBuffer, 0, current );
            }
        }

        internal object GetValue()
        {
            switch( dataType ) // Encoding expectations
            {
                case 99: // output charactors
                case 35:
                    if ( inMemory )
                        return encoding.GetString( byteBuffer, 0, this.byteLength );
                    else
                    {
                        EnsureByteBuffer( this.byteLength );
                        ReadBytes( 0, byteBuffer, 0, this.byteLength );
                        return encoding.GetString( byteBuffer, 0, this.byteLength );
                    }
            
                case 34: // output bytes
                    byte[] buf = new byte[ this.byteLength ];

                    if ( inMemory )
                        System.Buffer.BlockCopy( byteBuffer, 0, buf, 0, this.byteLength );
                    else
                        ReadBytes( 0, buf, 0, this.byteLength );

                    return buf;

                default:
                    return null;
            }
        }

        // Read data from the temp files
		internal int ReadChars( int position, char[] buffer, int offset, int length )
		{
			if ( buffer == null )
			{
				if ( this.charCount == 0 )
				{
					if ( inMemory )
						DecodeBuffer();							// Called when no data has been buffered yet
					else
						DecodeTempFile();
				}

				return this.charCount;
			}
			else
			{
				if ( inMemory || this.charCount != 0 )
				{
					// Move to fill charBuffer if needed.
					if ( this.charCount == 0 )
						DecodeBuffer();

					if ( position > this.charCount )
						// In the variable length buffer, reading past end
						throw MiviTra.Common.ExceptionFactory.CreateBadFieldOffsetException();
								
					// Adjust the charater count based on string size.
					if ( length > this.charCount - position )
						length = this.charCount - position;

					// Copy to user's specified destination
					System.Array.Copy( this.charBuffer, position, buffer, offset, length );
					return length;
				}
				else
				{
					if ( readerPosition == position )
					{
						if ( this.tempReader.EndOfStream )
							// No more bytes - special case to prevent the stream reader from
							// throwing an exception below.
							length = 0;
						else
						{
							// This handles reading sequentially through the stream without seeking `round
							length = this.tempReader.Read( buffer, offset, length );
							readerPosition += length;
						}
					}
					else
					{
						DecodeTempFile();
						
						if ( position > this.charCount )
							// In the variable length buffer, reading past end
							throw MiviTra.Common.ExceptionFactory.CreateBadFieldOffsetException();
			        					
						// Adjust the character count based on string size.
						if ( length > this.charCount - position )
							length = this.charCount - position;

						// Copy to user's specified destination
						System.Array.Copy( this.charBuffer, position, buffer, offset, length );
					}
					return length;															
				}
			}
		}

        // Read data from the blob in its native format
		internal int ReadBytes( int position, byte[] buffer, int offset, int length )
		{
			if ( buffer == null )
				return this.byteLength;

			if ( inMemory )
			{
				int bytesAvailable = System.Math.Min( length, this.byteLength - position );
				System.Array.Copy( byteBuffer, position, buffer, offset, bytesAvailable );

				return bytesAvailable;
			}
			else
			{
				this.tempFile.Position = position;
				return this.tempFile.Read( buffer, offset, length );
			}
		}

        // Deletes the file backing the stream
		internal void DeleteTempFile()
		{
			try
			{
				if ( this.tempReader != null )
				{
					this.tempReader.Close();
					this.tempReader = null;
				}
				
				if ( this.tempFile != null )
				{
					this.tempFile.Close();

					// Delete the temp file.
					new System.IO.FileInfo( this.tempFile.Name ).Delete();
					this.tempFile = null;
				}
			}
			catch ( Exception e )
			{
				ExceptionTracer.TraceWarning( e ); // no throw
			}
		}

        // size of the byte buffer needed
		private void EnsureByteBuffer( int size )
		{
			if ( byteBuffer != null && size <= byteBuffer.Length )
				return;
			
			if ( size < Constant161 )
				size = Constant161;
								
			byteBuffer = new byte[ size ];
		}

        // clean up the file stream associated with a stream reader
        ~LargeValueBuffer()
        {
            DeleteTempFile();
        }

        // converts native data to char[]
        private void DecodeBuffer()
        {
            if ( this.charBuffer == null || encoding.GetMaxCharCount( this.byteLength ) > this.charBuffer.Length )
            {
                // If the display buffer too small, or null, create it.
                this.charBuffer = encoding.GetChars( byteBuffer, 0, this.byteLength );
                this.charCount = this.charBuffer.Length;
            }
            else
                // Display Charbuffer large enough - use it directly and preserve it for future use.
                this.charCount = encoding.GetChars( byteBuffer, 0, this.byteLength, this.charBuffer, 0 );
        }

        // converts native data to char[]
        private void DecodeTempFile()
        {
            this.tempReader.DiscardBufferedData();
            this.tempReader.BaseStream.Position = 0;
            readerPosition = 0;
            this.charCount = 0;

            int approxCharMaxSize = encoding.GetMaxCharCount( this.byteLength );
            if ( this.charBuffer == null || approxCharMaxSize > this.charBuffer.Length )
                // If the display buffer too small, or null, create it.
                this.charBuffer = new char[ approxCharMaxSize ];
                    
            int charsRead = 0;
            while ( ( charsRead = this.tempReader.Read( this.charBuffer, this.charCount, approxCharMaxSize - this.charCount ) ) != 0 )
                this.charCount += charsRead;
        }

        // opens a file stream for an arbitrary large blob
        private void OpenTempFile()
        {
	        if( this.tempFile == null )
	        {
				String tempFileName = System.IO.Path.GetTempFileName();
				this.tempFile = new System.IO.FileStream( tempFileName, System.IO.FileMode.Create );
            }
			else
			{
				this.tempFile.SetLength(0);
				this.tempFile.Position = 0;
			}

			if (dataType == 99 || dataType == 35)
			{
				if (this.tempReader == null)
					this.tempReader = new StreamReader(this.tempFile, encoding);
				else
					this.tempReader.DiscardBufferedData();
			}
		}
    }   
}
