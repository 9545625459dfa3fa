using System;
using System.Net.Sockets;
using Database.Common;
using Sybase.Client;

namespace JalroNia.Sybase.TdsSecurity
{
	internal class TdsBuffer
	{
		internal byte statusByte;

		internal int Length
		{
			// The serialized form is the payload followed by one status byte, so the default is 32
			// + 1 = 33 bytes.
			get { return payload.Length + 1;}
		}
		
		internal byte[] payload = new byte[32];
	}

	internal class TdsPacket
	{
		internal byte packetType;
		internal TdsBuffer header;
		private byte[] _bytes;

		internal TdsPacket()
		{
			this.header = new TdsBuffer();
		}

		internal byte[] Bytes
		{
			get
			{
				// The byte image is built once and cached; later changes to the header are not
				// reflected.
				if (_bytes == null)
				{
					_bytes = new byte[header.Length];
					Array.Copy(header.payload, 0, _bytes, 0, header.payload.Length);
					_bytes[_bytes.Length - 1] = header.statusByte;
				}
				return _bytes;
			}
		}
	}

	internal class TdsDynamicRequest : TdsSession
	{
		internal const string DynamicRevision = "$Revision:   1.24.3.0  $";

		private RequestPhase _phase;
		private string _cursorName;
		private bool _isPrepared;
		private int _cursorId;
		private int _fetchSize;

		internal TdsDynamicRequest( TdsConnection transport ) : base( transport, 15 )
		{
			_cursorName = null;
			_cursorId = -1;
			_fetchSize = 20;
			_isPrepared = false;
		}

		internal override void Run()
		{
			// The statement is prepared and executed, and then draining is requested without
			// reading its response here; _isPrepared is set only after the prepare response was
			// read without error.
			_phase = RequestPhase.Initialize;
			SendRequest();
			ReadResponse();
			_isPrepared = true;
			_phase = RequestPhase.Execute;
			SendRequest();
			ReadResponse();
			_phase = RequestPhase.Drain;
			SendRequest();
		}

		internal override bool ReadRowset()
		{
			// When the current rowset ends, another drain request is sent and reading continues
			// with the next rowset.
			if (base.ReadRowset())
			{
				return true;
			}
			_phase = RequestPhase.Drain;
			SendRequest();
			return base.ReadRowset();
		}

		internal override void Finish()
		{
			// Close is sent only for a prepared statement; otherwise Finish does nothing,
			// including skipping the base release.
			if (!_isPrepared)
			{
				return;
			}
			_phase = RequestPhase.Close;
			SendRequest();
			ReadResponse();
			_isPrepared = false;
			base.Finish();
		}

		internal override bool ReadRowToken( byte token )
		{
			int size;
			switch ( token )
			{
				case 131:
					size = Reader.ReadUInt16();
					_cursorId = Reader.ReadInt32();
					Reader.ReadByteDirect();
					Reader.ReadUInt16();
					// Size 11 means an extra 4-byte field follows, which is skipped.
					if (size == 11)
					{
						Reader.ReadInt32();
					}
					break;
				
				default:
					return base.ReadRowToken( token );
			}
			return true;
		}

		private static int _defaultFetchLimit = 1000;

		private enum RequestPhase
		{
			Initialize = 0,
			Execute = 1,
			Drain = 2,
			Close = 3
		}
	}
}
