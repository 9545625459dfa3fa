#region Using directives

using System;
using System.Collections;
#endregion Using directives

namespace MiviTra.Common {

//
// Thhe connection and command statistics classes use the "m_" prefix for consistency
// with the connection option style.
// 
internal class CommonStatistics {
    //
    // Data read from the server
    //
    private Int64 m_bytesReceived           = 0;
    private Int64 m_buffersReceived         = 0;
    private Int64 m_maxBytesPerBufferRecieved = 0;

    //
    // Data sent to the server
    //
    private Int64 m_bytesSent               = 0;
    private Int64 m_buffersSent             = 0;
    private Int64 m_maxBytesPerBufferSent   = 0;

    //
    // Update statistics
    //
    internal void IncrementBuffersReceived() { ++m_buffersReceived; }
    internal void AddBytesReceived(int byteCount) { m_bytesReceived += byteCount; }
    /// <summary>
    /// The field keeps the largest single read seen since the last Reset, not an average.
    /// </summary>
    internal void UpdateMaxBytesPerBufferRecieved(int bytesRead) {
        if (bytesRead > m_maxBytesPerBufferRecieved)
            m_maxBytesPerBufferRecieved = bytesRead;
    }

    internal void IncrementBuffersSent() { ++m_buffersSent; }
    internal void AddBytesSent(int byteCount) { m_bytesSent += byteCount; }
    internal void UpdateMaxBytesPerBufferSent(int bytesSent) {
        if (bytesSent > m_maxBytesPerBufferSent)
            m_maxBytesPerBufferSent = bytesSent;
    }

    /// <summary>
    /// Uses Add, so a table that already holds any of these keys throws. Overrides can append more
    /// keys after calling the base.
    /// </summary>
    internal virtual void LoadHashTable(Hashtable table) {
        table.Add("BytesReceived",           m_bytesReceived);
        table.Add("BuffersReceived",         m_buffersReceived);
        table.Add("MaxBytesPerBufferReceived", m_maxBytesPerBufferRecieved);
        table.Add("BytesSent",               m_bytesSent);
        table.Add("BuffersSent",             m_buffersSent);
        table.Add("MaxBytesPerBufferSent",   m_maxBytesPerBufferSent);
    }

    internal virtual void Reset() {
        // Data read from the server
        m_bytesReceived           = 0;
        m_buffersReceived         = 0;
        m_maxBytesPerBufferRecieved = 0;

        // Data sent to the server
        m_bytesSent               = 0;
        m_buffersSent             = 0;
        m_maxBytesPerBufferSent   = 0;
    }


    //
    // Get a Statistics IDictionary
    //
    internal IDictionary GetStatistics() {
        Hashtable statHash = new Hashtable();
        LoadHashTable(statHash);
        return statHash;
    }
} // class CommonStatistics 
} // namespace MiviTra.Common
