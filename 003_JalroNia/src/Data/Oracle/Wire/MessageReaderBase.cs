/*
 * Holds a network channel and the packet reader and writer taken from it once at construction, so
 * subclasses read and write messages through the same objects.
 */
using MiviTra.Common;
namespace JalroNia.Oracle.Wire
{
	internal class MessageReaderBase
	{
		internal const string RevisionString = "$Revision:   1.13.6.0  $";
		protected NetworkChannel Connection;
		protected PacketReader Reader;
		protected PacketWriter State;
		internal MessageReaderBase(NetworkChannel channel)
		{
			this.Connection = channel;
			this.Reader = this.Connection.GetReader();
			this.State = this.Connection.GetWriter();
		}
	}
}
