/*
 * Holds three internal helpers for a database provider. ParameterBatch collects parameter binders
 * for one statement and records which kinds of binder it holds. It rewrites the statement's bind
 * names, pushes LOB input values row by row, and copies output values back into parameters.
 * LobDataTransfer reads and writes large-object data. It uses inline data carried in the locator
 * bytes when there is any, and otherwise runs request/response exchanges on the connection's
 * request channel. OracleMetaDataProvider maps a schema collection name to a loader object and
 * fills the connection details row.
 */
namespace JalroNia.Oracle
{
   using System;
   using System.Data;
   using MiviTra.Common;
   
   // LAYER: Interface, service(s).

   internal sealed class ParameterBatch
   {
      /// <summary>
      /// Binders are kept in the order they were added, and a binder's list index is its bind
      /// position. PrepareBindNames, ApplyStatusBytes and the indexer all use that position, so it
      /// must not be reordered.
      /// </summary>
      private System.Collections.Generic.List<ParameterBinder> binders;
      /// <summary>
      /// Zero means a non-array bind, and ExecuteInputParams treats it as a single row.
      /// </summary>
      private int iterationCount;
      private int batchSize;
      /// <summary>
      /// These three flags and arrayParamCount are only ever raised by AddParameter and never
      /// cleared, so they describe every binder added so far.
      /// </summary>
      private bool hasLongParams;
      private bool hasXmlParams;
      private bool hasOutputParams;
      /// <summary>
      /// Counts binders that carry a cursor and gives the number of slots CollectValues fills.
      /// </summary>
      private int arrayParamCount;
      private int rowLimit;
      private bool isArrayBound;
 
      internal ParameterBatch() {
         binders = new System.Collections.Generic.List<ParameterBinder>();
      }

      /// <summary>
      /// Appends the binder and updates the summary flags from it. Adding the same binder twice
      /// adds it twice to the list and counts its cursor twice.
      /// </summary>
      internal void AddParameter(ParameterBinder binder) {
         binders.Add(binder);
         if (binder.IsLobType) hasLongParams = true;
         if (binder.IsXmlType) hasXmlParams = true;
         if (binder.HasCursor) arrayParamCount++;
         // Any direction other than Input, such as Output, InputOutput or ReturnValue, marks the
         // batch as having outputs.
         if (binder.Direction != System.Data.ParameterDirection.Input) hasOutputParams = true;
      }

      internal int IterationCount {
         get { return iterationCount; }
         set { iterationCount = value; }
      }

      internal int BatchSize {
         get { return batchSize; }
         set { batchSize = value; }
      }

      internal int RowLimit {
         get { return rowLimit; }
         set { rowLimit = value; }
      }

      internal bool IsArrayBound {
         get { return isArrayBound; }
         set { isArrayBound = value; }
      }

      internal int Count {
         get { return binders.Count; }
      }

      internal int ArrayParamCount {
         get { return arrayParamCount; }
      }

      internal ParameterBinder this[int index] {
         get { return binders[index]; }
      }

      /// <summary>
      /// Points every binder at the given row so that later value reads and writes use that row of
      /// an array bind.
      /// </summary>
      internal void SetCurrentIteration(int iteration) {
         int count = binders.Count;
         for(int i = 0; i < count; i++) {
            binders[i].CurrentRow = iteration;
         }
      }

      /// <summary>
      /// Packs cursors from index 0 in binder order and skips binders without one. For binders
      /// [plain, cursor, plain, cursor], cursors[0] gets binder 1's RefCursor and cursors[1] gets
      /// binder 3's. The caller's array needs at least ArrayParamCount slots, or the write runs
      /// past its end.
      /// </summary>
      internal void CollectValues(RefCursorState[] cursors)
      {
         int index = 0;
         foreach (ParameterBinder binder in binders) {
            if (binder.HasCursor) {
               cursors[index++] = binder.RefCursor;
            }
         }
      }

      internal bool HasLongParams {
         get { return hasLongParams; }
      }

      internal bool HasXmlParams {
         get { return hasXmlParams; }
      }

      internal bool HasOutputParams {
         get { return hasOutputParams; }
      }

      /// <summary>
      /// First either caches the statement's column names or, for a non-default dialect, writes
      /// each column text back through SetColumnText. Then it either replaces every name with a
      /// positional one (Default dialect) or adjusts the existing names. The statement must have at
      /// least as many columns as there are binders.
      /// </summary>
      internal void PrepareBindNames(Formula.Parser.SqlStatement statement, ConnectionContext connection, Formula.Parser.SqlDialect dialect, bool cacheNames) {
         int count = binders.Count;

         if (cacheNames) {
            statement.CacheColumnNames();
         } else if (dialect != Formula.Parser.SqlDialect.Default) {
            for (int i = 0; i < count; i++) statement.SetColumnText(i, statement.GetColumnText(i));
         }

         // In the Default dialect the existing text is ignored and names come from the position
         // alone. Binder 0 becomes ":v0", and an XML binder at position 2 becomes "XMLTYPE(:v2)".
         // InvariantCulture keeps the digits the same under any current culture.
         if (dialect == Formula.Parser.SqlDialect.Default) {
            for (int index = 0; index < count; index++) {
               ParameterBinder binder = binders[index];
               string bindName;

               if (binder.IsXmlType) {
                  bindName = "XMLTYPE(:v" + index.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
               } else {
                  bindName = ":v" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
               }

               statement.SetColumnText(index, bindName);
            }
         } else {
            // With connection option 8 set, names longer than 30 characters are cut to their first
            // 30 and shorter names are left alone. This runs before the XML wrapping below, so the
            // added wrapper is never cut.
            if (connection.HasOption(8)) {
               for (int index = 0; index < count; index++) {
                  string name = statement.GetColumnText(index);
                  if (name.Length > 30) statement.SetColumnText(index, name.Substring(0, 30));
               }
            }

            // The flag skips the loop when no XML binder was added. Each XML binder's existing
            // name is wrapped, so ":doc" becomes "XMLTYPE(:doc)".
            if (hasXmlParams) {
               for (int index = 0; index < count; index++) {
                  ParameterBinder binder = binders[index];
                  if (binder.IsXmlType) {
                     string text = statement.GetColumnText(index);
                     text = "XMLTYPE(" + text + ")";
                     statement.SetColumnText(index, text);
                  }
               }
            }
         }
      }

      /// <summary>
      /// For every row, writes each non-null input or input-output value whose wire type is 112 or
      /// 113 through the connection's LOB handler. An OracleException with number 22922 is ignored
      /// and the loop continues. Any other OracleException propagates and ends the method.
      /// </summary>
      internal void ExecuteInputParams(ConnectionContext connection, int timeout) {
         int iterations = this.iterationCount;
         if (iterations == 0) iterations = 1; // non-array bind

         for (int row = 0; row < iterations; row++) {
            // Only multi-row binds move the binders' current row. A single-row bind leaves
            // CurrentRow as it was.
            if (iterations > 1) this.SetCurrentIteration(row);
            foreach (ParameterBinder binder in binders) {
               if (binder.WireType == 113 || binder.WireType == 112) {
                  if (binder.Direction == ParameterDirection.Input || binder.Direction == ParameterDirection.InputOutput) {
                     if (!binder.IsNull) {
                        try {
                           connection.GetLobHandler().WriteLobValue(binder.ValueBuffer, binder.ElementOffset, binder.Indicator, timeout);
                        } catch (OracleException ex) {
                           if(ex.Number != 22922) {
                              throw;
                           }
                        }
                     }
                  }
               }
            }
         }

         // Puts the binders back on row 0 once every row has been written, so later readers start
         // from the first row.
         if (iterations > 1) this.SetCurrentIteration(0);
      }

      /// <summary>
      /// For each output-capable binder without a cursor, MaxRowCount is used as the index into the
      /// parameter collection. A MaxRowCount of Int32.MaxValue excludes the binder, so parameters
      /// must hold an entry at every other such index.
      /// </summary>
      internal void CopyOutputValues(ConnectionContext connection, OracleParameterCollection parameters) {
         foreach (ParameterBinder binder in binders) {
            if (binder.Direction != ParameterDirection.Input && binder.MaxRowCount != Int32.MaxValue && !binder.HasCursor) {
               OracleParameter parameter = parameters[binder.MaxRowCount];
               binder.ReadOutputValues(parameter, connection);
            }
         }
      }

      /// <summary>
      /// Status byte i goes to binder i, and the same flag is passed to every binder. statusBytes
      /// must have at least Count entries.
      /// </summary>
      internal void ApplyStatusBytes(byte[] statusBytes, bool flag) {
         int count = this.Count;
         for (int i = 0; i < count; i++) {
            ParameterBinder binder = this[i];
            binder.SetBindFlags(statusBytes[i], flag);
         }
      }
   }

   // End ParameterBatch

   // LAYER: data accessor, support (concrete).

   internal sealed class LobDataTransfer
   {
      // Data access for large objects (LOBs).

      internal const string RevisionString = "$Revision:   1.20.2.0  $";
      private const int LobHeaderLength = 102; // The number of bytes in LOB.READ/WRITE messages that precede the actual character data.
      private const int CsFlagsOffset = 6;   // Offset of the CS flags field in LOB.READ/WRITE messages.
      private const int CsFlagsOffset2 = 7;   // Offset of the second byte of the CS flags field in LOB.READ/WRITE messages.
      private const byte NclobFlag = 128; // Value of the CS flags field that indicates the data is NCLOB.
      private const byte LittleEndianFlag = 64; // Value of the CS flags field that identifies the byte order as UTF-16LE.

      private ConnectionContext connection;
      /// <summary>
      /// The channel and the two request objects are shared by every method. Each exchange
      /// reinitializes request before sending, so one instance serves all operations, but calls on
      /// one LobDataTransfer must not overlap.
      /// </summary>
      private Wire.RequestChannel channel;
      private Wire.ExecuteRequest request;
      private Wire.RawDataRequest dataRequest;
      /// <summary>
      /// Both chunk sizes start equal. chunkSize limits byte reads and writes, while charChunkSize
      /// limits the number of characters per piece in the character paths.
      /// </summary>
      private int chunkSize;
      private int charChunkSize;

      internal LobDataTransfer(ConnectionContext context)
      {
         connection = context;
         channel = context.GetRequestChannel();
         request = new Wire.ExecuteRequest(context);
         dataRequest = new Wire.RawDataRequest();
         charChunkSize = chunkSize = connection.GetSettings().GetLobChunkSize();
      }

      /// <summary>
      /// Returns the whole LOB as a string. A locator with charset form 3 carries a prefix. If the
      /// data sits in the control message it is decoded with the client encoding, and otherwise it
      /// is handled as form 1. After that, inline data is decoded straight from the locator, and
      /// failing that the data is fetched from the server by one of two strategies chosen by the
      /// encoding's maximum character size.
      /// </summary>
      internal String ReadString(byte[] locator, int offset, int length, int charsetForm, int timeout)
      {
         System.Text.Encoding encoding;
         char[] chars = null;

         if(charsetForm == 3) {
            bool inControlMessage = false;
            // The prefix is skipped by moving offset and shrinking length, so later fixed header
            // offsets (6, 7, 94, 95, 101) are measured from the locator itself.
            int size = GetLocatorPrefixSize(locator, offset, out inControlMessage);
            offset += size;
            length -= size;

            if(inControlMessage) { // LOB in CTRL response message.
               encoding = connection.GetClientEncoding();
               chars = connection.GetCharBuffer(encoding.GetMaxCharCount(length));
               int charCount = encoding.GetChars(locator, offset, length, chars, 0);
               return new String(chars, 0, charCount);
            } else { // LOB in DATA response message.
               charsetForm = 1;
            }
         }

         encoding = GetEncoding(locator, offset, charsetForm);
         int inlineLength = GetInlineDataLength(locator, offset, length);

         if(inlineLength != 0) { // Data is in the fetch response message.
            chars = connection.GetCharBuffer(encoding.GetMaxCharCount(inlineLength));
            // Inline data starts right after the fixed header, at offset plus LobHeaderLength.
            int inlineChars = encoding.GetChars(locator, LobHeaderLength + offset, inlineLength, chars, 0);
            return new String(chars, 0, inlineChars); // All data fit in the response.
         }

         byte[] buffer;
         int maxCharSize = CharsetHelper.GetMaxCharSize(encoding); // Maximum character size.

         // For encodings of at most two bytes per character, a first chunk is read and its
         // character count estimated. Suppose chunkSize is 32768, the maximum size is 2 and 65536
         // bytes come back. That gives 32768 characters, which reaches chunkSize, so the full
         // length is asked for, say 50000. The char buffer is sized to 50000, and the remaining
         // 17232 characters are fetched starting at position 32768.
         if(maxCharSize < 3) {
            buffer = connection.GetByteBuffer(encoding.GetMaxByteCount(chunkSize));
            int bytesRead = ReadChunk(locator, offset, length, 0, chunkSize, buffer, 0, buffer.Length, timeout);
            int charsRead, totalChars, charsDecoded;
            charsRead = bytesRead / maxCharSize; // Characters read.

            if(charsRead >= chunkSize) {
               long lobLength = GetLobLength(locator, offset, length, timeout);
               // Lengths beyond Int32.MaxValue cannot size a char array or string here, so the
               // read is refused.
               if(lobLength > Int32.MaxValue) {
                  // Not supportable.
                  throw ExceptionFactory.CreateInvalidOperation();
               }

               totalChars = (int)lobLength;
            } else {
               totalChars = charsRead;
            }

            // Ensure that we have enough room in the character buffer, then copy the characters.

            chars = connection.GetCharBuffer(totalChars);
            charsDecoded = encoding.GetChars(buffer, 0, bytesRead, chars, 0);

            // Fewer decoded characters than expected means the first chunk did not hold the whole
            // LOB. The rest is read from position charsDecoded and decoded into chars after the
            // characters already there.
            if(charsDecoded < totalChars) {
               // Must have ended part way into a multi-byte character.
               // Get remaining bytes and finish it off.

               int remaining = totalChars - charsDecoded;
               buffer = connection.GetByteBuffer(encoding.GetMaxByteCount(remaining));
               bytesRead = ReadChunk(locator, offset, length, charsDecoded, remaining, buffer, 0, buffer.Length, timeout);
               charsDecoded = charsDecoded + encoding.GetChars(buffer, 0, bytesRead, chars, charsDecoded);
            }

            return new String(chars, 0, charsDecoded); // All data fit:  memory was allocated for expected number of characters.
         }

         // Character size unknown or greater than 2, so we can't pre-allocate memory.

         System.Text.StringBuilder sb = null;
         // Counts characters decoded so far. It is also the character position of the next piece
         // requested.
         int pieceOffset = 0; // Piece offset.
         bool done = false;
         buffer = connection.GetByteBuffer(encoding.GetMaxByteCount(chunkSize));

         // Asks for charChunkSize characters per round. Any piece shorter than that, or a read
         // with no bytes, ends the loop. With charChunkSize 100 and a 250-character LOB, the
         // pieces are 100, 100 and 50, and the 50 ends it with the builder holding all 250.
         do { // While there's still data.
            int pieceBytes = ReadChunk(locator, offset, length, pieceOffset, charChunkSize, buffer, 0, buffer.Length, timeout);

            if(pieceBytes > 0) {
               // Number of characters may be different than number of bytes.

               int maxChars = encoding.GetMaxCharCount(pieceBytes);
               // The server returns at most charChunkSize characters per piece, so the char buffer
               // never needs to be larger than that.
               maxChars = System.Math.Min(maxChars, charChunkSize);

               if(chars == null || maxChars > chars.Length) {
                  chars = connection.GetCharBuffer(maxChars);
               }

               int pieceChars = encoding.GetChars(buffer, 0, pieceBytes, chars, 0);
               pieceOffset += pieceChars;

               if(pieceChars < charChunkSize) { // Found end.
                  if(sb == null) {
                     return new String(chars, 0, pieceChars); // All data fit in first piece.
                  }

                  done = true;
               }

               // The builder is created only after a full first piece, so a LOB that fits in one
               // piece is returned without one.
               if(sb == null) {
                  sb = new System.Text.StringBuilder(pieceChars);
               }

               sb.Append(chars, 0, pieceChars);
            } else {
               done = true;
            }
         } while(!done);

         // The builder is still null only when the very first read returned no bytes, which yields
         // an empty string.
         if(sb == null) {
            return String.Empty;
         }

         return sb.ToString();
      }

      /// <summary>
      /// Copies up to count characters, starting at character position, into destination and
      /// returns how many were copied. Control-message and inline data are clamped locally. For 10
      /// inline characters, position 4 and count 20, count becomes 6 and characters 4 to 9 are
      /// copied. A position equal to the length copies nothing, and a position past it throws.
      /// </summary>
      internal long ReadCharsInto(byte[] locator, int offset, int length, int charsetForm, long position, char[] destination, int destinationOffset, int count, int timeout)
      {
         System.Text.Encoding encoding;

         if(charsetForm == 3) {
            bool inControlMessage = false;
            int size = GetLocatorPrefixSize(locator, offset, out inControlMessage);
            offset += size;
            length -= size;

            if(inControlMessage) { // LOB in CTRL response message.
               encoding = connection.GetClientEncoding();
               char[] controlChars = connection.GetCharBuffer(encoding.GetMaxCharCount(length));
               int controlCharCount = encoding.GetChars(locator, offset, length, controlChars, 0);

               if (position > controlCharCount) throw ExceptionFactory.CreateBadFieldOffset(); // Invalid buffer modulus.
               if (count > controlCharCount - position) count = controlCharCount - (int)position;

               Array.Copy(controlChars, position, destination, destinationOffset, count);
               return count;
            } else { // LOB in DATA response message.
               charsetForm = 1;
            }
         }

         encoding = GetEncoding(locator, offset, charsetForm);
         int inlineLength = GetInlineDataLength(locator, offset, length);

         if(inlineLength != 0) { // Data is in the fetch response message.
            char[] inlineChars = connection.GetCharBuffer(encoding.GetMaxCharCount(inlineLength));
            int inlineCharCount = encoding.GetChars(locator, LobHeaderLength + offset, inlineLength, inlineChars, 0);

            if (position > inlineCharCount) throw ExceptionFactory.CreateBadFieldOffset(); // Invalid buffer modulus.
            if (count > inlineCharCount - position) count = inlineCharCount - (int)position;

            Array.Copy(inlineChars, position, destination, destinationOffset, count);
            return count; // All data fit in the response.
         }

         // When not inline, the byte buffer is sized for count characters in this encoding. The
         // decoded characters go straight into destination, so the caller must leave room for
         // count characters after destinationOffset.
         byte[] buffer = connection.GetByteBuffer(encoding.GetMaxByteCount(count));
         int bytesRead = ReadChunk(locator, offset, length, position, count, buffer, 0, buffer.Length, timeout);
         int charsRead = encoding.GetChars(buffer, 0, bytesRead, destination, destinationOffset);

         return charsRead;
      }

      /// <summary>
      /// Returns the whole binary LOB. Inline data is copied out of the locator. Otherwise one
      /// chunk is read, and a full chunk triggers a length query and a second read for the rest.
      /// </summary>
      internal byte[] ReadBytes(byte[] locator, int offset, int length, int timeout)
      {
         byte[] result = null;
         int inlineLength = GetInlineDataLength(locator, offset, length);

         if(inlineLength != 0) { // Data is in the fetch response message.
            result = new byte[inlineLength];
            Array.Copy(locator, LobHeaderLength + offset, result, 0, inlineLength);
            return result;
         }

         byte[] buffer = connection.GetByteBuffer(chunkSize); // Temporary buffer for data.
         int bytesRead = ReadChunk(locator, offset, length, 0, chunkSize, buffer, 0, chunkSize, timeout);
         int totalBytes;

         // A read that exactly fills the chunk may mean there is more. With chunkSize 8192 and a
         // 20000-byte LOB, the first read gives 8192 and the length query gives 20000. The
         // remaining 11808 bytes are then read from position 8192. A LOB of exactly 8192 bytes
         // still costs the length query but no second read.
         if(bytesRead == chunkSize) {
            long lobLength = GetLobLength(locator, offset, length, timeout);

            if(lobLength > Int32.MaxValue) {
               // Not supportable.
               throw ExceptionFactory.CreateInvalidOperation();
            }

            totalBytes = (int)lobLength;
         } else {
            totalBytes = bytesRead;
         }

         // Copy data we already read.
         result = new byte[totalBytes];
         Array.Copy(buffer, 0, result, 0, bytesRead);

         if(bytesRead < totalBytes) {
            // Get data not already read (i.e. there was more than fit in the chunk buffer).
            int remaining = totalBytes - bytesRead;

            // The remainder is read straight into result at index chunkSize, which is also the
            // byte position requested, so no second copy is made.
            bytesRead = ReadChunk(locator, offset, length, chunkSize, remaining, result, chunkSize, remaining, timeout);
         }

         return result;
      }

      /// <summary>
      /// A count of zero returns before any header parsing or round trip. Inline data is clamped
      /// against its length the same way ReadCharsInto clamps characters. Otherwise the bytes are
      /// read straight into destination and the number received is returned.
      /// </summary>
      internal long ReadBytesInto(byte[] locator, int offset, int length, long position, byte[] destination, int destinationOffset, int count, int timeout)
      {
         if(count == 0) return 0;

         // First try to get the amount from the data in the initial response message.
         int inlineLength = GetInlineDataLength(locator, offset, length);

         if(inlineLength != 0) { // Data is in the fetch response message.
            if (position > inlineLength) throw ExceptionFactory.CreateBadFieldOffset(); // Invalid buffer modulus.
            if (count > inlineLength - position) count = inlineLength - (int)position;

            Array.Copy(locator, LobHeaderLength + offset + (int)position, destination, destinationOffset, count);

            return count; // All data fit in the response.
         }

         int bytesRead = ReadChunk(locator, offset, length, position, count, destination, destinationOffset, count, timeout);
         return bytesRead;
      }

      /// <summary>
      /// A null value at this row becomes an empty byte array, which WriteBytes still sends as one
      /// zero-length write. A Stream value is streamed in chunks. Any other value is cast to
      /// byte[], so a value of another type throws InvalidCastException.
      /// </summary>
      internal void WriteBinaryValue(byte[] locator, int offset, int length, OracleParameter parameter, int row, int timeout)
      {
         // Write byte data (RAW or BLOB).
         object value;

         if(parameter.IsNullAt(row)) { // NULL/empty BLOB.
            value = new byte[0];
         } else {
            value = parameter.GetValueAt(row);
         }

         System.IO.Stream stream = value as System.IO.Stream;
         if (stream != null) {
            WriteStream(locator, offset, length, stream, timeout);
         } else {
            byte[] bytes = (byte[])value;
            WriteBytes(locator, offset, length, bytes, timeout);
         }
      }

      /// <summary>
      /// Counts characters without reading the data where possible. Control-message data is counted
      /// with the client encoding. Inline data gives its byte length, halved when the chosen
      /// encoding is not single-byte, so 20 inline bytes count as 10. A charset form of 0 keeps the
      /// byte count. Otherwise the length comes from the server.
      /// </summary>
      internal long GetCharCount2(byte[] locator, int offset, int length, int charsetForm, int timeout)
      {
         // Determine the number of characters to get.

         if(charsetForm == 3) {
            bool inControlMessage = false;
            int size = GetLocatorPrefixSize(locator, offset, out inControlMessage);
            offset += size;
            length -= size;

            if(inControlMessage) { // LOB in CTRL response message.
               return connection.GetClientEncoding().GetCharCount(locator, offset, length);
            } else { // LOB in DATA response message.
               charsetForm = 1;
            }
         }

         long count = GetInlineDataLength(locator, offset, length);

         if(count != 0) { // Data is in the fetch response message.
            if(charsetForm != 0) { // CS is known; modify minimum if the CS is UTF-16.

               System.Text.Encoding encoding = GetEncoding(locator, offset, charsetForm);

               if(!encoding.IsSingleByte) {
                  count /= 2;
               }
            }
         } else {
            count = GetLobLength(locator, offset, length, timeout);
         }

         return count;
      }

      /// <summary>
      /// Picks the encoding from the locator's flag bytes and the server version. The order of
      /// tests matters. The two exact versions 817000 and 816000 are tested before the
      /// less-than-1010100 check, so they take the BOM-based branch even though they are also below
      /// that value. The charset form is only consulted when the NCLOB flag is clear.
      /// </summary>
      private System.Text.Encoding GetEncoding(byte[] locator, int offset, int charsetForm)
      {
         if((locator[CsFlagsOffset + offset] & NclobFlag) == NclobFlag) { // CS flags indicate that at least part, if not all, of the data is UTF-16 encoded (NCLOB).
            if(connection.GetServerVersionNumber() == 817000 || connection.GetServerVersionNumber() == 816000) { // The server does not have a surrogate capable AL16UTF16 driver.
               if(connection.HasBigEndianBom()) {
                  // BOM was FEFF.
                  return System.Text.Encoding.BigEndianUnicode; // Misnomer:  this is UTF-16BE.
               } else {
                  // BOM was FFFE, or no BOM was sent (possible on first materialize).
                  return System.Text.Encoding.Unicode;
               }
            } else if(connection.GetServerVersionNumber() < 1010100) { // To avoid exceptions on old servers, use the AL16UTF16 driver that doesn't wrap the BOM.
               return CompactUnicodeEncoding.Instance;
            } else if((locator[CsFlagsOffset2 + offset] & LittleEndianFlag) == LittleEndianFlag) { // CS flags indicate byte order of both NCHAR and CHAR (NCLOB and CLOB).
               return System.Text.Encoding.Unicode;
            } else {
               return System.Text.Encoding.BigEndianUnicode; // Misnomer:  this is UTF-16BE.
            }
         } else {
            if(charsetForm == 2) {
               return connection.GetNationalEncoding();
            } else {
               return connection.GetClientEncoding();
            }
         }
      }

      /// <summary>
      /// A null value at this row becomes an empty string, and WriteString then writes nothing at
      /// all, unlike the binary path. A TextReader is streamed, and any other value is cast to
      /// string and cut to maxLength characters.
      /// </summary>
      internal void WriteTextValue(byte[] locator, int offset, int length, int charsetForm, OracleParameter parameter, int row, int maxLength, int timeout)
      {
         // Write character data (CLOB or NCLOB).
         object value;

         if(parameter.IsNullAt(row)) { // NULL/empty CLOB.
            value = string.Empty;
         } else {
            value = parameter.GetValueAt(row);
         }

         System.IO.TextReader reader = value as System.IO.TextReader;
         if (reader != null) {
            WriteReader(locator, offset, length, charsetForm, reader, timeout);
         } else {
            WriteString(locator, offset, length, charsetForm, (string)(value), maxLength, timeout);
         }
      }

      /// <summary>
      /// Clears 86 bytes of the locator at offset, sets byte 1, and sends them as an operation 272
      /// request. The fields set on the request differ for character LOBs (known charset form) and
      /// binary ones. The locator needs at least offset + 86 bytes, and the returned 86 is how many
      /// of them this header uses.
      /// </summary>
      internal int WriteLobLocatorHeader(byte[] locator, int offset, int charsetForm, int rowId, int timeout)
      {
         // Clear init data and copy the standard data.

         Array.Clear(locator, offset, 86);
         locator[offset + 1] = 0x54;
         request.Initialize(272, locator, offset, 86); // Copy the standard init data request for LOBs.

         if(charsetForm != 0) { // CS is known (CLOB or NCLOB).
            request.SetDataLength(10);
            request.SetRowId(rowId);
            request.SetFetchSize(112);
            request.SetHasReturnValue(true);
            request.SetReturnedCount(10);
            request.SetHasOutput(true);
            request.SetExtraFlags((short)charsetForm);
         } else { // CS is unknown (BLOB).
            request.SetFetchSize(113);
            request.SetHasReturnValue(true);
            request.SetReturnedCount(10);
            request.SetHasOutput(true);
            request.SetExtraFlags(1); // Send CS
         }

         request.SetPositions(new int[1]);
         request.GetPositions()[0] = 0;

         // Every exchange in this class follows the same order: send the request, set the timeout,
         // then read the response, so the timeout governs the wait for the reply.
         channel.Send(request);
         channel.SetTimeout(timeout);
         channel.ReadResponse(request, true);

         return 86;
      }

      /// <summary>
      /// Sends operation 273 over the given locator span and waits for the response. Nothing is
      /// returned to the caller.
      /// </summary>
      internal void SendLobOperation(byte[] locator, int offset, int length, int timeout)
      {
         request.Initialize(273, locator, offset, length);
         channel.Send(request);
         channel.SetTimeout(timeout);
         channel.ReadResponse(request, true);
      }

      /// <summary>
      /// The operation code depends only on whether a character or binary LOB is wanted. The
      /// returned-count field is 11 for servers whose major version is 9 or later and 0 otherwise.
      /// </summary>
      internal  void SendLobCreate(byte[] locator, int offset, int length, bool isCharacter, int timeout)
      {
         int operation;

         if(isCharacter) { // CLOB
            operation = 256;
         } else { // BLOB
            operation = 512;
         }

         request.Initialize(operation, locator, offset, length);
         request.SetHasReturnValue(true);

         if(connection.GetServerMajorVersion() >= 9) {
            request.SetReturnedCount(11);
         } else {
            request.SetReturnedCount(0);
         }

         channel.Send(request);
         channel.SetTimeout(timeout);
         channel.ReadResponse(request, true);
      }

      /// <summary>
      /// Truncates to maxLength characters. If nothing is left, including when maxLength is 0 or
      /// the value is empty, no request is sent.
      /// </summary>
      private void WriteString(byte[] locator, int offset, int length, int charsetForm, string value, int maxLength, int timeout)
      {
         char[] chars;

         // Copy string to the character array.
         if(value.Length > maxLength) {
            chars = value.ToCharArray(0, maxLength);
         } else {
            chars = value.ToCharArray();
         }

         // Write LOB but only if it has data.
         if(chars.Length > 0) {
            WriteChars(locator, offset, length, charsetForm, chars, timeout);
         }
      }

      /// <summary>
      /// Reads charChunkSize characters at a time, encodes them and writes them at a character
      /// position. The byte buffer is sized from the first piece; if that piece is short the loop
      /// ends after it, and if it is full its size suits every later piece. Any read shorter than a
      /// full chunk is taken as the end.
      /// </summary>
      private void WriteReader(byte[] locator, int offset, int length, int charsetForm, System.IO.TextReader reader, int timeout)
      {
         System.Text.Encoding encoding = GetEncoding(locator, offset, charsetForm);
         long position = 0;
         char[] chars = connection.GetCharBuffer(charChunkSize); // Temporary buffer for characters.
         byte[] bytes = null;
         int charsRead;

         do {
            charsRead = reader.Read(chars, 0, charChunkSize);

            if(charsRead != 0) {
               if(bytes == null) {
                  int maxBytes = encoding.GetMaxByteCount(charsRead);
                  bytes = connection.GetByteBuffer(maxBytes);
               }

               int byteCount = encoding.GetBytes(chars, 0, charsRead, bytes, 0);

               // The character count and the encoded byte count are both passed, because the
               // position advances in characters while the payload is in bytes.
               WriteChunk(locator, offset, length, position, charsRead, bytes, 0, byteCount, 0, timeout);
               position += charsRead;
            }
         } while(charsRead == charChunkSize);
      }

      /// <summary>
      /// Splits the array into charChunkSize pieces at character positions. With 250 characters and
      /// a chunk of 100, it writes 100 at 0, 100 at 100 and 50 at 200. The first piece is the
      /// largest, so the byte buffer sized from it fits every later piece.
      /// </summary>
      private void WriteChars(byte[] locator, int offset, int length, int charsetForm, char[] chars, int timeout)
      {
         System.Text.Encoding encoding = GetEncoding(locator, offset, charsetForm);
         int total = chars.Length;
         byte[] bytes = null;
         int position = 0;
         int pieceLength = 0;

         do {
            if(position + charChunkSize > total) {
               pieceLength = total - position;
            } else {
               pieceLength = charChunkSize;
            }

            if(bytes == null) {
               int maxBytes = encoding.GetMaxByteCount(pieceLength);
               bytes = connection.GetByteBuffer(maxBytes);
            }

            int byteCount = encoding.GetBytes(chars, position, pieceLength, bytes, 0);

            WriteChunk(locator, offset, length, position, pieceLength, bytes, 0, byteCount, 0, timeout);
            position += pieceLength;
         } while(position < total);
      }

      /// <summary>
      /// Sends slices of data directly without copying them. pieceLength is only ever shortened for
      /// the final slice, so 20000 bytes with chunkSize 8192 go out as 8192, 8192 and 3616. An
      /// empty array still sends one zero-length write, because the do-while body always runs once.
      /// </summary>
      private void WriteBytes(byte[] locator, int offset, int length, byte[] data, int timeout)
      {
         int total = data.Length;
         int position = 0;
         int pieceLength = chunkSize;

         do {
            if(position + chunkSize > total) {
               pieceLength = total - position;
            }

            WriteChunk(locator, offset, length, position, pieceLength, data, position, pieceLength, 0, timeout);
            position += pieceLength;
         } while(position < total);
      }

      /// <summary>
      /// Keeps reading until the stream returns 0, so a short read does not end the write. An empty
      /// stream sends nothing.
      /// </summary>
      private void WriteStream(byte[] locator, int offset, int length, System.IO.Stream stream, int timeout)
      {
         byte[] buffer = connection.GetByteBuffer(chunkSize); // Temporary buffer for data.
         long position = 0;
         int bytesRead;

         do {
            bytesRead = stream.Read(buffer, 0, chunkSize);

            if(bytesRead != 0) {
               WriteChunk(locator, offset, length, position, bytesRead, buffer, 0, bytesRead, 0, timeout);
               position += bytesRead;
            }
         } while(bytesRead != 0);
      }

      /// <summary>
      /// Returns 0, meaning nothing is inline, when the locator is shorter than the header, when
      /// byte 7 holds 128, or when byte 101 is not 1. Otherwise it returns the big-endian 16-bit
      /// length in bytes 94 and 95, so bytes 0x01 and 0x2C give 300.
      /// </summary>
      private static int GetInlineDataLength(byte[] locator, int offset, int length)
      {
         if(length < LobHeaderLength) return 0;
         if(locator[7 + offset] == 128) return 0; // NULL lob.
         if(locator[LobHeaderLength + offset - 1] != 1) return 0; // No more DATA to follow.

         return (locator[94 + offset] << 8) + locator[95 + offset];
      }

      /// <summary>
      /// Operation 1 asks the server for the LOB length, which comes back in the request's
      /// returned-count field.
      /// </summary>
      private long GetLobLength(byte[] locator, int offset, int length, int timeout)
      {
         // Setup operation and DATA message contents.

         request.Initialize(1, locator, offset, length);
         request.SetHasReturnValue(true);
         request.SetReturnedCount(0);
         channel.Send(request);

         // Getting length.

         channel.SetTimeout(timeout);
         channel.ReadResponse(request, true);

         return request.GetReturnedCount();
      }

      /// <summary>
      /// Callers pass zero-based positions, with 0 for the start, and one is added before the
      /// position goes into the request. The method returns the bytes actually received, or 0 when
      /// the server sends no data message.
      /// </summary>
      private int ReadChunk(byte[] locator, int offset, int length, long position, int count, byte[] buffer, int bufferOffset, int bufferLength, int timeout)
      {
         // Setup operation.

         position++;

         request.Initialize(2, locator, offset, length);
         request.SetHasReturnValue(true);
         request.SetReturnedCount(count);
         request.SetRowId(position);
         channel.Send(request);

         // Get LOB data.

         channel.SetTimeout(timeout);
         Wire.WireResult result = channel.ReadResponse(request, true);

         // Extract data.

         if(result == Wire.WireResult.DataFollows) { // Data was returned, GET and OUT data messages follow.
            dataRequest.SetPayload(buffer);
            dataRequest.SetLength(bufferLength);
            dataRequest.SetOffset(bufferOffset);
            // Raw data is read into the caller's buffer at bufferOffset. The second ReadResponse
            // then consumes the response that follows the data message, so the channel is ready
            // for the next exchange.
            channel.ReadData(dataRequest);

            bufferLength = dataRequest.GetLength();
            channel.ReadResponse(request, true);
         } else { // No DATA response message.
            bufferLength = 0;
         }

         return bufferLength;
      }

      /// <summary>
      /// Uses the same one-based position as ReadChunk. It sends the operation request and then the
      /// raw data message, and reads a single response. Every caller in this class passes 0 for
      /// flags.
      /// </summary>
      private  void WriteChunk(byte[] locator, int offset, int length, long position, int count, byte[] buffer, int bufferOffset, int bufferLength, int flags, int timeout)
      {
         // Setup operation.

         position++;

         request.Initialize(64, locator, offset, length);
         request.SetHasReturnValue(true);
         request.SetReturnedCount(count);
         request.SetRowId(position);
         request.SetExtraFlags((short)flags);
         channel.Send(request);

         // Write LOB data message.

         dataRequest.SetPayload(buffer);
         dataRequest.SetLength(bufferLength);
         dataRequest.SetOffset(bufferOffset);
         channel.Send(dataRequest);

         // Process response.

         channel.SetTimeout(timeout);
         channel.ReadResponse(request, true);
      }

      /// <summary>
      /// Returns how many bytes precede the locator proper, which is 8, 12, 28 or 32 depending on
      /// the tested bytes. It also reports whether the data travels in the control message, which
      /// is set only in the two UB1 branches. For example, byte 2 not 254 with byte 7 equal to 20
      /// gives 8 and true. Bad combinations throw DataTypeNotSupportedError before any size is
      /// chosen.
      /// </summary>
      private static int GetLocatorPrefixSize(byte[] locator, int offset, out bool inControlMessage)
      {
         int size; // Return value.
         bool pending = false;

         if(locator[offset + 4] == 1) throw OracleExceptionFactory.DataTypeNotSupportedError(); // Bind/Define with bad handle.
         if(locator[offset + 2] == 254) { // Round trip UB2.
            if(locator[offset + 9] == 2) { // UB2.
               if(locator[offset + 8] == 1) throw OracleExceptionFactory.DataTypeNotSupportedError(); // Should never be null.
               if(locator[offset + 10] == 2) throw OracleExceptionFactory.DataTypeNotSupportedError(); // A LOB should never have an indicator of 2.
               if(locator[offset + 11] == 25) { // UB8.
                  size = 32;
               } else { // NULL.
                  size = 12;
               }
            } else { // UB1.
               size = 12;
               pending = true; // Data length is yet to be processed (empty clob).
            }
         } else if(locator[offset + 7] == 25) { // UB8.
            size = 28;
         } else { // NULL.
            size = 8;

            if(locator[offset + 7] == 20) { // UB1.
               pending = true; // Data length is yet to be processed (empty blob).
            }
         }

         inControlMessage = pending;

         return size;
      }
   }

   // End LobDataTransfer

   // LAYER: Support (concrete).

   internal class OracleMetaDataProvider : SchemaReader
   {
       internal const string RevisionString = "$Revision:   1.15.6.0  $";
      /// <summary>
      /// Passes a fixed XML file name to the SchemaReader base.
      /// </summary>
      internal OracleMetaDataProvider() : base("JalroNia.Oracle.OracleMetaData.xml") {
      }

      /// <summary>
      /// The collection name is matched by exact, case-sensitive string equality, and an unknown
      /// name throws before any loader exists. The chosen loader is configured and builds the
      /// table. The finally block disposes it even when Configure or BuildTable throws.
      /// </summary>
      protected override System.Data.DataTable GetCustomSchema(string collectionName, string[] restrictions, System.Data.Common.DbConnection dbConnection, PooledConnection pooledConnection) {
         OracleSchemaCollectionBase collection;
         System.Data.DataTable table = null;

         if(collectionName == OracleMetaDataCollectionNames.Columns) {
            collection = new ColumnsSchemaLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ForeignKeys) {
            collection = new ForeignKeysLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Indexes) {
            collection = new IndexesLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.PrimaryKeys) {
            collection = new PrimaryKeysLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ProcedureParameters) {
            collection = new ProcedureParametersLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Procedures) {
            collection = new ProceduresLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Schemata) {
            collection = new SchemataLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Sequences) {
            collection = new SequencesLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Synonyms) {
            collection = new SynonymsLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.TablePrivileges) {
            collection = new TablePrivilegesLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Tables) {
            collection = new TablesLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.Views) {
            collection = new ViewDetailsLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ColumnMetadata) {
            collection = new ColumnMetadataLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ForeignKeyColumnDetails) {
            collection = new ForeignKeyColumnLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ForeignKeyDetails) {
            collection = new ForeignKeyLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.FunctionDetails) {
            collection = new FunctionLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.IndexColumnDetails) {
            collection = new IndexColumnLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.IndexDetails) {
            collection = new IndexLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.PackageParameterDetails) {
            collection = new PackageParameterQuery();
         } else if(collectionName == OracleMetaDataCollectionNames.PackageFunctionDetails) {
            collection = new PackageFunctionLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.PackageProcedureDetails) {
            collection = new PackageProcedureLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.ProcedureParameterDetails) {
            collection = new ProcedureParameterQuery();
         } else if(collectionName == OracleMetaDataCollectionNames.ProcedureDetails) {
            collection = new ProcedureLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.TableList) {
            collection = new TableListQuery();
         } else if(collectionName == OracleMetaDataCollectionNames.TriggerList) {
            collection = new TriggerListQuery();
         } else if(collectionName == OracleMetaDataCollectionNames.PrimaryKeyDetails) {
            collection = new PrimaryKeyLoader();
         } else if(collectionName == OracleMetaDataCollectionNames.SystemViews) {
            collection = new SystemViewLoader();
         } else {
            throw ExceptionFactory.CreateUndefinedCollection(collectionName);
         }

         try {
            collection.Configure(collectionName, restrictions, dbConnection, pooledConnection);
            table = collection.BuildTable();
         } finally {
            collection.Dispose();
         }

         return table;
      }

      /// <summary>
      /// Expects table to have at least one row and pooledConnection to be a ConnectionContext;
      /// otherwise the as-cast yields null and the first use of context fails. Only the first row
      /// is filled.
      /// </summary>
      protected override void SetVersionColumns(System.Data.DataTable table, PooledConnection pooledConnection) {
         ConnectionContext context = (pooledConnection as ConnectionContext);

         System.Data.DataRow row = table.Rows[0];
         row[table.Columns[System.Data.Common.DbMetaDataColumnNames.DataSourceProductVersion]] = context.GetDataSource();
         row[table.Columns[System.Data.Common.DbMetaDataColumnNames.DataSourceProductVersionNormalized]] = context.GetServerName();

         // Parameter marker columns are written only for the Oracle dialect and are left as they
         // were for the others.
         if(context.GetSqlDialect() == Formula.Parser.SqlDialect.Oracle) { // Oracle - Dot Net
            row[table.Columns[System.Data.Common.DbMetaDataColumnNames.ParameterMarkerFormat]] = ":{0}";
            // The pattern matches a colon, then a letter, underscore, # or $, then any run of
            // letters, decimal digits, underscores, # or $. So ":emp_id" matches, while ":1x" does
            // not.
            row[table.Columns[System.Data.Common.DbMetaDataColumnNames.ParameterMarkerPattern]] = ":([\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}__#$][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}__#$]*)";
         }

         row[table.Columns["DefaultSchema"]] = context.GetServerVersion();
         row[table.Columns["Host"]] = context.GetHost();
         // SID and ServiceName are set only when non-empty, so an empty value leaves the column
         // unchanged.
         if(context.GetSid().Length != 0) row[table.Columns["SID"]] = context.GetSid();
         if(context.GetServiceName().Length != 0) row[table.Columns["ServiceName"]] = context.GetServiceName();

         // Accepting changes leaves the filled row marked as unchanged rather than modified.
         row.AcceptChanges();
      }
   }

   // End OracleMetaDataProvider
}
