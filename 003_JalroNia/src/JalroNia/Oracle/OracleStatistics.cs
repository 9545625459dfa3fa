/*
 * Keeps Oracle-specific reply and packet counters on top of the shared CommonStatistics counters.
 * The Increment and Add methods grow running totals, while the Update methods keep only the
 * largest value seen. LoadHashTable copies every counter into a table under fixed keys, and Reset
 * returns them all to zero along with the base state.
 */
using System.Collections;
using JalroNia.Oracle.Wire;
using MiviTra.Parser;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class OracleStatistics :  CommonStatistics
	{
		internal void IncrementPartialPacketShifts()
		{
			m_partialPacketShifts++;
		}

		internal void AddPartialPacketShiftBytes( int bytesShifted )
		{
			m_partialPacketShiftBytes += bytesShifted;
		}

		internal void IncrementReplyCount()
		{
			m_replyCount++;
		}

		internal void UpdateMaxReplyBytes( int replyBytes )
		{
			// Running maximum: reporting 512 and then 300 leaves 512, and a value of zero or below
			// never replaces the zero left by Reset.
			if (replyBytes > m_maxReplyBytes)
			{
                m_maxReplyBytes = replyBytes;
			}
		}

		internal void UpdateMaxPacketChainCount( int chainCount )
		{
			if (chainCount > m_maxReplyPacketChainCount)
			{
                m_maxReplyPacketChainCount = chainCount;
			}
		}

        internal override void LoadHashTable( Hashtable table )
		{
			base.LoadHashTable( table );
			// Base entries go in first, and Hashtable.Add throws if any of these keys is already
			// in the table.
			table.Add( "PartialPacketShifts", m_partialPacketShifts );
			table.Add( "PartialPacketShiftBytes", m_partialPacketShiftBytes );
			table.Add( "ReplyCount", m_replyCount );
			table.Add( "MaxReplyBytes", m_maxReplyBytes );
			table.Add( "MaxReplyPacketChainCount", m_maxReplyPacketChainCount );
		}

		internal override void Reset()
		{
			base.Reset();
			m_partialPacketShifts = 0;
			m_partialPacketShiftBytes = 0;
			m_replyCount = 0;
			m_maxReplyBytes = 0;
			m_maxReplyPacketChainCount = 0;
		}

		private long	m_partialPacketShifts;
		private long	m_partialPacketShiftBytes;
		private long	m_replyCount;
		private long	m_maxReplyBytes;
		private long    m_maxReplyPacketChainCount;
	}
}
