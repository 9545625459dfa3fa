/*
 * Message with code 67 whose body is a fixed series of compact integers and bytes. The reply is a
 * 16-bit count of 32-bit values, and all of them are discarded.
 */
namespace JalroNia.Oracle.Wire
{
internal sealed class SessionSetupRequest : ProtocolMessage
{
	internal const string RevisionTag7 = "$Revision:   1.1.6.0  $";

	internal SessionSetupRequest() : base(67){}
	/// <summary>
	/// The layout is fixed, so any change to this sequence changes what the server receives.
	/// </summary>
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteCompactUInt32(0);
		writer.WriteCompactUInt32(3);
		writer.WriteByte(1);
		writer.WriteCompactUInt32(3);
		writer.WriteByte(0);
		writer.WriteCompactUInt32(0);
		writer.WriteByte(0);
		writer.WriteCompactUInt32(0u);
		writer.WriteByte(1);
		writer.WriteCompactUInt32(3u);
		writer.WriteByte(1);
		writer.WriteByte(0);
		writer.WriteCompactUInt32(0u);
		writer.WriteByte(0);
		writer.WriteByte(0);
		writer.WriteCompactUInt32(0u);
		writer.WriteByte(0);
		writer.WriteCompactUInt32(7u);
		writer.WriteCompactUInt32(0u);
		writer.WriteCompactUInt32(0u);
	}
	internal override void ReadBody(PacketReader reader)
	{
		int count = reader.ReadInt16();
		for (int index = 0; index < count; index++)
			reader.ReadInt32();
	}
	
} // end of class SessionSetupRequest
}
