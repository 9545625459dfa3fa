using System.Threading;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	/// <summary>
	/// A command run as dynamic SQL: the statement is prepared under a name, executed with its
	/// parameters and deallocated, in one message of DYNAMIC tokens (prepare 0x01, execute 0x02,
	/// deallocate 0x04). The server acknowledges prepare and deallocate with a DYNAMIC token and a
	/// DONE, and answers the execute like a language command.
	/// </summary>
	internal class CancelRequest : TdsSession
	{
		private static int s_lastId;
		private QueryTemplate _template;

		internal CancelRequest(TdsConnection transport) : base(transport, ProtocolConstants.PacketNormal)
		{
		}

		/// <summary>
		/// Only plain text can be prepared: a stored procedure or table name runs as a language
		/// command, and so does text that names its parameters (@name), since the parameters of
		/// a dynamic statement go by position ('?' markers). The command's template, if it has
		/// one, gives the statement its name.
		/// </summary>
		internal bool AnalyzeQuery(SybaseCommand command, QueryTemplate template)
		{
			if (command.CommandType != System.Data.CommandType.Text)
			{
				return false;
			}
			foreach (SybaseParameter parameter in command.Parameters)
			{
				string name = parameter.ParameterName;
				if (name.Length > 0 && command.CommandText.IndexOf(name.StartsWith("@") ? name : "@" + name, System.StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return false;
				}
			}
			_template = template ?? new QueryTemplate("jn" + Interlocked.Increment(ref s_lastId));
			return true;
		}

		internal override void Run()
		{
			SendRequest();
			ReadResponse();
		}

		protected override void WriteRequest()
		{
			BeginRequest();
			string name = _template.Name;
			WriteDynamic(1, 0, name, "create proc " + name + " as " + CommandText);
			WriteDynamic(2, GetParameterCount() == 0 ? 0 : 1, name, "");
			WriteParameters();
			WriteDynamic(4, 0, name, "");
		}

		private void WriteDynamic(int type, int status, string name, string statement)
		{
			byte[] id = Writer.Encoding.GetBytes(name);
			byte[] text = Writer.Encoding.GetBytes(statement);
			Writer.WriteByte(ProtocolConstants.TokenDynamic);
			Writer.WriteInt16(1 + 1 + 1 + id.Length + 2 + text.Length);
			Writer.WriteByte(type);
			Writer.WriteByte(status);
			Writer.WriteByte(id.Length);
			Writer.WriteBytes(id);
			Writer.WriteInt16(text.Length);
			Writer.WriteBytes(text);
		}
	}
}
