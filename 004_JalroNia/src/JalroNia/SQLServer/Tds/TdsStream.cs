/*
 * Wraps a TcpClient's NetworkStream and can add or remove 8-byte packet headers around the data.
 * With StripHeaders set, Read consumes each incoming header, takes the packet length from header
 * bytes 2 and 3, and then returns only payload bytes until that packet is used up. With
 * WrapPackets set, each Write sends one header whose length field is rewritten for that write. The
 * data is routed by its first byte through a pending list, and that list is written out before
 * Write returns. Every other Stream member forwards directly to the network stream and so bypasses
 * both header modes.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace JalroNia.SQLServer.Tds
{
    internal partial class TdsStream : Stream
    {
        public TdsStream(TcpClient client)
        {
            // One header array is reused for every wrapped write. Write rewrites only bytes 2 and
            // 3 (the big-endian total length); the other bytes keep the values set here. GetStream
            // requires a connected client.
            packetHeader = new byte[] { 18, 1, 0, 0, 0, 0, 0, 0 };
            networkStream = client.GetStream();
            pendingPackets = new ArrayList();
        }

        public bool StripHeaders
        {
            set { stripHeaders = value; }
        }

        public bool WrapPackets
        {
            set { wrapPackets = value; }
        }

        public override int Read(byte[] buffer, int offset, int size)
        {
            // A header is read only between packets, when remainingPacketBytes is 0, so one
            // packet's payload can be spread across several Read calls.
            if (stripHeaders && remainingPacketBytes == 0)
            {
                // consume the 8-byte packet header, keeping the payload length
                networkStream.ReadByte();
                networkStream.ReadByte();
                // Header bytes 2 and 3 hold the big-endian packet length including the header. For
                // example, 0x00,0x30 gives 48 - 8 = 40 payload bytes.
                remainingPacketBytes = networkStream.ReadByte() << 8;
                remainingPacketBytes += networkStream.ReadByte();
                remainingPacketBytes -= 8;
                networkStream.ReadByte();
                networkStream.ReadByte();
                networkStream.ReadByte();
                networkStream.ReadByte();
            }

            // Caps the request so a single Read never runs into the next packet's header. For
            // example, with 40 bytes left and size 100, at most 40 bytes are read.
            if (stripHeaders && remainingPacketBytes > 0 && size > remainingPacketBytes)
                size = remainingPacketBytes;

            int bytesRead = networkStream.Read(buffer, offset, size);

            if (stripHeaders && remainingPacketBytes > 0)
            {
                remainingPacketBytes -= bytesRead;
                if (remainingPacketBytes < 0)
                    remainingPacketBytes = 0;
            }
            return bytesRead;
        }

        /// <summary>
        /// Writes the queued buffers in insertion order, so a header always goes out ahead of the
        /// data queued after it. Each entry is nulled as it is written and the list is then
        /// cleared. No Flush is issued here.
        /// </summary>
        private void FlushPending()
        {
            if (pendingPackets.Count > 0)
            {
                for (int index = 0; index < pendingPackets.Count; index++)
                {
                    byte[] packet = (byte[])pendingPackets[index];
                    pendingPackets[index] = null;
                    networkStream.Write(packet, 0, packet.Length);
                }
                pendingPackets.Clear();
            }
        }

        public override void Write(byte[] buffer, int offset, int size)
        {
            // Pass-through mode writes the caller's bytes exactly as given, with no header.
            if (!wrapPackets)
            {
                networkStream.Write(buffer, offset, size);
                return;
            }

            byte[] copy = null;
            // The final FlushPending empties the list, so a wrapped Write normally starts here and
            // queues the header first. Its length is size + 8; for example, size 100 gives 108,
            // stored as 0x00,0x6C. Only the low 16 bits of the length are kept.
            if (pendingPackets.Count == 0)
            {
                packetLength = size + 8;
                packetHeader[2] = (byte)((packetLength & 0xFF00) >> 8);
                packetHeader[3] = (byte)(packetLength & 0xFF);
                pendingPackets.Add(packetHeader);
            }
            else
            {
                // The header is queued by reference, so changing the length bytes here also
                // changes the header already waiting in the list.
                packetLength += size;
                packetHeader[2] = (byte)((packetLength & 0xFF00) >> 8);
                packetHeader[3] = (byte)(packetLength & 0xFF);
            }

            // The record type is taken from buffer[0]. Types 21, 23 and 128 are written at once.
            // Type 22 is written at once only after a type 20 has been seen, and is queued
            // otherwise. All other types are queued.
            byte recordType = buffer[0];
            switch (recordType)
            {
                case 22: // handshake
                    if (deferredFlush)
                    {
                        if (pendingPackets.Count > 0)
                            FlushPending();
                        networkStream.Write(buffer, offset, size);
                        networkStream.Flush();
                    }
                    else
                    {
                        copy = new byte[size];
                        Array.Copy(buffer, offset, copy, 0, size);
                        pendingPackets.Add(copy);
                    }
                    break;
                case 21: // alert
                case 23: // application data
                case 128:
                    // Pending data, including this write's header, is flushed first so the header
                    // reaches the network before the data that follows it.
                    if (pendingPackets.Count > 0)
                        FlushPending();
                    networkStream.Write(buffer, offset, size);
                    networkStream.Flush();
                    break;
                case 20: // change cipher spec
                    // Records that a type-20 record has passed, which switches later type-22
                    // writes to immediate, flushed output.
                    deferredFlush = true;
                    copy = new byte[size];
                    Array.Copy(buffer, offset, copy, 0, size);
                    pendingPackets.Add(copy);
                    break;
                default:
                    copy = new byte[size];
                    Array.Copy(buffer, offset, copy, 0, size);
                    pendingPackets.Add(copy);
                    break;
            }

            // Data queued in the switch goes out here, directly after its header, but without a
            // network Flush call.
            if (pendingPackets.Count > 0)
                FlushPending();
        }

        public override bool CanRead
        {
            get { return networkStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return networkStream.CanSeek; }
        }

        public override bool CanTimeout
        {
            get { return networkStream.CanTimeout; }
        }

        public override bool CanWrite
        {
            get { return networkStream.CanWrite; }
        }

        public override long Length
        {
            get { return networkStream.Length; }
        }

        public override long Position
        {
            get { return networkStream.Position; }
            set { networkStream.Position = value; }
        }

        public override int ReadTimeout
        {
            get { return networkStream.ReadTimeout; }
            set { networkStream.ReadTimeout = value; }
        }

        /// <summary>
        /// Async reads and writes go straight to the network stream, so they skip header stripping
        /// and wrapping.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int size, AsyncCallback callback, object state)
        {
            return networkStream.BeginRead(buffer, offset, size, callback, state);
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int size, AsyncCallback callback, object state)
        {
            return networkStream.BeginWrite(buffer, offset, size, callback, state);
        }

        public override void Close()
        {
            networkStream.Close();
        }

        /// <summary>
        /// NetworkStream.Close(int) waits up to the given number of milliseconds for unsent data
        /// before it closes.
        /// </summary>
        public void CloseWithTimeout(int timeout)
        {
            networkStream.Close(timeout);
        }

        public void ReleaseStream()
        {
            networkStream.Dispose();
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            return networkStream.EndRead(asyncResult);
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            networkStream.EndWrite(asyncResult);
        }

        public override bool Equals(object obj)
        {
            // Equality and the hash code come from the wrapped NetworkStream: obj is compared
            // against that stream, not against this wrapper.
            return networkStream.Equals(obj);
        }

        public override void Flush()
        {
            networkStream.Flush();
        }

        public override int GetHashCode()
        {
            return networkStream.GetHashCode();
        }

        /// <summary>
        /// Returns the remoting lifetime service object of the wrapped network stream.
        /// </summary>
        public object GetLifetimeHandle()
        {
            return networkStream.GetLifetimeService();
        }

        public override object InitializeLifetimeService()
        {
            return networkStream.InitializeLifetimeService();
        }

        public override int ReadByte()
        {
            // Single-byte reads bypass header stripping and do not decrement remainingPacketBytes.
            return networkStream.ReadByte();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return networkStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            networkStream.SetLength(value);
        }

        public override string ToString()
        {
            return networkStream.ToString();
        }

        public override void WriteByte(byte value)
        {
            networkStream.WriteByte(value);
        }
    }
}
