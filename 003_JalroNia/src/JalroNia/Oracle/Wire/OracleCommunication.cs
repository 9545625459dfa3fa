namespace JalroNia.Oracle.Wire
{
	using System;
    using System.Net.Sockets;
    using MiviTra.Common;
		
	
	
	///*************************************************
	/// <summary>
	/// Communication class: It takes care of necessary management of 
	/// reading node, refreshing etc.
	/// 
	/// self contained class and effectively can be used by anyone who needs 
	/// this management
	/// </summary>
	///*************************************************
	///
	///

	class OracleCommunication
	{
        internal const string footprint = "$Revision:   1.33  $";
	///*************************************************
	/// <summary>
	/// Constructors / Overload constructors
	/// </summary>
	///*************************************************

	internal OracleCommunication (OracleSession session, string host, int port, bool noDelay)
	{
		Boolean hasConnected = false;
		int retryCount = 0;

		m_session = session;

        CommonTcpClient temp = null;

        while(! hasConnected)
        {
            try
            {                
                temp = new CommonTcpClient(host, port);
                temp.NoDelay = noDelay;
                hasConnected = true;
            }
            catch(SocketException se)
            {
                // Only socket error 10061 (connection refused) is retried, up to 5 times straight
                // away with no delay; any other error, or a sixth refusal, throws TNS error 12203.
                if(se.ErrorCode == 10061 && retryCount < 5)
                {
                    // Oracle Error ORA-12203  may be thrownhere. The next call seems to fix the problem.
                    // The exception will be thrown if the retry count is greater than or it isn't a
                    // connection refused due to overload situation on the TCP server.
                    retryCount++;
                }
                else
                {
                    throw OEM.CreateTnsException(12203, se);
                }
            }
        }
        m_tcpClient = temp;
        
        m_writer = new OracleDataConsumer(m_session, m_tcpClient);

        // A PacketBufferSize other than zero selects the multi-packet reader, with a buffer of at
        // least 2048 bytes; for example 1000 becomes 2048. Zero selects the single-packet reader.
        if(m_session.PacketBufferSize != 0)
        {
			int bufferSize = Math.Max(m_session.PacketBufferSize, 2048);

            m_tcpClient.ReceiveBufferSize = bufferSize;
            m_reader = new OracleDataProviderMultiPacket(m_session, m_tcpClient, bufferSize);
        }
        else
        {
            m_reader = new OracleDataProviderSinglePacket(m_session, m_tcpClient);
        }
	}

    internal OracleSession Session
    {
        // The reader and writer hold their own session reference, so all three must be set
        // together.
        set
        {
            m_session = value;
            m_reader.Session = value;
            m_writer.Session = value;
        }
    }

	///*************************************************
	/// <summary>
	/// get / set Properties: 
	/// </summary>
	///*************************************************


         
	/// <summary>
    /// TCPClient. 
	/// </summary>

    internal CommonTcpClient TcpClient
	{
		get{return m_tcpClient;}
	}

	/// <summary>
	/// net receive timeout. 
	/// </summary>

	internal int ReceiveTimeout
    {
		get{return m_receiveTimeout;} 
        set
        {
            // The value is in seconds and the socket takes milliseconds; for example 30 sets
            // 30000. The socket is changed only when the value differs.
            if(value != m_receiveTimeout)
            {
                m_tcpClient.ReceiveTimeout = value * 1000;
                m_receiveTimeout = value;
            }
        }
	}


	/// <summary>
	/// Reader Property 
	/// </summary>

	internal OracleDataProvider Reader
	{
		get{return m_reader;}
	}

	/// <summary>
	/// Writer Property 
	/// </summary>

	internal OracleDataConsumer Writer
	{
		get{return m_writer;}
	}


	/// <summary>
	/// sets the packet type in the packetheader for next packet we are sending
	/// </summary>

	internal int NSPTPacketType
	{
        // Get returns the type of the last packet received; set gives the type for the next packet
        // sent.
        get{return m_reader.NSPacketType;}
		set{m_writer.NSPacketType = value;}
	}

    internal void close()
    {
        m_tcpClient.Close();
        // After close, the properties that use the TCP client (ReceiveTimeout set, TcpClient) hold
        // or meet null.
        m_tcpClient = null;
    }


	///*************************************************
	/// <summary>
	/// Data Members
	/// </summary>
	///*************************************************
		
	private CommonTcpClient m_tcpClient;
	private OracleDataConsumer m_writer;
    private OracleDataProvider m_reader;
    private OracleSession m_session;
	private int m_receiveTimeout;
	}
}
