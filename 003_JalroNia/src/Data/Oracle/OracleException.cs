using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Text;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The exception thrown when the server returns an error or the connection fails.
	/// </summary>
	[Serializable]
	public sealed class OracleException : DbException
	{
		private OracleErrorCollection m_errors;

		/// <summary>
		/// One error: a server error from its error packet, or a client error made by OEM.
		/// </summary>
		internal OracleException(string message, int number, int errorPosition, int row, Exception innerException)
			: base(message, innerException)
		{
			m_errors = new OracleErrorCollection();
			m_errors.Add(new OracleError(message, number, errorPosition, row));
			HResult = number;
		}

		/// <summary>
		/// Several errors (a batch, or every address that failed while connecting). The
		/// collection holds at least one error.
		/// </summary>
		internal OracleException(OracleErrorCollection errors)
		{
			m_errors = errors;
		}

		private OracleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_errors = (OracleErrorCollection)info.GetValue("Errors", typeof(OracleErrorCollection));
		}

		/// <summary>Stores the error collection with the serialized exception.</summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Errors", m_errors, typeof(OracleErrorCollection));
			base.GetObjectData(info, context);
		}

		/// <summary>The errors.</summary>
		public OracleErrorCollection Errors
		{
			get { return m_errors; }
		}

		/// <summary>The number of the first error.</summary>
		public int Number
		{
			get { return m_errors[0].Number; }
		}

		/// <summary>The SQLState of the first error.</summary>
		public string SQLState
		{
			get { return m_errors[0].SQLState; }
		}

		/// <summary>The row of an array-bound execute that failed first, or -1.</summary>
		public int Row
		{
			get { return m_errors[0].Row; }
		}

		/// <summary>The messages of all errors, one per line.</summary>
		public override string Message
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				foreach (OracleError error in m_errors)
				{
					if (builder.Length > 0)
						builder.Append("\r\n");
					builder.Append(error.Message);
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Marks the rows of an array-bound execute: the rows before the failing one went
		/// through, the failing one and those after it did not. With no row known, all failed.
		/// </summary>
		internal void FillRowStatus(OracleRowStatus[] rowStatus)
		{
			int failedRow = Row;
			for (int i = 0; i < rowStatus.Length; i++)
				rowStatus[i] = (failedRow >= 0 && i < failedRow) ? OracleRowStatus.OK : OracleRowStatus.Failed;
		}
	}
}
