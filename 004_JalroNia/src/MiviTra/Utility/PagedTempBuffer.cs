/*
 * Provides a growable byte buffer addressed by absolute position. The bytes live in fixed-size
 * power-of-two pages held in a direct-mapped in-memory cache, and a dirty page is spilled to a
 * temporary file when its slot is needed for another page. A position splits into a page number
 * (pos >> blkbits) and an offset (pos & (blksiz - 1)). Every read and write goes through getBlock,
 * which maps the page to a slot, writes back any dirty page it evicts and can reload the requested
 * page from the file. maxValid is the logical length: writes extend it, while reads and copies are
 * clamped to it.
 */
using System;
using System.IO;

namespace MiviTra.Utility
{
    class PagedTempBuffer : PagedBufferBase 
   {
      internal const string RevisionTag = "$Revision:   1.17.5.0  $";

      /// <summary>
      /// By default there are 128 slots, and setBlkbits(16) selects 16384-byte pages, so about 2 MB
      /// stays in memory before pages spill.
      /// </summary>
      internal PagedTempBuffer()
      {
         Initialize(BLKSIZE_BYTEARRAY, DEFAULT_INITIAL_SIZE);
      }
     
      /// <summary>
      /// Splits blksize into its largest power-of-two factor, capped at 64, which becomes the
      /// page-size factor, and the remaining quotient, which becomes the slot count. For example,
      /// 12 gives factor 4 and 3 slots of 4096 bytes. 64 gives factor 64 and 1 slot of 65536 bytes.
      /// An odd 5 gives factor 1 and 5 slots of 1024 bytes.
      /// </summary>
      internal PagedTempBuffer(int blksize)
      {
         int blkbits;
         int blk = blksize;

         if (blk % 2 != 0)
         {
            blk = blksize;
            blkbits = 1;
         }
         else
         {
            int j;
            // The loop stops at the first j where 2^(j+1) does not divide blk; if every test
            // divides, j ends at 6.
            for (j = 1; j < 6; j++)
               if (blk % (1 << (j + 1)) != 0)
                  break;
            blkbits = 1 << j;
            blk = blksize / blkbits;
         }

         Initialize(blk, blkbits);
      }

      internal PagedTempBuffer(int blksize, int blkbits)
      {
         Initialize(blksize, blkbits);
      }

      /// <summary>
      /// The first argument is the slot count (maxBlocks) and the second is the size factor passed
      /// to setBlkbits. Pages are not created here; getBlock allocates them on first use.
      /// </summary>
      internal void Initialize(int blksize, int blkbits)
      {
         blocks = null;
         indx = 0;
         maxIndx = 0;
         maxBlocks = blksize;
         setBlkbits(blkbits);
         tempFile = null;
         tempFileStream = null;
         maxValid = 0;
         tempbuf = new byte[256];
         // The useMemory setter stores into useTempFile, so this line turns on spilling dirty
         // pages to the temporary file.
         useMemory = true;
      }

      /// <summary>
      /// The class stores this object but never locks on it itself.
      /// </summary>
      private object lockObject;
      internal object LockObj
      {
          get { return lockObject; }
          set { lockObject = value; }
      }
      
      internal bool useMemory
      {
         get { return useTempFile; }
         set { useTempFile = value; } 
      }

      internal override void WriteByte(int pos, byte b)
      {
         // The single byte goes through the shared tempbuf scratch array, as ReadByte does.
         tempbuf[0] = b;
         WriteRange(pos,tempbuf,0,1);
      }

      internal override int Write(int pos, byte[] bItm)
      {
         return WriteRange(pos, bItm, 0, bItm.Length);
      }

      /// <summary>
      /// Copies the bytes page by page. For example, with 16384-byte pages, writing 10 bytes at pos
      /// 16380 puts 4 bytes at the end of page 0 and 6 bytes at the start of page 1.
      /// </summary>
      internal override int WriteRange(int pos, byte[] bItm, int pos_in_bItm, int noOfBytes)
      {
         if (noOfBytes > (bItm.Length - pos_in_bItm))
            noOfBytes = (bItm.Length - pos_in_bItm);

         if (noOfBytes == 0)
            return 0;

         int cbi = pos >> blkbits;
         BufferPage cb = null;
         int total_filled = 0;
         bool outOfMem = false;
         while (true)
         {
            // Masking gives the in-page offset only because blksiz is always 1 << blkbits.
            int pos_in_blk = pos & (blksiz - 1);
            int endOfBlock = blksiz - pos_in_blk;
            if (endOfBlock > noOfBytes)
               endOfBlock = noOfBytes;

             //following if statement added to avoid reading from disk when the block to write is not touched before
             bool isRead = true;
             // Loading the old page from the file is skipped when the write covers the whole page
             // or starts at or past maxValid.
             if (endOfBlock == blksiz || pos >= maxValid)
             {
                 isRead = false;
             }

             cb = getBlock(cbi,isRead);
             
             // A null page means its slot held a dirty page that could not be spilled because
             // useTempFile is off. The method then returns the negated count of bytes already
             // written.
             if (cb == null)
            {
               outOfMem = true;
               break;
            }

            cb.IsDirty = true;
            // copy that many bytes
            System.Array.Copy(bItm, pos_in_bItm,cb.Data, pos_in_blk, endOfBlock);

            // update 
            pos += endOfBlock;
            noOfBytes -= endOfBlock;
            total_filled += endOfBlock;
            if (noOfBytes == 0)
               break;

            pos_in_bItm += endOfBlock;
            
            cbi += 1;
         }

         // maxValid only grows here, so overwriting bytes inside the existing data leaves the
         // length unchanged.
         if (pos > maxValid)
              maxValid = pos;
         if (outOfMem)
            return -total_filled;
         return total_filled;
      }
      
      /// <summary>
      /// Fills pages from st starting at pos. A NO_MORE_DATA_TO_READ UtilException ends the read
      /// early: the count so far is returned and maxValid covers the partial data. Other
      /// UtilExceptions propagate. A negative result means a page could not be obtained.
      /// </summary>
      internal override int ReadFromSource(int pos, DataSource st, int noOfBytes)
      {
          if(noOfBytes == 0)
              return 0;
          int cbi = pos >> blkbits;
          BufferPage cb = null;
          int total_filled=0;
          bool err=false;
          while(true)
          {
            int pos_in_blk = pos & (blksiz - 1);
            // bytes we can fill in the block w/o crossing the block boundary
            int btw = blksiz - pos_in_blk;   

            // but it should not be more than the input size
            if(btw > noOfBytes)
                btw = noOfBytes;

             //following if statement added to avoid reading from disk when the block to write is not touched before
             bool isRead = true;
             if (btw == blksiz || pos >= maxValid)
             {
                 isRead = false;
             }

            cb = getBlock(cbi, isRead);
            
            if(null == cb)
            {
               err = true;
               break;
            }

            cb.IsDirty = true;
            // copy that many bytes
            
            int nr;
            int noOfBytesToWrite = btw;
            // Keeps calling st.read until this page's chunk is full, because a single read may
            // return fewer bytes than requested.
            while(noOfBytesToWrite > 0)
            {
                try
                {
                    nr = st.read(cb.Data, pos_in_blk, noOfBytesToWrite);
                    noOfBytesToWrite = noOfBytesToWrite - nr;
                    pos_in_blk += nr;
                    total_filled += nr;
                }
                catch (UtilException ge)
                {
                    // end of stream: keep what was read so far
                    if (ge.Reason == UtilExceptionReason.NO_MORE_DATA_TO_READ)
                    {
                        // pos advances only by the bytes actually read into this page, so maxValid
                        // ends exactly at the last byte received.
                        pos += btw - noOfBytesToWrite;
                        if (pos > maxValid)
                        {
                            maxValid = pos;
                        }

                        return total_filled;
                    }
                    else
                        throw ge;
                }
            }
            // update 
            pos += btw;
            noOfBytes -= btw;
            if(noOfBytes == 0)
                break;

            cbi++;
         }

         if (pos > maxValid)
             maxValid = pos;

         if(err)
            return -total_filled;
         return total_filled;
      }

      internal override int ReadAllFrom(DataSource stream)
      {
           // The count is Int32.MaxValue, so the read ends on NO_MORE_DATA_TO_READ or on a page
           // that cannot be obtained.
           return ReadFromSource(0, stream, Int32.MaxValue);
      }

      internal int ReadFrom(int pos, DataSource stream)
      {
         return ReadFromSource(pos, stream, Int32.MaxValue);
      }

      internal override byte ReadByte(int pos)
      {
          // At pos == maxValid, ReadRange is clamped to 0 bytes, so this throws TEMP_BUF_READ_ERR.
          int actual_len = ReadRange(pos, tempbuf, 0, 1);
          if (actual_len != 1)
              throw new UtilException(UtilExceptionReason.TEMP_BUF_READ_ERR);
          return tempbuf[0];
      }

      internal override byte[] ReadBytes(int pos, int len)
      {
         // Shortens the request to the valid data. For example, with maxValid 100, pos 90 and len
         // 20, a 10-byte array is returned.
         if(pos + len > maxValid)
             len = maxValid - pos;
         byte[] ba = new byte[len];
         int actual_len = ReadRange(pos,ba,0,len);
         if(actual_len != len)
             throw new UtilException(UtilExceptionReason.TEMP_BUF_READ_ERR);
         return ba;
      }

      internal override int ReadRange(int pos, byte[] tombsitem, int pos_in_item, int noOfBytes)
      {
         // Clamping to maxValid means reading at the end returns 0 rather than stale page bytes.
         if(pos + noOfBytes > maxValid)
             noOfBytes = maxValid - pos;

         if (noOfBytes == 0)
            return 0;
         int cbi = pos >> blkbits;
         int total_filled=0;
         BufferPage cb = null;
         while(true)
         {
            int pos_in_blk = pos & (blksiz - 1);
             
            // bytes we can fill in the block w/o crossing the block boundary
            int btw = blksiz - pos_in_blk;   

            // but it should not be more than the input size
            if(btw > noOfBytes)
                btw = noOfBytes;
              
            // get the block buffer
            if(indx == cbi && blocks[indx].PageIndex == cbi  && blocks[indx].Data.Length - pos_in_blk >= btw)
            {
                cb = blocks[indx];
            }
            else
                cb = getBlock(cbi,true);
           
            // copy that many bytes
            System.Array.Copy(cb.Data, pos_in_blk, tombsitem,pos_in_item, btw);
            total_filled += btw;

            // update 
            noOfBytes -= btw;
            if(noOfBytes == 0)
               break;

            pos_in_item += btw;
            pos += btw;

            cbi++;

         }
          
          return total_filled;
      }

      /// <summary>
      /// Not clamped to maxValid. Any failure is rethrown as UtilException TEMP_BUF_READ_ERR with
      /// the original message.
      /// </summary>
      public byte GetByte(int pos)
      {
         try
         {
             int cbi = pos >> blkbits;
             int blkpos = pos & (blksiz - 1);
             // The same fast path as ReadRange applies: the last used slot is read directly when
             // it holds page cbi.
             if(indx == cbi && blocks[indx].PageIndex == cbi)
                 return blocks[indx].Data[blkpos];

             BufferPage cb = getBlock(cbi,true);
             return cb.Data[blkpos];
         }
         catch(System.Exception e)
         {
             throw new UtilException(UtilExceptionReason.TEMP_BUF_READ_ERR,e.Message);
         }
      }

      internal override int CopyTo(int pos, DataTarget targetBuf, int noOfBytes)
      {
          // Pages are handed to targetBuf.write in order, straight from page memory without a copy
          // array.
          if(pos + noOfBytes > maxValid)
              noOfBytes = maxValid - pos;

          if(noOfBytes == 0)
              return 0;

          int cbi = pos >> blkbits;
          int total_filled = 0;
          BufferPage cb = null;
          while(true)
          {
              int pos_in_blk = pos & (blksiz - 1);

              // bytes we can fill in the block w/o crossing the block boundary
              int btw = blksiz - pos_in_blk;

              // but it should not be more than the input size
              if (btw > noOfBytes)
                  btw = noOfBytes;

              cb = getBlock(cbi,true);

              // copy that many bytes

              targetBuf.write(cb.Data, pos_in_blk, btw);
              total_filled += btw;

              // update 
              noOfBytes -= btw;
              if (noOfBytes == 0)
                  break;

              pos += btw;
              cbi++;

          }
          return total_filled;
      }

      internal override int CopyAllTo(DataTarget targetBuf)
      {
          // Copies the whole valid range, from 0 up to maxValid.
          return CopyTo(0,targetBuf,GetLength());
      }

      internal int Length
      {
          get
          {
              // Length and GetLength both return maxValid, the end of the highest byte written.
              return maxValid;
          }
      }
      /**
       * Truncates the length of the buffer to zero.
       */
      internal override void Clear()
      {
          // Pages are invalidated rather than freed: they stay allocated for reuse, and because
          // they are marked clean their old contents are never spilled later.
          maxValid = 0;
           
          for (int i = 0; blocks != null && i < blocks.Length; i++)
          {
              BufferPage cb = blocks[i];
              if (cb != null) 
                  cb.Invalidate();
          }
         
          // This if statement guards the whole try block below, so the file is truncated only when
          // one has been opened.
          if(tempFileStream != null)
          
          try
          {
              tempFileStream.SetLength(0);
          }
          
          catch (System.IO.IOException e)
          {
              throw new UtilException(UtilExceptionReason.TEMP_FILE_TRUNCATE_ERR,e.Message);
          }
      }

      /// <summary>
      /// The parameter shadows the useMemory property and does not change it. With true, the temp
      /// file is also closed and deleted (an IOException is ignored), and every page is dropped.
      /// maxIndx and write-through mode are then reset so pages are allocated afresh.
      /// </summary>
      internal override void Reset(bool useMemory)
      {
          if (!useMemory)
          {
              Clear();
              return;
          }

          maxValid = 0;

          if (tempFileStream != null)
          {
              try
              {
                  tempFileStream.Close();
                  tempFileStream = null;
                  tempFile.Delete();
                  tempFile = null;
              }
              catch (System.IO.IOException ) { }
          }

          if (blocks != null)
          {
              for (int i = 0; i < blocks.Length; i++)
              {
                  blocks[i] = null;
              }
              maxIndx = 0;
              _useWriteThrough = false;
          }  
      }

      internal override int GetLength()
      {
         return maxValid;
      }

      internal void DeleteTempFile()
      {
         if (tempFileStream != null)
         {
            // Any exception from closing or deleting is swallowed, and the finally block clears
            // the field in every case.
            try
            {
               tempFileStream.Close();            
               new System.IO.FileInfo(tempFileStream.Name).Delete();
            }
            catch(Exception ) {}
            finally
            {
               tempFileStream = null;
            }
         }
      }

      /// <summary>
      /// The value 16 maps to 14 bits (16384-byte pages). Otherwise blkbits is floor(log2 f) + 10:
      /// f = 4 gives 12 (4096 bytes) and f = 1 or 0 gives 10 (1024 bytes). A negative f never
      /// shifts down to 0, so the loop runs to 54 and falls back to 14 bits.
      /// </summary>
      private void setBlkbits(int f)
      {
         if(f == DEFAULT_INITIAL_SIZE)
         {
            blksiz = BLKSIZE;
            blkbits = BLKSIZE_BITS;
            return;
         }

         int i;
         for(i = 1; i < 54; i++)
         {
            if((f>>i) == 0)
            {
                    blkbits = i - 1 + DEFAULT_INITIAL_SIZE_BITS;
               break;
            }
         }

         if(i == 54)
            blkbits = BLKSIZE_BITS;
          blksiz = 1 << blkbits;
      }

      private BufferPage getBlock(int cbi, bool fromfile)
      {
         int i;
         int j;
         BufferPage[] bc;

         if(_useWriteThrough)
            j = cbi%maxIndx;
         else
         {
            // Slots are direct-mapped: page p uses slot p while p is below maxBlocks, and slot p %
            // maxBlocks after that. For example, with 128 slots page 300 uses slot 44 and evicts
            // whatever page that slot holds.
            if(cbi < maxBlocks)
               j = cbi;
             else
                 j = cbi % maxBlocks;

            if(blocks == null || j >= blocks.Length)
            {
               // The slot array grows in steps of 100, capped at maxBlocks. For example, a first
               // access to page 5 makes 105 slots; a later access to page 110 grows it to min(210,
               // 128) = 128.
               i = System.Math.Min(j+BLOCK_LIST_INCREMENT, maxBlocks);
               bc = new BufferPage[i];
               if(blocks != null)
               {
                  for(int m = 0; m < blocks.Length; m++)
                     bc[m] = blocks[m];
               }
               blocks = bc;
            }
         }

         if(blocks == null)
            throw new System.OutOfMemoryException();
         // A missing page is allocated here. If the allocation throws OutOfMemoryException,
         // write-through mode starts and the slot is chosen as cbi % maxIndx, the count of pages
         // already allocated.
         if(blocks[j] == null)
         {
            try
            {
                blocks[j] = new BufferPage(blksiz);
                maxIndx++;
            }
            catch(System.OutOfMemoryException )
            {
                _useWriteThrough = true;
                j = cbi % maxIndx;
            }
         }

            BufferPage thisBlockCache = blocks[j];
            // Reusing a slot for another page first writes its dirty contents to the file at that
            // page's own offset. If spilling is off, null is returned instead.
            if(thisBlockCache.PageIndex != cbi)
            {
                // spill dirty data to the file before reusing the block
                if(thisBlockCache.IsDirty)
                {
                    if(useTempFile)
                        dumpIntoFile(thisBlockCache);
                    else
                        return null;
                }

                thisBlockCache.PageIndex = cbi;
                thisBlockCache.IsDirty = false;

                // When fromfile is false, the page keeps whatever bytes it held before, and the
                // caller's copy overwrites them.
                if(fromfile)
                {
                    loadFromFile(thisBlockCache);
                    thisBlockCache.IsDirty = false;
                }
            }
            // indx records the slot just returned so the fast paths in ReadRange and GetByte can
            // find it again.
            indx = j;


           
         return blocks[j];
        }

      private System.IO.FileStream getTempFileHandle()
      {
          if (tempFileStream == null)
          {
              try
              {
                  // The file is created lazily on the first spill or load. GetTempFileName creates
                  // an empty file, which FileMode.Open then opens for reading and writing.
                  string tempFileName = System.IO.Path.GetTempFileName();
                  tempFile = new System.IO.FileInfo(tempFileName);
                  tempFileStream = tempFile.Open(System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);

              }
              catch (System.IO.IOException excp)
              {
                  throw new UtilException(UtilExceptionReason.TEMP_FILE_CREATE_ERR,excp.Message);
              }
          }

          return tempFileStream;
      }

      private void dumpIntoFile(BufferPage blk)
      {
          System.IO.FileStream tempHandle = getTempFileHandle();

          // Each page has a fixed file offset equal to its page number times the page size. For
          // example, page 3 with 16384-byte pages sits at 49152, so loadFromFile reads back the
          // same bytes.
          int seek = blk.PageIndex << blkbits;
          try
          {
              tempHandle.Seek(seek, System.IO.SeekOrigin.Begin);
              
              tempHandle.Write(blk.Data, 0, blk.Data.Length);
          }
          catch (System.IO.IOException e)
          {
              throw new UtilException(UtilExceptionReason.TEMP_FILE_WRITE_ERR,e.Message);
          }
      }


      private void loadFromFile(BufferPage blk)
      {
          // Loading also creates the temp file if none exists yet.
          System.IO.FileStream tempHandle = getTempFileHandle();

          int seek = blk.PageIndex << blkbits;
          try
          {
              tempHandle.Seek(seek, System.IO.SeekOrigin.Begin);

              tempHandle.Read(blk.Data, 0, blk.Data.Length);
          }
          catch (System.IO.IOException e)
          {
              throw new UtilException(UtilExceptionReason.TEMP_FILE_READ_ERR,e.Message);
          }       
      }

      ~PagedTempBuffer()
      {
          // If the file is still open when the object is collected, the finalizer closes and
          // deletes it.
          DeleteTempFile();
      }

      // instance variables
      BufferPage[] blocks;
      /// <summary>
      /// Slot that getBlock returned last.
      /// </summary>
      int indx;
      /// <summary>
      /// Upper limit on the number of slots, and the modulus used for slot mapping outside
      /// write-through mode.
      /// </summary>
      int maxBlocks;
      /// <summary>
      /// Base-2 logarithm of the page size, so pos &gt;&gt; blkbits gives the page number.
      /// </summary>
      int blkbits;
      int blksiz;            // block size for buffer caching
      byte[] tempbuf;        // scratch buffer for single-byte access
      /// <summary>
      /// One past the highest byte written; reads and copies stop here.
      /// </summary>
      int maxValid;          
      System.IO.FileInfo tempFile;        // file handle if needed
      System.IO.FileStream tempFileStream;   // file handle if needed
      /// <summary>
      /// Number of pages allocated so far, and the modulus used for slot choice in write-through
      /// mode.
      /// </summary>
      int maxIndx;
      bool useTempFile;      // dirty blocks may be spilled to the temp file
      /// <summary>
      /// Set after a page allocation fails; from then on getBlock reuses slots among pages already
      /// allocated.
      /// </summary>
      Boolean _useWriteThrough;

      // constants
      const int DEFAULT_INITIAL_SIZE_BITS = 10;
      /// <summary>
      /// Growth step for the slot array.
      /// </summary>
      const int BLOCK_LIST_INCREMENT = 100;
      const int BLKSIZE_BITS = 14;
      const int BLKSIZE = 1<<BLKSIZE_BITS;    //16384   // default block size
      const int BLKSIZE_BYTEARRAY = 128;      // default number of cached blocks
      /// <summary>
      /// Size factor that setBlkbits maps directly to the default page size.
      /// </summary>
      const int DEFAULT_INITIAL_SIZE = 16;
   }


   class BufferPage
   {
      internal byte[] Data;
      internal int PageIndex;
      internal Boolean IsDirty;

      internal BufferPage(int size)
      {
         Data = new byte[size];
         // A PageIndex of -1 marks a page holding no data, so the first getBlock for any page
         // treats it as a miss.
         PageIndex = -1;
         IsDirty = false;
      }

      internal void Invalidate()
      {
         // Data is kept for reuse, but the page is marked empty and clean so getBlock will never
         // spill its old contents.
         PageIndex = -1;
         IsDirty = false;
      }

   }
}
