/*
 * Tracks packet counters for a pooled connection on top of the base connection statistics. It
 * keeps running totals of partial packet shifts and their bytes, and high-water marks for reply
 * size and reply packet chain length. AddStatistics publishes these four values after the base
 * entries, and ResetStatistics zeroes them after the base reset.
 */
using System.Collections;
using MiviTra.Common;
namespace JalroNia.Oracle
{
	internal sealed class PacketStatistics : ConnectionStatistics
	{
		private long partialPacketShifts;
		private long partialPacketShiftBytes;
		private long maxReplyBytes;
		private long maxReplyPacketChainCount;
		internal void RecordPartialPacketShift()
		{
			this.partialPacketShifts += 1L;
		}
		internal void AddPartialPacketBytes(int bytes)
		{
			this.partialPacketShiftBytes += (long)bytes;
		}
		internal void TrackMaxReplyBytes(int bytes)
		{
			// Keeps only the largest value seen since the last reset. For example, 800 arriving
			// after 1200 leaves 1200.
			if ((long)bytes > this.maxReplyBytes)
			{
				this.maxReplyBytes = (long)bytes;
			}
		}
		internal void TrackMaxReplyPacketChainCount(int chainCount)
		{
			if ((long)chainCount > this.maxReplyPacketChainCount)
			{
				this.maxReplyPacketChainCount = (long)chainCount;
			}
		}
		internal override void AddStatistics(PooledConnection connection, Hashtable statistics)
		{
			base.AddStatistics(connection, statistics);
			statistics.Add("PartialPacketShifts", this.partialPacketShifts);
			statistics.Add("PartialPacketShiftBytes", this.partialPacketShiftBytes);
			statistics.Add("MaxReplyBytes", this.maxReplyBytes);
			statistics.Add("MaxReplyPacketChainCount", this.maxReplyPacketChainCount);
		}
		internal override void ResetStatistics()
		{
			base.ResetStatistics();
			this.partialPacketShifts = 0L;
			this.partialPacketShiftBytes = 0L;
			this.maxReplyBytes = 0L;
			this.maxReplyPacketChainCount = 0L;
		}
	}
}
