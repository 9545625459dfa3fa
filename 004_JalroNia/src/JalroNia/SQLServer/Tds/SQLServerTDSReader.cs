using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x020000F1 RID: 241
  internal class SQLServerTDSReader
  {

	// Token: 0x06000562 RID: 1378 RVA: 0x000118FA File Offset: 0x000108FA
	internal SQLServerTDSReader(SQLServerTDSCommunication comm)
	{
	  m_comm = comm;
	  m_cacheSize = comm.cacheSize;
	  m_readPosition = 0;
	  PacketSize = 4096;
	}

	// Token: 0x1700031F RID: 799
	// (get) Token: 0x06000563 RID: 1379 RVA: 0x00011934 File Offset: 0x00010934
	// (set) Token: 0x06000564 RID: 1380 RVA: 0x0001193C File Offset: 0x0001093C
	internal Encoding Encoding
	{
	  get
	  {
		return m_encoding;
	  }
	  set
	  {
		m_encoding = value;
	  }
	}

	// Token: 0x17000320 RID: 800
	// (set) Token: 0x06000565 RID: 1381 RVA: 0x00011948 File Offset: 0x00010948
	internal int PacketSize
	{
	  set
	  {
		m_packetSize = value;
		// The buffer holds one packet plus the cache size and only grows.
		if (m_buffer == null || m_packetSize + m_cacheSize > m_buffer.Length)
		{
		  m_buffer = new byte[m_packetSize + m_cacheSize];
		}
	  }
	}

	// Token: 0x06000566 RID: 1382 RVA: 0x00011980 File Offset: 0x00010980
	internal void receive()
	{
	  m_fullyReceived = false;
	  m_dataSize = 0;
	  m_readPosition = 0;
	  do
	  {
		int bytesRead;
		try
		{
		  // Each packet starts with an 8-byte header whose bytes 2-3 give the big-endian total
		  // length, header included.
		  bytesRead = m_comm.read(m_header, 0, 8);
		}
		catch (IOException ex)
		{
		  SocketException socketException = ex.InnerException as SocketException;
		  // A socket error of 10060 becomes a timeout; every other I/O error is reported as a link
		  // failure.
		  if (socketException != null && socketException.ErrorCode == 10060)
		  {
			throw SEM.TimeOut(ex);
		  }
		  throw SEM.CommunicationLinkFailure(ex);
		}
		if (bytesRead == 0)
		{
		  throw SEM.CommunicationLinkFailure(null);
		}
		int length = (m_header[2] & byte.MaxValue) << 8;
		length |= m_header[3] & byte.MaxValue;
		length -= 8;
		if (length < 0)
		{
		  throw SEM.CommunicationLinkFailure(null);
		}
		if (m_dataSize + length > m_buffer.Length)
		{
		  Array.Resize(ref m_buffer, m_dataSize + length);
		}
		m_comm.read(m_buffer, m_dataSize, length);
		m_dataSize += length;
		// Status bit 1 marks the final packet of the message. Otherwise packets keep accumulating
		// until more than m_cacheSize bytes are buffered, and later reads resume receiving.
		if ((m_header[1] & 1) != 0)
		{
		  m_fullyReceived = true;
		  m_comm.CurrentlyRegisteredReader = null;
		  break;
		}
	  }
	  while (m_dataSize <= m_cacheSize);
	  m_comm.m_session.SuccessfulReceive = true;
	}

	// Token: 0x06000567 RID: 1383 RVA: 0x00011AA0 File Offset: 0x00010AA0
	internal byte readByte()
	{
	  if (m_readPosition == m_dataSize)
	  {
		receive();
	  }
	  return m_buffer[m_readPosition++];
	}

	// Token: 0x06000568 RID: 1384 RVA: 0x00011AC4 File Offset: 0x00010AC4
	internal byte readByte(out bool endOfReply)
	{
	  // End of reply is reported only once the last packet has arrived and every byte of it has
	  // been consumed; in that case the method returns 0 without reading.
	  endOfReply = (m_fullyReceived && m_readPosition == m_dataSize);
	  byte result;
	  if (endOfReply)
	  {
		result = 0;
	  }
	  else
	  {
		if (m_readPosition == m_dataSize)
		{
		  receive();
		}
		result = m_buffer[m_readPosition++];
	  }
	  return result;
	}

	// Token: 0x06000569 RID: 1385 RVA: 0x00011B18 File Offset: 0x00010B18
	internal void unReadByte()
	{
	  // Can step back only within the current buffer, not across a receive.
	  m_readPosition--;
	}

	// Token: 0x0600056A RID: 1386 RVA: 0x00011B28 File Offset: 0x00010B28
	internal byte readUInt8()
	{
	  if (m_readPosition == m_dataSize)
	  {
		receive();
	  }
	  return m_buffer[m_readPosition++];
	}

	// Token: 0x0600056B RID: 1387 RVA: 0x00011B4C File Offset: 0x00010B4C
	internal sbyte readInt8()
	{
	  return (sbyte)readByte();
	}

	// Token: 0x0600056C RID: 1388 RVA: 0x00011B60 File Offset: 0x00010B60
	internal int readUInt16()
	{
	  int low = readByte();
	  return low | readByte() << 8;
	}

	// Token: 0x0600056D RID: 1389 RVA: 0x00011B80 File Offset: 0x00010B80
	internal short readInt16()
	{
	  int low = readByte();
	  return (short)(low | readByte() << 8);
	}

	// Token: 0x0600056E RID: 1390 RVA: 0x00011BA0 File Offset: 0x00010BA0
	internal short readBigEndianInt16()
	{
	  int high = readByte() << 8;
	  return (short)(high | readByte());
	}

	// Token: 0x0600056F RID: 1391 RVA: 0x00011BC0 File Offset: 0x00010BC0
	internal int readInt32()
	{
	  prepareByteArray(4);
	  // The value is little-endian; for example, bytes 01 02 00 00 give 513.
	  int value = m_byteArray[m_index];
	  value |= m_byteArray[m_index + 1] << 8;
	  value |= m_byteArray[m_index + 2] << 16;
	  return value | m_byteArray[m_index + 3] << 24;
	}

	// Token: 0x06000570 RID: 1392 RVA: 0x00011C24 File Offset: 0x00010C24
	internal long readUInt32()
	{
	  prepareByteArray(4);
	  int value = m_byteArray[m_index];
	  value |= m_byteArray[m_index + 1] << 8;
	  value |= m_byteArray[m_index + 2] << 16;
	  return (uint)(value | m_byteArray[m_index + 3] << 24);
	}

	// Token: 0x06000571 RID: 1393 RVA: 0x00011C88 File Offset: 0x00010C88
	internal long readInt64()
	{
	  prepareByteArray(8);
	  long low = m_byteArray[m_index] | m_byteArray[m_index + 1] << 8 | m_byteArray[m_index + 2] << 16 | m_byteArray[m_index + 3] << 24;
	  long high = (long)(m_byteArray[m_index + 4] | m_byteArray[m_index + 5] << 8 | m_byteArray[m_index + 6] << 16 | m_byteArray[m_index + 7] << 24) << 32;
	  // Masking stops the sign extension of the low half from overwriting the high 32 bits.
	  return (low & 4294967295L) | high;
	}

	// Token: 0x06000572 RID: 1394 RVA: 0x00011D38 File Offset: 0x00010D38
	internal float readFloat()
	{
	  prepareByteArray(4);
	  return BitConverter.ToSingle(m_byteArray, m_index);
	}

	// Token: 0x06000573 RID: 1395 RVA: 0x00011D50 File Offset: 0x00010D50
	internal double readDouble()
	{
	  prepareByteArray(8);
	  return BitConverter.ToDouble(m_byteArray, m_index);
	}

	// Token: 0x06000574 RID: 1396 RVA: 0x00011D68 File Offset: 0x00010D68
	internal string readString(int byteLength, Encoding encoding)
	{
	  string result;
	  if (byteLength <= 0)
	  {
		result = string.Empty;
	  }
	  else
	  {
		prepareByteArray(byteLength);
		result = fastGetString(encoding, byteLength);
	  }
	  return result;
	}

	// Token: 0x06000575 RID: 1397 RVA: 0x00011DA0 File Offset: 0x00010DA0
	internal string readUCS2String(int byteLength)
	{
	  string result;
	  if (byteLength <= 0)
	  {
		result = string.Empty;
	  }
	  else
	  {
		prepareByteArray(byteLength);
		result = fastGetString(Encoding.Unicode, byteLength);
	  }
	  return result;
	}

	// Token: 0x06000576 RID: 1398 RVA: 0x00011DD4 File Offset: 0x00010DD4
	internal string readUCS2String8()
	{
	  // The prefix counts characters, and byteLength is twice that count.
	  int byteLength = readUInt8() * 2;
	  string result;
	  if (byteLength == 0)
	  {
		result = string.Empty;
	  }
	  else
	  {
		prepareByteArray(byteLength);
		result = fastGetString(Encoding.Unicode, byteLength);
	  }
	  return result;
	}

	// Token: 0x06000577 RID: 1399 RVA: 0x00011E0C File Offset: 0x00010E0C
	internal string readUCS2String16()
	{
	  int byteLength = readInt16() * 2;
	  string result;
	  if (byteLength == 0)
	  {
		result = string.Empty;
	  }
	  else
	  {
		prepareByteArray(byteLength);
		result = fastGetString(Encoding.Unicode, byteLength);
	  }
	  return result;
	}

	// Token: 0x06000578 RID: 1400 RVA: 0x00011E44 File Offset: 0x00010E44
	internal void readBytes(byte[] buffer, int start, int length)
	{
	  while (length > 0)
	  {
		int count = Math.Min(length, m_dataSize - m_readPosition);
		if (count > 0)
		{
		  // A null destination discards the bytes, which is how skipBytes works.
		  if (buffer != null)
		  {
			Buffer.BlockCopy(m_buffer, m_readPosition, buffer, start, count);
		  }
		  start += count;
		  length -= count;
		  m_readPosition += count;
		}
		else
		{
		  receive();
		}
	  }
	}

	// Token: 0x06000579 RID: 1401 RVA: 0x00011EBC File Offset: 0x00010EBC
	internal void skipBytes(int length)
	{
	  readBytes(null, 0, length);
	}

	// Token: 0x17000321 RID: 801
	// (get) Token: 0x0600057A RID: 1402 RVA: 0x00011EE4 File Offset: 0x00010EE4
	internal bool Pending
	{
	  get
	  {
		return !m_fullyReceived;
	  }
	}

	// Token: 0x0600057B RID: 1403 RVA: 0x00011EF8 File Offset: 0x00010EF8
	private void prepareByteArray(int length)
	{
	  // The value is read in place when it lies in the current buffer; otherwise it is assembled
	  // in m_buffer2 across packet boundaries.
	  if (length <= m_dataSize - m_readPosition)
	  {
		m_byteArray = m_buffer;
		m_index = m_readPosition;
		m_readPosition += length;
	  }
	  else
	  {
		if (m_buffer2 == null || length > m_buffer2.Length)
		{
		  m_buffer2 = new byte[Math.Max(128, length)];
		}
		readBytes(m_buffer2, 0, length);
		m_byteArray = m_buffer2;
		m_index = 0;
	  }
	}

	// Token: 0x0600057C RID: 1404 RVA: 0x00011F6C File Offset: 0x00010F6C
	private string fastGetString(Encoding encoding, int length)
	{
	  if (m_chars == null || length > m_chars.Length)
	  {
		m_chars = new char[Math.Max(128, length)];
	  }
	  int count = encoding.GetChars(m_byteArray, m_index, length, m_chars, 0);
	  return new string(m_chars, 0, count);
	}

	// Token: 0x0600057D RID: 1405 RVA: 0x00011FC4 File Offset: 0x00010FC4
	internal void empty()
	{
	  // Drains the remaining packets of the current reply, then discards them.
	  while (!m_fullyReceived)
	  {
		receive();
	  }
	  m_readPosition = (m_dataSize = 0);
	}

	// Token: 0x0600057E RID: 1406 RVA: 0x00011FF0 File Offset: 0x00010FF0
	internal void clearCancelReply()
	{
	  // Reads until the final packet ends with a token 253 whose status has the 0x20 bit set,
	  // which acknowledges the cancel.
	  while (!m_fullyReceived || m_dataSize <= 8 || m_buffer[m_dataSize - 9] != 253 || (m_buffer[m_dataSize - 8] & 32) == 0)
	  {
		receive();
	  }
	  m_readPosition = (m_dataSize = 0);
	  m_comm.CancelPendingCommand = null;
	}

	// Token: 0x04000547 RID: 1351
	internal const string footprint = "$Revision:   1.11  $";

	// Token: 0x04000548 RID: 1352
	private SQLServerTDSCommunication m_comm;

	// Token: 0x04000549 RID: 1353
	private byte[] m_header = new byte[8];

	// Token: 0x0400054A RID: 1354
	private byte[] m_buffer;

	// Token: 0x0400054B RID: 1355
	private int m_readPosition;

	// Token: 0x0400054C RID: 1356
	private int m_dataSize;

	// Token: 0x0400054D RID: 1357
	private bool m_fullyReceived = true;

	// Token: 0x0400054E RID: 1358
	private byte[] m_buffer2;

	// Token: 0x0400054F RID: 1359
	private char[] m_chars;

	// Token: 0x04000550 RID: 1360
	private int m_cacheSize;

	// Token: 0x04000551 RID: 1361
	private byte[] m_byteArray;

	// Token: 0x04000552 RID: 1362
	private int m_index;

	// Token: 0x04000553 RID: 1363
	private Encoding m_encoding;

	// Token: 0x04000554 RID: 1364
	private int m_packetSize;
  }
}
