using System;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The data of the <see cref="OracleConnection.InfoMessage"/> event: a warning or message of
	/// the server or of the provider.
	/// </summary>
	public sealed class OracleInfoMessageEventArgs : EventArgs
	{
		private readonly string m_message;
		private readonly OracleErrorCollection m_errors;

		/// <summary>A message with the errors it reports (e.g. the addresses that failed before a failover).</summary>
		internal OracleInfoMessageEventArgs(string message, OracleErrorCollection errors)
		{
			m_message = message;
			m_errors = errors;
		}

		/// <summary>A single message, with its number and its position in the statement.</summary>
		internal OracleInfoMessageEventArgs(string message, int number, int errorPosition)
		{
			m_message = message;
			m_errors = new OracleErrorCollection();
			m_errors.Add(new OracleError(message, number, errorPosition, -1));
		}

		/// <summary>The message text.</summary>
		public string Message
		{
			get { return m_message; }
		}

		/// <summary>The errors or warnings that came with the message.</summary>
		public OracleErrorCollection Errors
		{
			get { return m_errors; }
		}

		/// <summary>The message.</summary>
		public override string ToString()
		{
			return m_message;
		}
	}
}
