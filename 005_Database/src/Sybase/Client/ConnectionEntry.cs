namespace Sybase.Client {
	/// <summary>
	///	Provides a wrapper for the XA controller and the
	///	corresponding connection.
	/// </summary>
	internal sealed class	ConnectionEntry {
		/// <summary>
		/// Pairs a connection with its XA controller, so that one rmid resolves to both.
		/// </summary>
		private SybaseConnection _connection;
		private SybaseXaController _xa;

		internal ConnectionEntry(SybaseConnection connection, SybaseXaController xa) {
			_connection = connection;
			_xa = xa;
		}

		/// <summary>
		///	Internal connection used the get the XA controller
		/// </summary>
		internal SybaseConnection Connection {
			get {
				return _connection;
			}
		}

		/// <summary>
		///	The XA controller
		/// </summary>
		internal SybaseXaController XA {
			get {
				return _xa;
			}
		}
   	}
}
