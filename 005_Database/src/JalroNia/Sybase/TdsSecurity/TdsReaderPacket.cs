using System.Text;

namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// The packet half of TdsReader: each packet is read whole, its 8-byte header kept at the
	/// front of the buffer (SkipToPacketEnd looks at the bytes before the end), and position set
	/// past the header. Status bit 1 of the header marks the last packet of a message.
	/// </summary>
	internal partial class TdsReader
	{
		internal TdsReader(TdsConnection connection)
		{
			this.connection = connection;
			buffer = new byte[connection.PacketSize < 512 ? 512 : connection.PacketSize];
			scratch = new byte[256];
			chars = new char[256];
			// Nothing has been read yet: the first read asks for a packet.
			lastPacket = true;
			Encoding = Encoding.GetEncoding(28591);
		}

		/// <summary>
		/// Waits for the response to a message and reads its first packet.
		/// </summary>
		internal void ReadResponse()
		{
			ReadNextPacket();
		}

		/// <summary>
		/// Reads the next packet of the response. A connection closed by the server in the middle
		/// of a message is a broken link.
		/// </summary>
		internal void ReadNextPacket()
		{
			if (connection.ReadBytes(buffer, 0, 8) != 8)
			{
				throw global::Sybase.Client.SybaseExceptionFactory.CreateBulkCopyConversionFailed(null);
			}
			int size = (buffer[2] << 8) | buffer[3];
			bool last = (buffer[1] & 1) != 0;
			if (size > buffer.Length)
			{
				byte[] larger = new byte[size];
				System.Buffer.BlockCopy(buffer, 0, larger, 0, 8);
				buffer = larger;
			}
			if (size > 8 && connection.ReadBytes(buffer, 8, size - 8) != size - 8)
			{
				throw global::Sybase.Client.SybaseExceptionFactory.CreateBulkCopyConversionFailed(null);
			}
			if (connection.FlowMonitor != null)
			{
				connection.FlowMonitor.PacketsReceived++;
			}
			position = 8;
			length = size;
			lastPacket = last;
		}
	}
}
