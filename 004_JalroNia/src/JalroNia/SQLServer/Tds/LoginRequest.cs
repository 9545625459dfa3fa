using MiviTra.Common;
using JalroNia.SQLServer;
using JalroNia.SQLServer.Tds;

#pragma warning disable 1591

namespace JalroNia.SQLServer.Tds
{
	// Login exchange with the server.
	internal partial class LoginRequest : TdsRequest
	{
		internal const string RevisionTag9 = "$Revision:   1.19.4.0  $";

        private const int MaxValueLength = 0x7fff;

        private static string cachedHostName = string.Empty;
        private static string cachedAppName = string.Empty;
        private static string cachedLibraryName = string.Empty;

		private static byte[] clientAddress = new byte[ 6 ];
		private string hostName; // Client Host name
		private string appName; // App name
		private string userName;
		private string password;
		private string serverName;
		private string libraryName; // Client TDS library
		private byte[] sspiData;
		private string language;
		private string databaseName;
		private byte[] clientId; // unique client identifier

        private int dataOffset;

        private bool integratedSecurity;
        private string attachFileName;
        private string changePassword;

		private void WriteOffset( string str )
		{
			packetWriter.WriteShort( dataOffset );
			int len = str.Length;
			packetWriter.WriteShort( len );
			dataOffset += len * 2;
		}

		private void WriteOffset( byte[] data )
		{
			packetWriter.WriteShort( dataOffset );
			int len = (data == null) ? 0 : data.Length;
			packetWriter.WriteShort( len );
			dataOffset += len;
		}

		internal override bool HandleToken( byte token )
		{
			switch( token )
			{
				case 173: // LOGINACK
				{
					int packetLen = packetReader.ReadUInt16();
					packetReader.SkipByte();
					packetReader.ReadTdsVersion();
					packetReader.ReadShortString(); // skip name

					// get output values
					int t1 = packetReader.ReadByte();
					int t2 = packetReader.ReadByte();
					int t3 = packetReader.ReadUInt16();
					notifier.SetServerVersion(t1, t2, t3);
				}
				break;
         
				case 237: // SSPI
				{
					int length = packetReader.ReadUInt16();
					sspiData = new byte[ length ];
					packetReader.ReadBytes( sspiData, 0, length );
				}
				break;

				default:
					base.HandleToken( token );
					break;
			}
			
			return true;
		}

		private static byte[] EncodePassword( string str )
		{
			if ( str == null )
				return null;
			
			char char16;
            byte char8;
			int length = str.Length;
			byte[] data = new byte[ length*2 ];

			for ( int i = 0; i < length; i++ )
			{
				char16 = str[i];
				char8 = (byte) char16; // low

				data[i*2]  = (byte) ((((char8 << 4) | (char8 >> 4)) & 0x0ff) ^ 0xa5);
				char8		= (byte)(char16 >> 8); // high
				data[i*2+1] = (byte) ((((char8 << 4) | (char8 >> 4)) & 0x0ff) ^ 0xa5);
			}
			return data;
		}
		
		protected override void SendRequest( SQLServerCommand cmd )
		{
			WriteHeader();
			packetWriter.EndMessage(); 				// Finish packet
            connection.SetReceiveTimeout( this.receiveTimeout );
			packetReader.Send();					// Send message
		}
	}
}
