using System;
using System.IO;
using System.Text;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x020000F2 RID: 242
  internal class SQLServerTDSWriter
  {

	// Token: 0x06000580 RID: 1408 RVA: 0x000120A3 File Offset: 0x000110A3
	internal SQLServerTDSWriter(SQLServerTDSCommunication comm)
	{
	  m_comm = comm;
	  // The first 8 bytes are reserved for the packet header.
	  m_writePosition = 8;
	  m_packetNumber = 1;
	  PacketSize = 4096;
	}

	// Token: 0x17000322 RID: 802
	// (set) Token: 0x06000581 RID: 1409 RVA: 0x000120D9 File Offset: 0x000110D9
	internal Encoding Encoding
	{
	  set
	  {
		m_encoding = value;
	  }
	}

	// Token: 0x17000323 RID: 803
	// (set) Token: 0x06000582 RID: 1410 RVA: 0x000120E4 File Offset: 0x000110E4
	internal int PacketSize
	{
	  set
	  {
		m_packetSize = value;
		if (m_buffer == null || m_packetSize > m_buffer.Length)
		{
		  m_buffer = new byte[m_packetSize];
		}
	  }
	}

	// Token: 0x17000324 RID: 804
	// (get) Token: 0x06000583 RID: 1411 RVA: 0x00012118 File Offset: 0x00011118
	// (set) Token: 0x06000584 RID: 1412 RVA: 0x0001212C File Offset: 0x0001112C
	internal int MessageType
	{
	  get
	  {
		return m_messageType;
	  }
	  set
	  {
		m_messageType = (byte)value;
	  }
	}

	// Token: 0x06000585 RID: 1413 RVA: 0x00012138 File Offset: 0x00011138
	internal void writeByte(byte b)
	{
	  if (m_writePosition == m_packetSize)
	  {
		// When the packet fills, it is sent with status 4 to mark that more packets follow.
		writePacket(4);
	  }
	  m_buffer[m_writePosition++] = b;
	}

	// Token: 0x06000586 RID: 1414 RVA: 0x00012164 File Offset: 0x00011164
	internal void writeInt8(int v)
	{
	  writeByte((byte)v);
	}

	// Token: 0x06000587 RID: 1415 RVA: 0x00012170 File Offset: 0x00011170
	internal void writeInt16(int v)
	{
	  writeByte((byte)(v & 255));
	  writeByte((byte)(v >> 8 & 255));
	}

	// Token: 0x06000588 RID: 1416 RVA: 0x0001219C File Offset: 0x0001119C
	internal void writeBigEndianInt16(int value)
	{
	  writeByte((byte)(value >> 8));
	  writeByte((byte)value);
	}

	// Token: 0x06000589 RID: 1417 RVA: 0x000121B0 File Offset: 0x000111B0
	internal void writeInt32(int v)
	{
	  m_byteArray = BitConverter.GetBytes(v);
	  writeBytes(m_byteArray, 0, 4);
	}

	// Token: 0x0600058A RID: 1418 RVA: 0x000121C8 File Offset: 0x000111C8
	internal void writeBigEndianInt32(int value)
	{
	  writeByte((byte)(value >> 24));
	  writeByte((byte)(value >> 16));
	  writeByte((byte)(value >> 8));
	  writeByte((byte)value);
	}

	// Token: 0x0600058B RID: 1419 RVA: 0x000121F4 File Offset: 0x000111F4
	internal void writeInt64(long v)
	{
	  m_byteArray = BitConverter.GetBytes(v);
	  writeBytes(m_byteArray, 0, 8);
	}

	// Token: 0x0600058C RID: 1420 RVA: 0x0001220C File Offset: 0x0001120C
	internal void writeFloat(float v)
	{
	  m_byteArray = BitConverter.GetBytes(v);
	  writeBytes(m_byteArray, 0, 4);
	}

	// Token: 0x0600058D RID: 1421 RVA: 0x00012224 File Offset: 0x00011224
	internal void writeDouble(double v)
	{
	  m_byteArray = BitConverter.GetBytes(v);
	  writeBytes(m_byteArray, 0, 8);
	}

	// Token: 0x0600058E RID: 1422 RVA: 0x0001223C File Offset: 0x0001123C
	internal void writeString(string str, Encoding encoding, int leadLengthSize)
	{
	  // The optional prefix is the byte count, not the character count; a size other than 0, 1, 2
	  // or 4 writes no prefix.
	  int byteCount = encoding.GetByteCount(str);
	  switch (leadLengthSize)
	  {
	  case 0:
		break;
	  case 1:
		writeInt8(byteCount);
		break;
	  case 2:
		writeInt16(byteCount);
		break;
	  case 4:
		writeInt32(byteCount);
		break;
	  }
	  if (byteCount != 0)
	  {
		// A string that fits is encoded straight into the packet; otherwise it goes through
		// m_buffer2 so it can be split across packets.
		if (byteCount <= m_packetSize - m_writePosition)
		{
		  encoding.GetBytes(str, 0, str.Length, m_buffer, m_writePosition);
		  m_writePosition += byteCount;
		}
		else
		{
		  if (m_buffer2 == null || byteCount > m_buffer2.Length)
		  {
			m_buffer2 = new byte[byteCount];
		  }
		  encoding.GetBytes(str, 0, str.Length, m_buffer2, 0);
		  writeBytes(m_buffer2, 0, byteCount);
		}
	  }
	}

	// Token: 0x0600058F RID: 1423 RVA: 0x000122F8 File Offset: 0x000112F8
	internal void writeString(string str)
	{
	  writeString(str, Encoding.Unicode, 0);
	}

	// Token: 0x06000590 RID: 1424 RVA: 0x00012308 File Offset: 0x00011308
	internal void writeBytes(byte[] buffer, int start, int length)
	{
	  if (length > 0)
	  {
		for (;;)
		{
		  int space = m_packetSize - m_writePosition;
		  if (length <= space)
		  {
			break;
		  }
		  Array.Copy(buffer, start, m_buffer, m_writePosition, space);
		  m_writePosition = m_packetSize;
		  writePacket(4);
		  length -= space;
		  start += space;
		}
		Array.Copy(buffer, start, m_buffer, m_writePosition, length);
		m_writePosition += length;
	  }
	}

	// Token: 0x06000591 RID: 1425 RVA: 0x00012390 File Offset: 0x00011390
	internal void writeBytes(byte[] buffer)
	{
	  // A null buffer throws here, unlike the null-tolerant path used by writeOffset.
	  writeBytes(buffer, 0, buffer.Length);
	}

	/// <summary>
	/// Writes a value of a MAX type as partially length-prefixed data: the total length, one
	/// chunk with its length, and a zero length that ends the chunks. A string is encoded with
	/// the given encoding.
	/// </summary>
	internal void writePlp(object value, Encoding encoding)
	{
	  byte[] data = value is string ? encoding.GetBytes((string)value) : (byte[])value;
	  writeInt64(data.Length);
	  if (data.Length > 0)
	  {
		writeInt32(data.Length);
		writeBytes(data, 0, data.Length);
	  }
	  writeInt32(0);
	}

	// Token: 0x06000592 RID: 1426 RVA: 0x000123A4 File Offset: 0x000113A4
	internal void reserveLength(int size)
	{
	  // Only one reservation can be pending, and it must stay within the current packet to be
	  // patched.
	  m_lengthPosition = m_writePosition;
	  m_writePosition += size;
	}

	// Token: 0x06000593 RID: 1427 RVA: 0x000123C0 File Offset: 0x000113C0
	internal void fillLength(int size)
	{
	  // The length counts from the reserved field itself to the current end.
	  int length = m_writePosition - m_lengthPosition;
	  int writePosition = m_writePosition;
	  m_writePosition = m_lengthPosition;
	  if (size == 4)
	  {
		writeInt32(length);
	  }
	  else
	  {
		writeInt16(length);
	  }
	  m_writePosition = writePosition;
	}

	// Token: 0x06000594 RID: 1428 RVA: 0x000123FC File Offset: 0x000113FC
	private void writePacket(byte status)
	{
	  int writePosition = m_writePosition;
	  m_buffer[0] = m_messageType;
	  m_buffer[1] = status;
	  // The length includes the 8-byte header, for example 4096 for a full default packet.
	  m_buffer[2] = (byte)(writePosition >> 8 & 255);
	  m_buffer[3] = (byte)(writePosition & 255);
	  m_buffer[4] = 0;
	  m_buffer[5] = 0;
	  m_buffer[6] = m_packetNumber;
	  m_buffer[7] = 0;
	  m_comm.write(m_buffer, 0, writePosition);
	  m_writePosition = 8;
	  // The packet number restarts at 1 after the last packet of a message and otherwise
	  // increments, wrapping after 255.
	  if (status == 1)
	  {
		m_packetNumber = 1;
	  }
	  else
	  {
		m_packetNumber += 1;
	  }
	}

	// Token: 0x06000595 RID: 1429 RVA: 0x00012498 File Offset: 0x00011498
	internal void send()
	{
	  writePacket(1);
	  m_comm.flush();
	}

	// Token: 0x04000555 RID: 1365
	internal const string footprint = "$Revision:   1.8  $";

	// Token: 0x04000556 RID: 1366
	private SQLServerTDSCommunication m_comm;

	// Token: 0x04000557 RID: 1367
	private byte m_messageType;

	// Token: 0x04000558 RID: 1368
	private int m_packetSize;

	// Token: 0x04000559 RID: 1369
	private byte m_packetNumber;

	// Token: 0x0400055A RID: 1370
	private byte[] m_buffer;

	// Token: 0x0400055B RID: 1371
	private int m_writePosition;

	// Token: 0x0400055C RID: 1372
	private byte[] m_buffer2;

	// Token: 0x0400055D RID: 1373
	private byte[] m_byteArray;

	// Token: 0x0400055E RID: 1374
	private Encoding m_encoding;

	// Token: 0x0400055F RID: 1375
	private int m_lengthPosition;
  }
}
