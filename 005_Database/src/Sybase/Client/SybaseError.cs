using System;

namespace Sybase.Client
{
	/// <summary>
	/// One message or error returned by the server (an EED token), or raised by the provider.
	/// The SQL state is the one TdsSession mapped from the message number.
	/// </summary>
	[Serializable]
	public sealed class SybaseError
	{
		private string m_message;
		private int m_number;
		private string m_sqlState;
		private int m_severity;
		private int m_lineNumber;
		private string m_procedure;

		internal SybaseError()
		{
		}

		internal SybaseError(int number, string message, int severity, int lineNumber, string procedure, string sqlState)
		{
			m_number = number;
			m_message = message;
			m_severity = severity;
			m_lineNumber = lineNumber;
			m_procedure = procedure;
			m_sqlState = sqlState;
		}

		public string Message
		{
			get { return m_message; }
		}

		internal void SetMessage(string message)
		{
			m_message = message;
		}

		public int Number
		{
			get { return m_number; }
		}

		internal void SetNumber(int number)
		{
			m_number = number;
		}

		public int Severity
		{
			get { return m_severity; }
		}

		public int LineNumber
		{
			get { return m_lineNumber; }
		}

		public string Procedure
		{
			get { return m_procedure; }
		}

		public string SQLState
		{
			get { return m_sqlState; }
		}

		internal void SetSqlState(string sqlState)
		{
			m_sqlState = sqlState;
		}

		public override string ToString()
		{
			return m_message;
		}
	}
}
