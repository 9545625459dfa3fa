/*
 * Message with code 107 that sends two caller values and a constant 1. It expects an acknowledge
 * result and reads no body.
 */
namespace JalroNia.Oracle.Wire
{
internal sealed class TransactionControlRequest : ProtocolMessage
{
	private int firstArgument;
	private int secondArgument;

	internal TransactionControlRequest(int first, int second) : base(107)
	{
		// Replaces the result type with Acknowledge, which ties this request's reply to that kind.
		resultType = WireResult.Acknowledge;
		this.firstArgument = first;
		this.secondArgument = second;
	}
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteCompactInt32(this.firstArgument);
		writer.WriteCompactInt32(this.secondArgument);
		writer.WriteCompactInt32(1);
	}
	internal override void ReadBody(PacketReader reader) {}
	
} // end of class TransactionControlRequest
}
