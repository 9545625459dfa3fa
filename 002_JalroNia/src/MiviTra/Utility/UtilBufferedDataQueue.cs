/*
 * Queues bytes in a PagedTempBuffer addressed by position. write and bufferAllData append at
 * endOfDataPos, and read and skip consume from currentPos. Positions are treated as a ring of
 * MAX_BUFFER_SIZE bytes: when endOfDataPos is not ahead of currentPos, the data is taken to wrap
 * past the ring end. Once every byte has been consumed the queue rewinds both positions to zero,
 * so storage is reused from the start. close releases the buffer's storage.
 */
namespace MiviTra.Utility
{
	/// <summary>
	/// A queue of data where data is buffered into pages where space is dynamically allocated.  Recently written
	/// to the buffer is kept in memory until the internal page buffer is full.  Contents of
	/// the internal page buffer are written to a temp file. This is used for any data that
	/// is sent through a PreparedStatement where the data has to be buffered 
	/// because we don't know its expected size
	/// until it is time for executing the insert/update.  In normal circumstances the entire
	/// buffer will always be in memory, but when inserting or updating a very
	/// large piece of data the tempfile will be used to hold overflow.
	/// This queue must be treated as a queue so that data is read in order from where it
	/// was written, to the queue.
	/// 
	/// The main purposes of this is to buffer data when data is to be inserted or updated using a
	/// incremental stream of data as opposed to sending the entire data in one set call.  
	/// 
	/// To allow sending from a buffer that will hold more than the
	/// Integer.MAX_SIZE limit (2^32), file IO will be used.  One reason to use this is when updating or inserting
	/// from a resultSet.stream.
	/// </summary>
	internal class UtilBufferedDataQueue
	{
		internal const string footprint = "$Revision:   1.3  $";
		/// <summary>
		/// Equals int.MaxValue and serves as the ring length in all position arithmetic.
		/// </summary>
		private const int MAX_BUFFER_SIZE = 2147483647;

		/// <summary>
		/// Set by the second constructor, or created on the first write or bufferAllData call.
		/// </summary>
		private PagedTempBuffer buffer;
		private int currentPos;
		private int endOfDataPos;
		/// <summary>
		/// Needed because equal positions alone could mean either no data or a full ring; when the
		/// queue is not empty and the positions are equal, numBufferedBytes reports
		/// MAX_BUFFER_SIZE.
		/// </summary>
		private bool isEmpty;

		/// <summary>
		/// UtilBufferedDataQueue Constructor
		/// 
		/// Establish a data queue with no physical buffer associated until
		/// sometime later.
		/// </summary>
		internal UtilBufferedDataQueue()
		{
			// Only the positions are set here; no buffer is allocated until data arrives.
			this.empty();
			this.buffer = null;
		}

		/// <summary>
		/// UtilBufferedDataQueue Constructor
		/// 
		/// Establish a data queue for an exising buffer that already has
		/// data.  Allows queue reader/writer to re-use existing buffer
		/// contents
		/// </summary>
		/// <param name="buffer">
		/// The buffer containing the actual data.  Can only contain
		/// data of 2^31 bytes or less.  Attempts to use larger sized
		/// buffers will result in unpredictable behavior.
		/// </param>
		/// <param name="length">
		/// Length, in bytes, of the data contained in the buffer.
		/// </param>
		internal UtilBufferedDataQueue(PagedTempBuffer buffer, int length)
		{
			// currentPos keeps its default of 0, so reading starts at the beginning of the
			// supplied buffer.
			this.buffer = buffer;
			this.endOfDataPos = length;
			this.isEmpty = false;
		}

		/// <summary>
		/// Returns the number of bytes currently available to be read from the queue.
		/// </summary>
		internal int numBufferedBytes()
		{
			if (isEmpty)
			{
				return 0;
			}
			// currentPos 10 with endOfDataPos 30 gives 20. After a wrap, currentPos
			// MAX_BUFFER_SIZE - 5 with endOfDataPos 3 gives 8.
			if (endOfDataPos > currentPos)
			{
				return endOfDataPos - currentPos;
			}
			else
			{
				return MAX_BUFFER_SIZE - currentPos + endOfDataPos;
			}
		}

		/// <summary>
		/// Read all bytes from a dataProvider, and store them in this queue's buffer.
		/// </summary>
		internal void bufferAllData(DataSource dataProvider)
		{
			// if no buffer, create one.
			if (buffer == null)
			{
				buffer = new PagedTempBuffer();
			}

			// add all data in the stream to the buffer
			int bytesBuffered = buffer.ReadFrom(endOfDataPos, dataProvider);

			// if any bytes were buffered, mark the queue as non-empty
			if (bytesBuffered != 0)
			{
				// ReadFrom writes at endOfDataPos and returns the number of bytes taken from the
				// provider; a zero count leaves the queue state unchanged.
				endOfDataPos = endOfDataPos + bytesBuffered;
				isEmpty = false;
			}
		}

		/// <summary>
		/// Add the specified bytes to the end of the queue.
		/// </summary>
		/// <param name="b">
		/// contains bytes to be written
		/// </param>
		/// <param name="offset">
		/// The offset to start writing from in the stream
		/// </param>
		/// <param name="len">
		/// The number of bytes to write.
		/// </param>
		internal int write(byte[] b, int offset, int len)
		{
			// if no buffer, create one.
			if (buffer == null)
			{
				buffer = new PagedTempBuffer();
			}

			// add all data in the stream to the buffer
			buffer.WriteRange(endOfDataPos, b, offset, len);
			// A zero-length write leaves isEmpty as it was.
			if (len != 0)
			{
				endOfDataPos += len;
				isEmpty = false;
			}
			return len;
		}

		/// <summary>
		/// Reads a byte array off of the queue.
		/// 
		/// The data is read from the end of the queue (the earliest bytes added.)
		/// 
		/// After the data is read off the queue it is removed.
		/// </summary>
		/// <param name="returnBuffer">
		/// The array to write into
		/// </param>
		/// <param name="returnBufferOffset">
		/// The position to start writing in THE RETURN BUFFER.  This
		/// control is different from the read position on the queue.
		/// </param>
		/// <param name="length">
		/// The length of the data to copy
		/// </param>
		/// <returns>
		/// The number of bytes read.
		/// </returns>
		internal int read(byte[] returnBuffer, int returnBufferOffset, int length)
		{

			// A zero-length request returns before any state is touched.
			if (length == 0)
				return 0;

			int bytesRead = 0;

			// if empty there is nothing to read
			if (isEmpty)
			{
				return 0;
			}

			// if more bytes requested than are available only fill to the end.
			if (length > numBufferedBytes())
			{
				// Requests larger than the buffered amount are clamped, so the return value can be
				// smaller than length.
				length = numBufferedBytes();
			}

			// if the buffer hasn't wrapped len = length
			if (currentPos < endOfDataPos)
			{
				bytesRead = buffer.ReadRange(currentPos, returnBuffer,
										returnBufferOffset, length);
				currentPos += bytesRead;
			}
			else	// buffer has wrapped, data to be filled is contained in 2 buffers
			// must treat the buffer as a circular buffer
			{
				int copyLen;
				// In the wrapped case the read goes up to the ring end first. With currentPos
				// MAX_BUFFER_SIZE - 3 and length 10, it copies 3 bytes, sets currentPos to 0, then
				// copies 7 more after them in the return buffer.
				if (length < MAX_BUFFER_SIZE - currentPos)
				{
					copyLen = length;
				}
				else
				{
					copyLen = MAX_BUFFER_SIZE - currentPos;
				}

				// Get first half of data
				int tempRead = buffer.ReadRange(currentPos, returnBuffer,
											returnBufferOffset, copyLen);

				length -= tempRead;
				currentPos += tempRead;
				bytesRead += tempRead;

				// fetch any wrapped data.  
				if (currentPos == MAX_BUFFER_SIZE)
				{
					currentPos = 0;
				}
				if (length > 0)
				{
					tempRead = buffer.ReadRange(currentPos, returnBuffer,
											returnBufferOffset + tempRead,
											length);
					currentPos += tempRead;
					bytesRead += tempRead;
				}
			}

			// if all that was available has been read empty queue
			if (currentPos == endOfDataPos)
			{
				// Reaching endOfDataPos resets both positions to 0, so the next write starts at
				// the beginning of the buffer again.
				this.empty();
			}

			return bytesRead;
		}

		/// <summary>
		/// Reset all members to their empty state.
		/// </summary>
		internal void empty()
		{
			// Only the positions are reset; the buffer and its contents stay allocated until
			// close.
			currentPos = 0;
			endOfDataPos = 0;
			isEmpty = true;
		}


		/// <summary>
		/// Free resources associated with the physical buffer.
		/// Must be called when finished using object because
		/// The temp buffer isn't guaranteed to be closed until its
		/// finalize method is called, which only occurs once freeing
		/// this object is discovered.
		/// </summary>
		internal void close()
		{
			if (buffer != null)
			{
				try
				{
					// Reset(true) is asked to release the buffer's storage. A UtilException thrown
					// there is swallowed, so close does not throw for it.
					buffer.Reset(true);
				}
				catch (UtilException)
				{	// ignore - we are just trying to clean up
				}
			}
		}

		/// <summary>
		/// Skip the specified number of bytes on the queue.
		/// </summary>
		/// <param name="numBytesToSkip">
		/// The number of Bytes to skip.
		/// </param>
		public void skip(int numBytesToSkip)
		{
			if (numBytesToSkip <= 0)
			{
				return;
			}

			// if empty there is nothing to skip
			if (isEmpty)
			{
				return;
			}

			// if more bytes requested than are available empty the queue.
			if (numBytesToSkip >= numBufferedBytes())
			{
				// Skipping at least everything buffered empties the queue and rewinds both
				// positions.
				this.empty();
				return;
			}

			// if the buffer hasn't wrapped len = length
			if (currentPos < endOfDataPos)
			{
				currentPos += numBytesToSkip;
			}
			else if (numBytesToSkip < MAX_BUFFER_SIZE - currentPos)
			{
				currentPos += numBytesToSkip;
			}
			else
			{
				// The skip passes the ring end. With currentPos MAX_BUFFER_SIZE - 4 and a skip of
				// 10, 4 bytes reach the end and the position lands at 6.
				numBytesToSkip -= (MAX_BUFFER_SIZE - currentPos);
				currentPos = numBytesToSkip;
			}
		}
	}
}
