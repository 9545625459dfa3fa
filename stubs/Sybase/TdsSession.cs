// Stand-in for a Sybase server: one client connection. Reads the login record and then the
// client's messages (language commands, dynamic SQL, logout); attention packets stop the running
// command and are acknowledged with a DONE carrying the attention bit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Sybase
{
	sealed class TdsSession : IStandInSession
	{
		readonly SybaseStandIn server;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly SqlSession sql;
		readonly BlockingCollection<byte[]> messages = new BlockingCollection<byte[]>();
		readonly BlockingCollection<int> types = new BlockingCollection<int>();
		readonly Encoding latin1 = Encoding.GetEncoding(28591);
		readonly Encoding utf8 = new UTF8Encoding(false);
		int attentionsPending;
		int attentionsAnswered;

		public TdsSession(SybaseStandIn server, TcpClient client, string dataFolder)
		{
			this.server = server;
			this.client = client;
			stream = client.GetStream();
			sql = new SqlSession(dataFolder, this);
		}

		// The client takes ROWFMT2 and sends PARAMFMT2 (wide tables).
		public bool Wide;

		// Set while an attention waits to be answered; the running command checks it.
		public bool Cancelled
		{
			get { return Volatile.Read(ref attentionsPending) > Volatile.Read(ref attentionsAnswered); }
		}

		public void Run()
		{
			var reading = new Thread(ReadMessages);
			reading.IsBackground = true;
			reading.Start();
			try
			{
				byte[] login = messages.Take();
				types.Take();
				if (!Login(login))
					return;
				foreach (byte[] message in messages.GetConsumingEnumerable())
				{
					int type = types.Take();
					if (message == null)
					{
						// An attention that arrived when no command ran.
						if (Volatile.Read(ref attentionsAnswered) < Volatile.Read(ref attentionsPending))
						{
							var ack = new TdsResponse(utf8) { TransactionState = sql.TransactionState };
							ack.Done(0xFD, TdsResponse.DoneAttention, 0);
							Interlocked.Increment(ref attentionsAnswered);
							ack.Send(stream, 512);
						}
						continue;
					}
					if (type == 7)
					{
						// A bulk message: the rows of the pending "insert bulk".
						var bulk = new TdsResponse(utf8);
						sql.BulkRows(new TdsReader(message, utf8), bulk);
						bulk.Send(stream, 512);
						continue;
					}
					if (!Request(message))
						break;
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			finally
			{
				Dispose();
				server.Remove(this);
			}
		}

		// Reads packets and puts each whole message in the queue; an attention packet is queued
		// as null.
		void ReadMessages()
		{
			try
			{
				var body = new MemoryStream();
				while (true)
				{
					byte[] header = StandInListener.ReadExactly(stream, 8);
					if (header == null)
						break;
					int size = (header[2] << 8) | header[3];
					byte[] data = StandInListener.ReadExactly(stream, size - 8);
					if (data == null)
						break;
					if (header[0] == 6)
					{
						Interlocked.Increment(ref attentionsPending);
						types.Add(6);
						messages.Add(null);
						continue;
					}
					body.Write(data, 0, data.Length);
					if ((header[1] & 1) != 0)
					{
						types.Add(header[0]);
						messages.Add(body.ToArray());
						body = new MemoryStream();
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			messages.CompleteAdding();
		}

		// The login record: host, user, password, ...; answered with the environment, LOGINACK,
		// the capabilities and DONE, or with message 4002 and a refused LOGINACK.
		bool Login(byte[] message)
		{
			var r = new TdsReader(message, latin1);
			r.Field(30);
			string user = r.Field(30);
			string password = r.Field(30);
			var response = new TdsResponse(utf8);
			if (!server.CheckLogin(user, password))
			{
				response.Message(4002, 14, "Login failed.", null, 0);
				response.LoginAck(false);
				response.Done(0xFD, TdsResponse.DoneError, 0);
				response.Send(stream, 512);
				return false;
			}
			// The CAPABILITY token ends the message: the client's request bitmap tells whether it
			// takes wide formats (bit 59).
			int capability = message.Length - 35;
			Wide = capability > 0 && message[capability] == 0xE2 && (message[capability + 5 + 13 - 59 / 8] & (1 << (59 % 8))) != 0;
			sql.Use("master", null);
			response.EnvChange(1, "master", "");
			response.EnvChange(3, "utf8", "iso_1");
			response.EnvChange(4, "512", "512");
			response.LoginAck(true);
			response.Capability(Wide);
			response.Done(0xFD, 0, 0);
			response.Send(stream, 512);
			return true;
		}

		// One client message; false after a logout.
		bool Request(byte[] message)
		{
			var r = new TdsReader(message, utf8);
			var response = new TdsResponse(utf8);
			bool logout = false;
			var dynamics = new List<Action>();
			while (!r.AtEnd)
			{
				int token = r.Byte();
				if (token == 0x21)
				{
					int length = r.Int32();
					int status = r.Byte();
					string text = r.String(length - 1);
					List<TdsColumn> formats;
					object[] values;
					ReadParameters(r, status, out formats, out values);
					sql.RunBatch(text, formats, values, response);
				}
				else if (token == 0xE7)
				{
					ReadDynamic(r, response);
				}
				else if (token == 0x71)
				{
					r.Byte();
					response.Done(0xFD, 0, 0);
					logout = true;
				}
				else
				{
					// Tokens the stand-in has no use for carry a two-byte length.
					r.Position += r.Int16();
				}
			}
			if (Cancelled)
			{
				response.Done(0xFD, TdsResponse.DoneAttention, 0);
				Interlocked.Increment(ref attentionsAnswered);
			}
			response.Send(stream, 512);
			return !logout;
		}

		readonly Dictionary<string, string> prepared = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		// DYNAMIC: prepare (0x01) keeps "create proc NAME as SQL", execute (0x02) runs it with the
		// parameters that follow, deallocate (0x04) forgets it.
		void ReadDynamic(TdsReader r, TdsResponse response)
		{
			r.Int16();
			int type = r.Byte();
			int status = r.Byte();
			string id = r.String(r.Byte());
			string statement = r.String(r.Int16());
			switch (type)
			{
				case 0x01:
					int at = statement.IndexOf(" as ", StringComparison.OrdinalIgnoreCase);
					prepared[id] = statement.Substring(at + 4);
					response.DynamicAck(id);
					response.Done(0xFD, 0, 0);
					break;
				case 0x02:
					List<TdsColumn> formats;
					object[] values;
					ReadParameters(r, status, out formats, out values);
					string text;
					if (!prepared.TryGetValue(id, out text))
					{
						response.Message(3805, 16, "The dynamic statement " + id + " was not prepared.", null, 0);
						response.Done(0xFD, TdsResponse.DoneError, 0);
						break;
					}
					// The parameters of a dynamic statement have no names: each '?' is the next one.
					if (formats.Count > 0 && formats[0].Name.Length == 0)
					{
						for (int i = 0; i < formats.Count; i++)
							formats[i].Name = "@P" + (i + 1);
						int marker = 0;
						text = System.Text.RegularExpressions.Regex.Replace(text, @"'[^']*'|\?", m => m.Value == "?" ? "@P" + (++marker) : m.Value);
					}
					sql.RunBatch(text, formats, values, response);
					break;
				case 0x04:
					prepared.Remove(id);
					response.DynamicAck(id);
					response.Done(0xFD, 0, 0);
					break;
			}
		}

		static void ReadParameters(TdsReader r, int status, out List<TdsColumn> formats, out object[] values)
		{
			formats = new List<TdsColumn>();
			values = new object[0];
			if ((status & 1) == 0 || r.AtEnd)
				return;
			int token = r.Byte();
			if (token != 0xEC && token != 0x20)
				throw new InvalidDataException("PARAMFMT expected, token " + token);
			bool wide = token == 0x20;
			if (wide)
				r.Int32();
			else
				r.Int16();
			int count = r.Int16();
			for (int i = 0; i < count; i++)
				formats.Add(TdsColumn.ReadFormat(r, wide));
			if (r.Byte() != 0xD7)
				throw new InvalidDataException("PARAMS expected");
			values = new object[count];
			for (int i = 0; i < count; i++)
				values[i] = formats[i].ReadValue(r);
		}

		public void Dispose()
		{
			sql.Dispose();
			client.Close();
		}
	}
}
