namespace JalroNia.Oracle.TNS
{
	/// <summary>
	/// Specifies an Oracle network transport.
	/// </summary>
	internal enum TnsProtocol
	{
		/// <summary>
		/// A communication transport that uses the TCP/IP network protocol.
		/// </summary>
        TCP = 0,

		/// <summary>Secured Sockets Layer (SSL) over TCP/IP.</summary>
        TCPS,

		/// <summary>Inter Process Communication. Supported only on UNIX.</summary>
        IPC,

		/// <summary>
		/// Named Pipes. Supported only on Windows NT, Windows 2000, and Windows XP.
		/// </summary>
        NMP,


        /// <summary>No transport protocol is specified.</summary>
        None
	}
}
