using System;
using System.IO;
using System.Text;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000075 RID: 117
  internal class SQLServerTDSLOB : SQLServerTDS
  {

	// Token: 0x06000485 RID: 1157 RVA: 0x0000B074 File Offset: 0x0000A074
	internal void read(SQLServerTDSReader reader, int length, int tdsType, Encoding encoding)
	{
	  m_dataSize = length;
	  m_tdsType = tdsType;
	  m_encoding = encoding;
	  // The decoded-character cache is cleared here because the previous value's characters are no
	  // longer valid.
	  m_numChars = 0;
	  if (m_dataSize <= m_MaxBufferSize)
	  {
		m_useBuffer = true;
		prepareBuffer(m_dataSize);
		reader.readBytes(m_buffer, 0, m_dataSize);
		return;
	  }
	  m_useBuffer = false;
	  if (m_fileStream == null)
	  {
		string tempFileName = Path.GetTempFileName();
		m_fileStream = new FileStream(tempFileName, FileMode.Create);
	  }
	  else
	  {
		m_fileStream.SetLength(0L);
		m_fileStream.Position = 0L;
	  }
	  // Only a chunk-sized buffer is needed when spilling, since data passes through it to the
	  // file piece by piece.
	  prepareBuffer(CURS_PARAMETERIZED_SQL);
	  int remaining = m_dataSize;
	  while (remaining > 0)
	  {
		int chunk = Math.Min(remaining, m_buffer.Length);
		reader.readBytes(m_buffer, 0, chunk);
		m_fileStream.Write(m_buffer, 0, chunk);
		remaining -= chunk;
	  }
	  // The file is rewound so later reads start at the beginning of the value.
	  m_fileStream.Position = 0L;
	  m_numChars = 0;
	}

	// Token: 0x06000486 RID: 1158 RVA: 0x0000B154 File Offset: 0x0000A154
	internal object getData()
	{
	  int tdsType = m_tdsType;
	  // Type 34 returns the raw bytes; types 35 and 99 decode text with the stored encoding; any
	  // other type returns null.
	  if (tdsType != 34)
	  {
		if (tdsType == 35 || tdsType == 99)
		{
		  if (m_useBuffer)
		  {
			return m_encoding.GetString(m_buffer, 0, m_dataSize);
		  }
		  // For a value held on disk, the whole file is loaded into the buffer before decoding.
		  prepareBuffer(m_dataSize);
		  getBytes(0, m_buffer, 0, m_dataSize);
		  return m_encoding.GetString(m_buffer, 0, m_dataSize);
		}
	  }
	  else
	  {
		byte[] data = new byte[m_dataSize];
		if (m_useBuffer)
		{
		  Buffer.BlockCopy(m_buffer, 0, data, 0, m_dataSize);
		}
		else
		{
		  getBytes(0, data, 0, m_dataSize);
		}
		return data;
	  }
	  return null;
	}

	// Token: 0x06000487 RID: 1159 RVA: 0x0000B1E0 File Offset: 0x0000A1E0
	internal int getChars(int fieldOffset, char[] buffer, int bufferOffset, int length)
	{
	  // A null buffer is a size query and returns the byte size, not the character count.
	  int result;
	  if (buffer == null)
	  {
		result = m_dataSize;
	  }
	  else
	  {
		if (m_useBuffer)
		{
		  // The whole value is decoded once and cached until the next read.
		  if (m_numChars == 0)
		  {
			m_numChars = m_encoding.GetCharCount(m_buffer, 0, m_dataSize);
			if (m_chars == null || m_numChars > m_chars.Length)
			{
			  m_chars = m_encoding.GetChars(m_buffer, 0, m_dataSize);
			}
			else
			{
			  m_encoding.GetChars(m_buffer, 0, m_dataSize, m_chars, 0);
			}
		  }
		  int count = Math.Min(length, m_numChars - fieldOffset);
		  Array.Copy(m_chars, fieldOffset, buffer, bufferOffset, count);
		  result = count;
		}
		else
		{
		  if (m_streamReader == null)
		  {
			m_streamReader = new StreamReader(m_fileStream, m_encoding);
		  }
		  // The reader's buffered data is discarded after seeking, or stale characters from an
		  // earlier position would be returned. fieldOffset is a character position, so the value is
		  // decoded from its start and the characters before fieldOffset are skipped.
		  m_streamReader.DiscardBufferedData();
		  m_fileStream.Position = 0L;
		  skipChars(fieldOffset);
		  result = m_streamReader.Read(buffer, bufferOffset, length);
		}
	  }
	  return result;
	}

	// Token: 0x06000488 RID: 1160 RVA: 0x0000B2B8 File Offset: 0x0000A2B8
	internal int getBytes(int fieldOffset, byte[] buffer, int bufferOffset, int length)
	{
	  int result;
	  if (buffer == null)
	  {
		result = m_dataSize;
	  }
	  else if (m_useBuffer)
	  {
		// The count is clipped to the bytes remaining after fieldOffset.
		int count = Math.Min(length, m_dataSize - fieldOffset);
		Array.Copy(m_buffer, fieldOffset, buffer, bufferOffset, count);
		result = count;
	  }
	  else
	  {
		m_fileStream.Position = fieldOffset;
		result = m_fileStream.Read(buffer, bufferOffset, length);
	  }
	  return result;
	}

	// Token: 0x06000489 RID: 1161 RVA: 0x0000B30C File Offset: 0x0000A30C
	internal void close()
	{
	  if (m_streamReader != null)
	  {
		m_streamReader.Close();
		m_streamReader = null;
	  }
	  if (m_fileStream != null)
	  {
		m_fileStream.Close();
		// The file is closed before it is deleted, and the temporary file is removed along with
		// it.
		new FileInfo(m_fileStream.Name).Delete();
		m_fileStream = null;
	  }
	}

	private void skipChars(int count)
	{
	  if (count <= 0)
	  {
		return;
	  }
	  char[] skipBuffer = new char[Math.Min(count, m_buffer.Length)];
	  while (count > 0)
	  {
		int read = m_streamReader.Read(skipBuffer, 0, Math.Min(count, skipBuffer.Length));
		if (read <= 0)
		{
		  break;
		}
		count -= read;
	  }
	}

	// Token: 0x0600048A RID: 1162 RVA: 0x0000B358 File Offset: 0x0000A358
	private void prepareBuffer(int length)
	{
	  // The buffer only ever grows, and it never drops below the CURS_PREV_NOADJUST minimum.
	  if (m_buffer == null || length > m_buffer.Length)
	  {
		if (length < CURS_PREV_NOADJUST)
		{
		  length = CURS_PREV_NOADJUST;
		}
		m_buffer = new byte[length];
	  }
	}

	// Token: 0x06000482 RID: 1154 RVA: 0x0000B05E File Offset: 0x0000A05E
	~SQLServerTDSLOB()
	{
	  close();
	}

	// Token: 0x04000201 RID: 513
	internal const string footprint = "$Revision:   1.4  $";

	// Token: 0x04000202 RID: 514
	private Encoding m_encoding;

	// Token: 0x04000203 RID: 515
	private int m_tdsType;

	// Token: 0x04000204 RID: 516
	private bool m_useBuffer = true;

	// Token: 0x04000205 RID: 517
	private byte[] m_buffer;

	// Token: 0x04000206 RID: 518
	private char[] m_chars;

	// Token: 0x04000207 RID: 519
	private int m_numChars;

	// Token: 0x04000208 RID: 520
	private int m_dataSize;

	// Token: 0x04000209 RID: 521
	private int m_MaxBufferSize = 2097152;

	// Token: 0x0400020A RID: 522
	private FileStream m_fileStream;

	// Token: 0x0400020B RID: 523
	private StreamReader m_streamReader;
  }
}
