/*
 * Holds a version number and server text that ReadFrom takes from a PacketReader, exposed through
 * two getters.
 */
namespace JalroNia.Oracle.Wire
{
	using global::System;
	using global::JalroNia.Oracle;
	using global::JalroNia.Oracle.Wire;


	internal class ServerInfo : TtcDataMessage
	{
		internal const string RevisionTag = "$Revision:   1.1.6.0  $";
		private int version;
		private string serverText = string.Empty;
		internal ServerInfo() : base(WireResult.const_16)
		{
		}
		internal string GetServerText()
		{
			return this.serverText;
		}
		internal int GetVersion()
		{
			return this.version;
		}
		internal override void ReadFrom(PacketReader reader)
		{
			this.version = reader.ReadInt16();
			int textLength = reader.ReadInt16();
			reader.ReadInt16();
			// A zero or negative length skips the string read, so serverText stays empty rather
			// than null.
			if (textLength > 0)
			{
				this.serverText = reader.ReadString(textLength);
			}
		}
	}
}
