using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Text;

namespace Sybase.Client
{
	/// <summary>
	/// The exception raised for server errors and for the provider's own failures; Errors holds
	/// at least one entry.
	/// </summary>
	[Serializable]
	public sealed class SybaseException : DbException
	{
		/// <summary>
		/// Negative numbers keep client-side failures apart from server error numbers.
		/// </summary>
		internal const int CommLinkFailureNumber = -1;
		internal const int SocketTimeout = -2;

		private SybaseErrorCollection m_errors;

		internal SybaseException(SybaseErrorCollection errors)
		{
			m_errors = errors;
		}

		internal SybaseException(string message, Exception innerException)
			: base(message, innerException)
		{
			m_errors = new SybaseErrorCollection();
			SybaseError error = new SybaseError();
			error.SetMessage(message);
			m_errors.Add(error);
		}

		private SybaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_errors = (SybaseErrorCollection)info.GetValue("Errors", typeof(SybaseErrorCollection));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Errors", m_errors, typeof(SybaseErrorCollection));
			base.GetObjectData(info, context);
		}

		public SybaseErrorCollection Errors
		{
			get { return m_errors; }
		}

		public int Number
		{
			get { return m_errors[0].Number; }
		}

		public string SQLState
		{
			get { return m_errors[0].SQLState; }
		}

		public override int ErrorCode
		{
			get { return m_errors[0].Number; }
		}

		/// <summary>
		/// Several errors are joined with CRLF, in the order the server sent them.
		/// </summary>
		public override string Message
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				foreach (SybaseError error in m_errors)
				{
					if (builder.Length != 0)
						builder.Append("\r\n");
					builder.Append(error.Message);
				}
				return builder.ToString();
			}
		}
	}
}
