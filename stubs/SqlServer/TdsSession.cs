// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// One client connection: reads TDS messages (PRELOGIN, LOGIN7, SQL batch, RPC, transaction
// manager requests), runs them through a SqlEngine and sends the replies in packets.
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace Stubs.SqlServer
{
	sealed class TdsSession : IStandInSession
	{
		const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, BulkLoad = 0x07, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;

		readonly SqlServerStandIn server;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly SqlEngine engine;
		int packetSize = 4096;
		uint version;

		public TdsSession(SqlServerStandIn server, TcpClient client, string dataFolder)
		{
			this.server = server;
			this.client = client;
			stream = client.GetStream();
			engine = new SqlEngine(dataFolder);
			engine.Cancelled = AttentionArrived;
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while ((message = Read(out type)) != null)
				{
					if (type == PreLogin && version == 0)
						Send(PreLoginReply());
					else if (type == Login7 && version == 0)
					{
						if (!Login(message))
							break;
					}
					else if (version == 0)
						break;
					else if (type == Attention)
						Send(AttentionAcknowledged());
					else
						Send(Execute(type, message));
				}
			}
			catch (Exception)
			{
				// A connection that breaks or sends what cannot be read is closed; the server goes on.
			}
			finally
			{
				Dispose();
			}
		}

		// One message: the payloads of its packets, up to the one marked end of message.
		byte[] Read(out byte type)
		{
			var message = new MemoryStream();
			type = 0;
			while (true)
			{
				byte[] header = StandInListener.ReadExactly(stream, 8);
				if (header == null)
					return null;
				type = header[0];
				byte[] payload = StandInListener.ReadExactly(stream, ((header[2] << 8) | header[3]) - 8);
				if (payload == null)
					return null;
				message.Write(payload, 0, payload.Length);
				if ((header[1] & 1) != 0)
					return message.ToArray();
			}
		}

		void Send(byte[] data)
		{
			int chunk = packetSize - 8;
			byte packet = 1;
			for (int at = 0; at == 0 || at < data.Length; at += chunk)
			{
				int len = Math.Min(chunk, data.Length - at);
				var buffer = new byte[len + 8];
				buffer[0] = Reply;
				buffer[1] = (byte)(at + len >= data.Length ? 1 : 0);
				buffer[2] = (byte)((len + 8) >> 8);
				buffer[3] = (byte)(len + 8);
				buffer[5] = 51;
				buffer[6] = packet++;
				Buffer.BlockCopy(data, at, buffer, 8, len);
				stream.Write(buffer, 0, buffer.Length);
			}
		}

		// Server version 11.0, encryption not supported (the client then logs in in clear).
		static byte[] PreLoginReply()
		{
			byte[] version = { 11, 0, 0x0B, 0xB8, 0, 0 };
			byte[][] options = { version, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			var w = new MemoryStream();
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				w.WriteByte((byte)i);
				w.WriteByte((byte)(offset >> 8));
				w.WriteByte((byte)offset);
				w.WriteByte(0);
				w.WriteByte((byte)options[i].Length);
				offset += options[i].Length;
			}
			w.WriteByte(0xFF);
			foreach (byte[] o in options)
				w.Write(o, 0, o.Length);
			return w.ToArray();
		}

		// LOGIN7: the user, password and database; replies LOGINACK or the login-failed error.
		bool Login(byte[] m)
		{
			var r = new TdsReader(m);
			uint requested = BitConverter.ToUInt32(m, 4);
			version = requested >= 0x74000004 ? 0x74000004u : requested >= 0x72090002 ? 0x72090002u : requested >= 0x71000000 ? 0x71000001u : 0x70000000u;
			int size = BitConverter.ToInt32(m, 8);
			string user = r.ReadUnicodeAt(40);
			int passwordOffset = BitConverter.ToUInt16(m, 44), passwordLength = BitConverter.ToUInt16(m, 46);
			var password = new byte[passwordLength * 2];
			for (int i = 0; i < password.Length; i++)
			{
				byte b = (byte)(m[passwordOffset + i] ^ 0xA5);
				password[i] = (byte)((b >> 4) | (b << 4));
			}
			string database = r.ReadUnicodeAt(68);
			var response = new TdsResponse(version >= 0x72000000);
			try
			{
				if (!server.CheckLogin(user, Encoding.Unicode.GetString(password)))
					throw SqlEngine.Fail(18456, "Login failed for user '" + user + "'.");
				engine.Use(database.Length > 0 ? database : "master", response);
			}
			catch (Exception ex)
			{
				response.Error(ex.Data.Contains("Number") ? (int)ex.Data["Number"] : 4060, 14, ex.Message);
				response.ErrorDone(false);
				response.Finish();
				Send(response.ToArray());
				return false;
			}
			response.EnvChange(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0]);
			response.EnvChange(2, "us_english", "");
			response.LoginAck(version);
			if (size >= 512 && size <= 32767)
			{
				response.EnvChange(4, size.ToString(), packetSize.ToString());
				packetSize = size;
			}
			response.StatementDone(0, -1, false);
			response.Finish();
			Send(response.ToArray());
			return true;
		}

		byte[] Execute(byte type, byte[] m)
		{
			var r = new TdsReader(m);
			var response = new TdsResponse(version >= 0x72000000);
			if (response.Tds72 && (type == SqlBatch || type == Rpc || type == TransactionManager))
				r.Position = r.ReadInt32();
			try
			{
				if (type == SqlBatch)
					engine.RunBatch(r.ReadUnicode((m.Length - r.Position) / 2), response);
				else if (type == Rpc)
					RunRpc(r, response);
				else if (type == TransactionManager)
					RunTransactionRequest(r, response);
				else if (type == BulkLoad)
					RunBulkLoad(r, m, response);
				else
					throw SqlEngine.Fail(50000, "TDS message type 0x" + type.ToString("X2") + " is not supported.");
			}
			catch (Exception ex) when (ex.Data.Contains("Attention"))
			{
				return AttentionAcknowledged();
			}
			catch (Exception ex)
			{
				Error(ex, response, type == Rpc);
			}
			response.Finish();
			return response.ToArray();
		}

		// A failed request (or RPC of a batch) ends with the ERROR token and its DONE.
		static void Error(Exception ex, TdsResponse response, bool procedure)
		{
			int number = ex.Data.Contains("Number") ? (int)ex.Data["Number"] : Number(ex);
			response.ProcedureDepth = 0;
			response.Error(number, 16, ex is SqliteException ? ex.Message.Substring(ex.Message.IndexOf('\n') + 1) : ex.Message);
			response.ErrorDone(procedure);
		}

		// The SQL Server error numbers for the SQLite errors a client may look for.
		static int Number(Exception ex)
		{
			string message = ex.Message;
			if (!(ex is SqliteException))
				return 50000;
			if (message.Contains("UNIQUE constraint") || message.Contains("PRIMARY KEY"))
				return 2627;
			if (message.Contains("no such table"))
				return 208;
			if (message.Contains("no such column"))
				return 207;
			if (message.Contains("syntax error"))
				return 102;
			if (message.Contains("constraint"))
				return 547;
			return 50000;
		}

		// RPC: the procedure (by name, or 10 = sp_executesql) and its parameters; a batch of RPCs
		// has a separator byte (0x80, or 0xFF) between them.
		void RunRpc(TdsReader r, TdsResponse response)
		{
			while (true)
			{
				RunOneRpc(r, response);
				if (r.AtEnd)
					break;
				r.ReadByte();
			}
		}

		void RunOneRpc(TdsReader r, TdsResponse response)
		{
			int nameLength = r.ReadUInt16();
			string name;
			if (nameLength == 0xFFFF)
			{
				int id = r.ReadUInt16();
				if (id != 10)
					throw SqlEngine.Fail(50000, "RPC procedure id " + id + " is not supported.");
				name = "sp_executesql";
			}
			else
				name = r.ReadUnicode(nameLength);
			r.ReadUInt16();
			var parameters = new List<RpcParameter>();
			while (!r.AtEnd && !IsRpcSeparator(r))
			{
				var p = new RpcParameter();
				p.Name = r.ReadBVarChar();
				p.Output = (r.ReadByte() & 1) != 0;
				p.Value = TdsColumn.ReadParameter(r, out p.Declared);
				parameters.Add(p);
			}
			response.RpcInBatch = response.RpcInBatch || !r.AtEnd;
			// A failed RPC ends with its error, and the batch goes on with the next one.
			try
			{
				engine.RunRpc(name, parameters, response);
			}
			catch (Exception ex) when (!ex.Data.Contains("Attention"))
			{
				Error(ex, response, true);
			}
		}

		static bool IsRpcSeparator(TdsReader r)
		{
			byte next = r.ReadByte();
			r.Position--;
			return next == 0x80 || next == 0xFF;
		}

		// An attention message (the client cancels its request) that came while a statement waits.
		bool AttentionArrived()
		{
			if (client.Available < 8)
				return false;
			byte[] header = StandInListener.ReadExactly(stream, 8);
			return header != null && header[0] == Attention;
		}

		// The reply to an attention: DONE with its attention flag.
		byte[] AttentionAcknowledged()
		{
			var response = new TdsResponse(version >= 0x72000000);
			response.AttentionDone();
			response.Finish();
			return response.ToArray();
		}

		// Bulk load data after INSERT BULK: COLMETADATA, ROW tokens, DONE. Each value is read as an
		// RPC parameter value of its column's TYPE_INFO (the same bytes in both).
		void RunBulkLoad(TdsReader r, byte[] m, TdsResponse response)
		{
			var names = new List<string>();
			var types = new List<byte[]>();
			var rows = new List<object[]>();
			while (!r.AtEnd)
			{
				byte token = r.ReadByte();
				if (token == 0x81)
				{
					int count = r.ReadUInt16();
					for (int i = 0; i < count; i++)
					{
						r.ReadBytes(response.Tds72 ? 4 : 2);
						r.ReadUInt16();
						int start = r.Position;
						SkipTypeInfo(r);
						types.Add(m.Skip(start).Take(r.Position - start).ToArray());
						names.Add(r.ReadBVarChar());
					}
				}
				else if (token == 0xD1)
				{
					var row = new object[types.Count];
					for (int i = 0; i < types.Count; i++)
					{
						var value = new TdsReader(types[i].Concat(m.Skip(r.Position)).ToArray());
						string declared;
						row[i] = TdsColumn.ReadParameter(value, out declared);
						r.Position += value.Position - types[i].Length;
					}
					rows.Add(row);
				}
				else
					break;
			}
			engine.BulkInsert(names, rows, response);
		}

		// Steps over a TYPE_INFO of the fixed, numeric, character and binary types.
		static void SkipTypeInfo(TdsReader r)
		{
			byte t = r.ReadByte();
			if (t == 0x26 || t == 0x68 || t == 0x6D || t == 0x6E || t == 0x6F || t == 0x24)
				r.ReadByte();
			else if (t == 0x6A || t == 0x6C)
				r.ReadBytes(3);
			else if (t == 0xE7 || t == 0xEF || t == 0xA7 || t == 0xAF)
				r.ReadBytes(7);
			else if (t == 0xA5 || t == 0xAD)
				r.ReadUInt16();
		}

		// Transaction manager request: 5 begin, 7 commit, 8 rollback.
		void RunTransactionRequest(TdsReader r, TdsResponse response)
		{
			int request = r.ReadUInt16();
			if (request == 5)
				engine.Begin(response);
			else if (request == 7)
				engine.Commit(response);
			else if (request == 8)
				engine.Rollback(response);
			else
				throw SqlEngine.Fail(50000, "Transaction manager request " + request + " is not supported.");
		}

		public void Dispose()
		{
			engine.Dispose();
			client.Close();
			server.Remove(this);
		}
	}
}
