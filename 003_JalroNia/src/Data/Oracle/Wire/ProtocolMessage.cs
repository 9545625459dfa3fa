/*
 * Base for messages built on TtcDataMessage that carry a one-byte MessageId; DefaultMessage is one
 * shared instance with id 9.
 */
namespace JalroNia.Oracle.Wire
{
	internal class ProtocolMessage : TtcDataMessage
	{
		internal const string RevisionTag = "$Revision:   1.7.6.0  $";

		internal byte MessageId;

		internal static ProtocolMessage DefaultMessage = new ProtocolMessage(9);

		internal ProtocolMessage(byte messageId) : base(MessageType.const_2)
		{
			this.MessageId = messageId;
		}
	}
}
