using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Database.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// The execute half of SybaseCommand: the text is made into the language command the server
	/// runs (a stored procedure becomes "exec name @p = @p ...", a table "select * from name", ANSI
	/// '?' markers become @P1, @P2 ... in order), the parameters are bound, and the request is run
	/// on the connection's session.
	/// </summary>
	public sealed partial class SybaseCommand
	{
		public override int ExecuteNonQuery()
		{
			TdsSession request = Execute(TdsOption.Option0);
			try
			{
				request.EndRequest();
			}
			finally
			{
				TdsOperation = null;
			}
			return request.RecordsAffected;
		}

		public override object ExecuteScalar()
		{
			using (SybaseDataReader reader = ExecuteReader(CommandBehavior.Default))
			{
				if (reader.Read())
				{
					return reader.GetValue(0);
				}
				return null;
			}
		}

		public SybaseDataReader ExecuteReader(CommandBehavior behavior)
		{
			TdsSession request = Execute(TdsOption.Option1);
			SybaseDataReader reader;
			try
			{
				reader = new SybaseDataReader(this, request, behavior);
			}
			catch (Exception)
			{
				TdsOperation = null;
				throw;
			}
			OpenReader = reader;
			m_conn.Session.TrackReader(reader);
			return reader;
		}

		/// <summary>
		/// Checks the command's state, sends the request and reads the response up to its first
		/// result (look-ahead mode) or to its end.
		/// </summary>
		private TdsSession Execute(TdsOption mode)
		{
			CheckConnectionOpen();
			ValidateTransactionStatement();
			CheckReaderState();
			CheckCommandTextLength();
			TdsConnection session = Session;
			m_tdsRequest = session.GetTds();
			TdsSession request = CreateTDSCommand(false, false);
			// A dynamic statement keeps its '?' markers: its parameters go by position.
			string text = request is CancelRequest ? m_commandText : BuildCommandText();
			if (m_SybaseParameterCollection != null && m_SybaseParameterCollection.Count > 0)
			{
				m_SybaseParameterCollection.Bind(session);
			}
			request.CommandText = text;
			request.Parameters = m_SybaseParameterCollection;
			request.Mode = mode;
			request.CommandTimeout = m_commandTimeout;
			TdsOperation = request;
			try
			{
				lock (session)
				{
					request.Run();
				}
			}
			catch (SybaseException e)
			{
				m_conn.CheckForTransientDisconnect(e);
				DrainAfterFailure(request);
				TdsOperation = null;
				throw;
			}
			catch (Exception)
			{
				DrainAfterFailure(request);
				TdsOperation = null;
				throw;
			}
			return request;
		}

		/// <summary>
		/// After an error the rest of the response (or the attention's answer) is read, so the
		/// session can take the next request.
		/// </summary>
		private static void DrainAfterFailure(TdsSession request)
		{
			try
			{
				if (request.IsCancelled)
				{
					request.DrainReader();
				}
				else
				{
					request.EndRequest();
				}
			}
			catch (Exception e)
			{
				TraceLogger.TraceSwallowed(e);
			}
			finally
			{
				request.Release();
			}
		}

		/// <summary>
		/// The language command for the command type; in ANSI parameter mode the '?' markers
		/// outside quotes are named after their position, as the parameters are bound.
		/// </summary>
		internal string BuildCommandText()
		{
			switch (m_commandType)
			{
				case CommandType.TableDirect:
					return "select * from " + m_commandText;
				case CommandType.StoredProcedure:
					StringBuilder call = new StringBuilder();
					if (m_SybaseParameterCollection != null)
					{
						foreach (SybaseParameter parameter in m_SybaseParameterCollection)
						{
							if (parameter.IsReturn)
							{
								call.Append(ParameterMarker(parameter)).Append(" = ");
								break;
							}
						}
					}
					StringBuilder arguments = new StringBuilder();
					int position = 0;
					if (m_SybaseParameterCollection != null)
					{
						foreach (SybaseParameter parameter in m_SybaseParameterCollection)
						{
							if (parameter.IsReturn)
								continue;
							position++;
							if (parameter.ParameterName.Length == 0)
								parameter.ParameterName = "@p" + position;
							string marker = ParameterMarker(parameter);
							arguments.Append(arguments.Length == 0 ? " " : ", ");
							arguments.Append(marker).Append(" = ").Append(marker);
							if (parameter.IsOutput)
								arguments.Append(" output");
						}
					}
					return "exec " + call + m_commandText + arguments;
				default:
					if (m_conn.ParameterMode == CommonSslMode.Mode0)
						return NameMarkers(m_commandText);
					return m_commandText;
			}
		}

		private static string ParameterMarker(SybaseParameter parameter)
		{
			string name = parameter.ParameterName;
			return name.StartsWith("@") ? name : "@" + name;
		}

		/// <summary>
		/// Each '?' outside quotes and comments becomes @P1, @P2 ...; the parameters without a
		/// name take those names in order.
		/// </summary>
		private string NameMarkers(string text)
		{
			if (text.IndexOf('?') < 0)
				return text;
			StringBuilder result = new StringBuilder(text.Length + 16);
			int marker = 0;
			char quote = '\0';
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
					result.Append(c);
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
					result.Append(c);
				}
				else if (c == '?')
				{
					marker++;
					string name = "@P" + marker;
					result.Append(name);
					if (m_SybaseParameterCollection != null && marker <= m_SybaseParameterCollection.Count)
					{
						SybaseParameter parameter = m_SybaseParameterCollection[marker - 1];
						if (parameter.ParameterName.Length == 0)
							parameter.ParameterName = name;
					}
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Ends the prepared execution: reads what is left of its response.
		/// </summary>
		internal void EndExecution(bool readRest, bool keep)
		{
			if (TdsOperation != null)
			{
				if (readRest)
					TdsOperation.EndRequest();
				else
					TdsOperation.Release();
			}
			if (!keep)
				TdsOperation = null;
		}
	}
}
