using System;

namespace JalroNia.Oracle
{
	/// <summary>
	/// One error or warning returned by the server, or one failure met while connecting.
	/// </summary>
	[Serializable]
	public sealed class OracleError
	{
		private string m_message;
		private int m_number;
		private string m_sqlState;
		private int m_errorPosition;
		private int m_row = -1;

		internal OracleError()
		{
			m_message = String.Empty;
			m_sqlState = MapErrorNumberToSQLState(0);
		}

		internal OracleError(string message, int number, int errorPosition, int row)
		{
			m_message = message;
			m_number = number;
			m_errorPosition = errorPosition;
			m_row = row;
			m_sqlState = MapErrorNumberToSQLState(number);
		}

		/// <summary>
		/// An error made from a failure of one address while connecting: an OracleException keeps
		/// its first error's number; any other exception is carried by its message only.
		/// </summary>
		internal OracleError(Exception exception)
			: this(exception.Message, 0, 0, -1)
		{
			OracleException oracleException = exception as OracleException;
			if (oracleException != null)
			{
				m_number = oracleException.Number;
				m_sqlState = oracleException.SQLState;
			}
		}

		/// <summary>The text of the error.</summary>
		public string Message
		{
			get { return m_message; }
		}

		internal void SetMessage(string message)
		{
			m_message = message;
		}

		/// <summary>The server's error number (ORA-nnnnn), or the number of a client error.</summary>
		public int Number
		{
			get { return m_number; }
		}

		internal void SetNumber(int number)
		{
			m_number = number;
		}

		/// <summary>The five-character SQLState of the error.</summary>
		public string SQLState
		{
			get { return m_sqlState; }
		}

		internal void SetSQLState(string sqlState)
		{
			m_sqlState = sqlState;
		}

		/// <summary>The offset in the statement text where the server found the error.</summary>
		public int ErrorPosition
		{
			get { return m_errorPosition; }
		}

		/// <summary>The row of an array-bound execute that failed, or -1.</summary>
		public int Row
		{
			get { return m_row; }
		}

		/// <summary>The message.</summary>
		public override string ToString()
		{
			return m_message;
		}

		/// <summary>
		/// The server sends no SQLState of its own: 0 is success ("00000"), a lost link (3113,
		/// 3114) and the TNS errors of connecting (12000 to 12999) are connection exceptions
		/// (class "08", which makes the connection discard its session), any other number is a
		/// general error ("HY000").
		/// </summary>
		internal static string MapErrorNumberToSQLState(int number)
		{
			if (number == 0)
				return "00000";
			if (number == 3113 || number == 3114)
				return "08S01";
			if (number >= 12000 && number < 13000)
				return "08001";
			return "HY000";
		}
	}
}
