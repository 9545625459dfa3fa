/*
 * Encodes a statement's parameters into the request and decodes the descriptors and values in its
 * reply. On the way out, BuildBatchPackage or WriteBatchPackage writes the parameter descriptor
 * (groups of at most 84 three-byte entries) while setting each parameter's ValueInternal and
 * Handler and listing large-object parameters in ParameterIndexes; WriteParameterValues then
 * writes the values. On the way in, ReadResultData splits a descriptor into blocks that become
 * DrdaEncodings or column types, ReadOutputValues reads output values against DrdaEncodings, and
 * ReadColumnDescriptors builds ColumnDescriptors. The return-value parameter is left out of every
 * pass, so descriptor entry n reaches Parameters through DescribedParameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using Database.Common;
using MiviTra.Utility;
using JalroNia.DB2;
namespace JalroNia.DB2.DRDA
{
	internal partial class DrdaRequest : ReplyProcessor
	{
		private const string RevisionId = "$Revision:   1.124.1.2  $";
		internal MiviTra.Utility.PagedTempBuffer ResultBuffer;
		internal Db2Parameter[] ColumnDescriptors;
		internal DB2Parameter[] Parameters;
		internal int DescribeCount;
		internal int SectionOffset;
		internal int ResultCode;
		/// <summary>
		/// Error kept for later; DrdaBatchCommand fills it while the reply is read and throws it
		/// afterwards.
		/// </summary>
		internal Exception PendingError;
		internal bool IsComplete;
		private int descriptorLength;
		private byte[] descriptorBuffer;
		private byte[] byteBuffer;
		private byte[] byteBuffer2;
		private char[] charBuffer;
		private bool isNullIndicator;
		/// <summary>
		/// Filled from block type 120 in ReadResultData, keyed by the group's first value;
		/// HasDescriptors turns the lookup in ReadDescriptorType on.
		/// </summary>
		internal Dictionary<int, int[]> DescriptorsById;
		internal bool HasDescriptors;
		internal int ColumnCount;
		/// <summary>
		/// One ErrorContext per section read by ReadSections, which sets ColumnCount to their
		/// number; one result set is later made per entry.
		/// </summary>
		internal List<ErrorContext> Sections;
		internal DrdaResultSet[] Rows;
		internal bool HasRows;
		/// <summary>
		/// Positions in Parameters of large-object parameters with a nonzero DataLength, in the
		/// order the descriptor builders met them; only the first ParameterIndexCount entries are
		/// valid.
		/// </summary>
		internal int[] ParameterIndexes;
		internal int ParameterIndexCount;
		internal ParamTypeInfo CurrentPackage;
		internal bool IsExecuting;
		/// <summary>
		/// One ParamTypeInfo per entry of an output descriptor, in parameter order without the
		/// return value, so an entry's index is also its count for DescribedParameter.
		/// </summary>
		internal List<ParamTypeInfo> DrdaEncodings;
		internal bool IsSuspended;
		internal bool IsDescribed;
		internal bool IsExecutePending;
		internal bool ConnectionReady;
		internal short ReturnCode;
		internal int RowCount;
		internal byte[] Token;
		internal int ExpectedLength;
		internal int ColumnIndex;
		internal bool IsLastBatch;
		internal int Position2;
		internal bool IsDrained;
		internal bool IsClosed2;
		/// <summary>
		/// Taken from the culture current when the request is created, not when the separator is
		/// used.
		/// </summary>
		internal string CurrencyDecimalSeparator = global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
		/// <summary>
		/// Weak, so the request does not keep its command alive; Command returns null once the
		/// command has been collected.
		/// </summary>
		private WeakReference commandReference = new WeakReference((object)null);
		internal bool HasInputParameters
		{
			get
			{
				// A single parameter that is the return value gives false, one ordinary parameter
				// gives true, and two or more give true even when one of them is the return value.
				return Parameters != null && (Parameters.Length > 1 || (Parameters.Length == 1 && DB2ParameterCollection.IndexOfReturnValue(Parameters) == -1));
			}
		}
		internal DB2Command Command
		{
			get
			{
				return (DB2Command)commandReference.Target;
			}
			set
			{
				// Setting null replaces the reference with a new one; any other value retargets
				// the existing reference.
				if (commandReference == null || value == null)
				{
					commandReference = new WeakReference((object)value);
				}
				else
				{
					commandReference.Target = (object)value;
				}
			}
		}
		internal DrdaRequest(ConnectionSession session, ErrorContext context)
			: base(session)
		{
			ParameterIndexes = new int[84];
			ParameterIndexCount = 0;
			Context = context;
			ConnectionReady = true;
			IsExecuting = false;
			RowCount = 0;
			DescribeCount = 0;
			SectionOffset = 0;
			ResultCode = 0;
			PendingError = null;
			PendingException = null;
		}
		/// <summary>
		/// Closes the context's query, then either clears all request state or only clears
		/// IsDrained, leaving the rest in place.
		/// </summary>
		internal void Finish(bool reset)
		{
			if (Context != null)
			{
				Context.CloseQuery();
			}
			if (reset)
			{
				ResetState();
			}
			else
			{
				IsDrained = false;
			}
		}
		/// <summary>
		/// Collections that exist are cleared in place and kept for reuse, while ParameterIndexes
		/// gets a fresh array of 84.
		/// </summary>
		internal override void ResetState()
		{
			base.ResetState();
			if (ResultBuffer != null)
			{
				ResultBuffer.Clear();
			}
			ColumnDescriptors = null;
			Parameters = null;
			DescribeCount = 0;
			SectionOffset = 0;
			ResultCode = 0;
			PendingError = null;
			IsComplete = false;
			if (DescriptorsById != null)
			{
				DescriptorsById.Clear();
			}
			HasDescriptors = false;
			ColumnCount = 0;
			Sections = null;
			Rows = null;
			HasRows = false;
			ParameterIndexes = new int[84];
			ParameterIndexCount = 0;
			CurrentPackage = null;
			IsExecuting = false;
			if (DrdaEncodings != null)
			{
				DrdaEncodings.Clear();
			}
			IsSuspended = false;
			IsDescribed = false;
			IsExecutePending = false;
			ConnectionReady = true;
			ReturnCode = 0;
			RowCount = 0;
			Token = null;
			ExpectedLength = 0;
			ColumnIndex = 0;
			IsLastBatch = false;
			IsDrained = false;
			Position2 = 0;
			ColumnCount = 0;
		}
		internal void BindParameter(DB2Parameter parameter, bool isBatch, bool isOutput)
		{
		}
		internal void BuildBatchPackage(bool isBatch, int rowIndex)
		{
			int count = Parameters.Length;
			int returnIndex = DB2ParameterCollection.IndexOfReturnValue(Parameters);
			int inGroup = 0;
			int position = 1;
			int groupStart = 0;
			// Sizing: 3 bytes per described parameter, a 3-byte header per group and a 6-byte
			// trailer. For 100 described parameters, fullGroups is 1 and partialGroups 1, giving
			// 300 + 3 + 3 + 6 = 312. The first group is 3 + 84 × 3 = 255 bytes, the second is 3 +
			// 16 × 3 = 51, and the trailer adds 6. For exactly 84, no second group opens, so the
			// size is 252 + 3 + 6 = 261.
			int described = count - ((returnIndex == -1) ? 0 : 1);
			int fullGroups = described / 84;
			int partialGroups = (described % 84 != 0 || described == 0) ? 1 : 0;
			descriptorLength = described * 3 + fullGroups * 3 + partialGroups * 3 + 6;
			// The array is reused and only ever grown; bytes past descriptorLength from earlier
			// calls are not sent.
			if (descriptorBuffer == null || descriptorBuffer.Length < descriptorLength)
			{
				descriptorBuffer = new byte[descriptorLength];
			}
			// Byte 0 is left for the first group's length, which is patched once the group closes.
			descriptorBuffer[position++] = 118;
			descriptorBuffer[position++] = 208;
			for (int index = 0; index < count; index++)
			{
				if (index == returnIndex)
				{
					continue;
				}
				// A full group is closed by writing its byte count at groupStart; the new group
				// reserves its own length byte, followed by a two-byte marker different from the
				// first group's.
				if (inGroup == 84)
				{
					descriptorBuffer[groupStart] = (byte)(position - groupStart);
					groupStart = position++;
					descriptorBuffer[position++] = 127;
					descriptorBuffer[position++] = 0;
					inGroup = 0;
				}
				DB2Parameter parameter = Parameters[index];
				if (parameter.Handler == null)
				{
					parameter.Handler = ValueHandler.GetHandlerForParameter(parameter);
				}
				// A negative rowIndex binds the scalar Value. Otherwise it binds element rowIndex
				// of the array-bound Value, or DBNull when ArrayBindStatus marks that row Null.
				if (rowIndex < 0)
				{
					parameter.ValueInternal = parameter.Value;
				}
				else
				{
					if (parameter.ArrayBindStatus != null && parameter.ArrayBindStatus[rowIndex] == DB2ParameterStatus.Null)
					{
						parameter.ValueInternal = DBNull.Value;
					}
					else
					{
						parameter.ValueInternal = ((Array)parameter.Value).GetValue(rowIndex);
					}
				}
				parameter.Handler.WriteParameter(parameter, this);
				switch (parameter.TypeInfo.DbType)
				{
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
				case DB2DbType.Blob:
				case DB2DbType.Xml:
					// Only large objects with a nonzero DataLength are listed; WriteInputData
					// sends each listed value as separate data after the descriptor.
					if (parameter.TypeInfo.DataLength != 0)
					{
						ParameterIndexes[ParameterIndexCount++] = DB2ParameterCollection.IndexOfParameter(Parameters, parameter);
					}
					break;
				}
				descriptorBuffer[position++] = (byte)(short)parameter.TypeInfo.Descriptor;
				// Variable-length types give a big-endian 2-byte length, so a length of 300 gives
				// 0x01 0x2C. Type0E and Type0F give length then scale, and every other type gives
				// scale then length.
				if (parameter.TypeInfo.IsVariableLength)
				{
					descriptorBuffer[position++] = (byte)((parameter.TypeInfo.Length & 0xFF00) >> 8);
					descriptorBuffer[position++] = (byte)((uint)parameter.TypeInfo.Length & 0xFFu);
				}
				else if (parameter.TypeInfo.Descriptor == DescriptorType.Type0E || parameter.TypeInfo.Descriptor == DescriptorType.Type0F)
				{
					descriptorBuffer[position++] = (byte)parameter.TypeInfo.Length;
					descriptorBuffer[position++] = (byte)parameter.TypeInfo.Scale;
				}
				else
				{
					descriptorBuffer[position++] = (byte)parameter.TypeInfo.Scale;
					descriptorBuffer[position++] = (byte)parameter.TypeInfo.Length;
				}
				inGroup++;
			}
			// Closes the last group; with no described parameters it is the empty group (3).
			descriptorBuffer[groupStart] = (byte)(position - groupStart);
			// Fixed 6-byte trailer, counted in the +6 of descriptorLength, so position now equals
			// descriptorLength.
			descriptorBuffer[position++] = 6;
			descriptorBuffer[position++] = 113;
			descriptorBuffer[position++] = 228;
			descriptorBuffer[position++] = 208;
			descriptorBuffer[position++] = 0;
			descriptorBuffer[position++] = 1;
			Binder.WriteBytesRange(descriptorBuffer, 0, descriptorLength);
		}
		/// <summary>
		/// Writes the same descriptor as BuildBatchPackage straight to the Binder. Group lengths
		/// come from the Binder's length placeholders instead of a precomputed size. Encoding and
		/// byte order are switched to EBCDIC big-endian for the writing and set back at the end.
		/// </summary>
		internal void WriteBatchPackage(bool isBatch, int rowIndex)
		{
			int count = Parameters.Length;
			int returnIndex = DB2ParameterCollection.IndexOfReturnValue(Parameters);
			int inGroup = 0;
			Encoding savedEncoding = Binder.Encoding;
			bool savedBigEndian = Binder.BigEndian;
			Binder.BigEndian = true;
			Binder.Encoding = Session.EbcdicEncoding;
			int groupStart = Binder.BeginLengthPlaceholder();
			Binder.WriteTruncatedByte(118);
			Binder.WriteTruncatedByte(208);
			for (int index = 0; index < count; index++)
			{
				if (index == returnIndex)
				{
					continue;
				}
				if (inGroup == 84)
				{
					Binder.EndLengthPlaceholder(groupStart);
					inGroup = 0;
					groupStart = Binder.BeginLengthPlaceholder();
					Binder.WriteTruncatedByte(127);
					Binder.WriteTruncatedByte(0);
				}
				DB2Parameter parameter = Parameters[index];
				if (parameter.Handler == null)
				{
					parameter.Handler = ValueHandler.GetHandlerForParameter(parameter);
				}
				if (rowIndex < 0)
				{
					parameter.ValueInternal = parameter.Value;
				}
				else
				{
					if (parameter.ArrayBindStatus != null && parameter.ArrayBindStatus[rowIndex] == DB2ParameterStatus.Null)
					{
						parameter.ValueInternal = DBNull.Value;
					}
					else
					{
						parameter.ValueInternal = ((Array)parameter.Value).GetValue(rowIndex);
					}
				}
				parameter.Handler.WriteParameter(parameter, this);
				switch (parameter.TypeInfo.DbType)
				{
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
				case DB2DbType.Blob:
				case DB2DbType.Xml:
					if (parameter.TypeInfo.DataLength != 0)
					{
						ParameterIndexes[ParameterIndexCount++] = DB2ParameterCollection.IndexOfParameter(Parameters, parameter);
					}
					break;
				}
				Binder.WriteTruncatedByte((byte)(short)parameter.TypeInfo.Descriptor);
				if (parameter.TypeInfo.IsVariableLength)
				{
					// Gives the same two bytes as the masked shifts in BuildBatchPackage.
					Binder.WriteUInt16BigEndian((ushort)parameter.TypeInfo.Length);
				}
				else if (parameter.TypeInfo.Descriptor == DescriptorType.Type0E || parameter.TypeInfo.Descriptor == DescriptorType.Type0F)
				{
					Binder.WriteTruncatedByte(parameter.TypeInfo.Length);
					Binder.WriteTruncatedByte(parameter.TypeInfo.Scale);
				}
				else
				{
					Binder.WriteTruncatedByte(parameter.TypeInfo.Scale);
					Binder.WriteTruncatedByte(parameter.TypeInfo.Length);
				}
				inGroup++;
			}
			if (inGroup > 0)
			{
				Binder.EndLengthPlaceholder(groupStart);
			}
			Binder.WriteTruncatedByte(6);
			Binder.WriteTruncatedByte(113);
			Binder.WriteTruncatedByte(228);
			Binder.WriteTruncatedByte(208);
			Binder.WriteTruncatedByte(0);
			Binder.WriteTruncatedByte(1);
			Binder.Encoding = savedEncoding;
			Binder.BigEndian = savedBigEndian;
		}
		/// <summary>
		/// Needs ValueInternal and Handler already set by BuildBatchPackage or WriteBatchPackage.
		/// After a leading 0 byte, each parameter other than the return value and null entries
		/// writes either 255 alone for a null value, or an indicator 0 and then its value through
		/// the handler. When CurrentPackage is set, that indicator is written only if its
		/// descriptor is odd. Encoding and byte order are restored in finally, even if a handler
		/// throws.
		/// </summary>
		internal void WriteParameterValues()
		{
			int count = Parameters.Length;
			int returnIndex = DB2ParameterCollection.IndexOfReturnValue(Parameters);
			Encoding savedEncoding = Binder.Encoding;
			Binder.Encoding = Session.ClientEncoding;
			bool savedBigEndian = Binder.BigEndian;
			Binder.BigEndian = false;
			try
			{
				Binder.WriteTruncatedByte(0);
				for (int index = 0; index < count; index++)
				{
					if (index == returnIndex)
					{
						continue;
					}
					DB2Parameter parameter = Parameters[index];
					if (parameter == null)
					{
						continue;
					}
					if (parameter.ValueInternal is DBNull || parameter.ValueInternal == null)
					{
						Binder.WriteTruncatedByte(byte.MaxValue);
						continue;
					}
					if (CurrentPackage != null)
					{
						if ((short)CurrentPackage.Descriptor % 2 != 0)
						{
							Binder.WriteTruncatedByte(0);
						}
					}
					else
					{
						Binder.WriteTruncatedByte(0);
					}
					parameter.Handler.ReadParameter(parameter, this);
				}
			}
			finally
			{
				Binder.Encoding = savedEncoding;
				Binder.BigEndian = savedBigEndian;
			}
		}
		/// <summary>
		/// Reads the server's report on a rejected descriptor and always ends by throwing. Each
		/// part is a length and code point pair whose 4-byte header is taken off both counts. Code
		/// point 16 lists 3-byte entries, each remembered with its offset and type. Code point 8490
		/// gives the offset the server flagged, and 4435 gives diagnostic text for the message.
		/// </summary>
		internal void ParseDataDescriptor(short length)
		{
			short remaining = length;
			DescriptorType[] types = null;
			int[] offsets = null;
			int errorOffset = -1;
			string diagnostics = null;
			// The loop step takes off the part's body length, which was read into length inside
			// the loop after the 4-byte header was already subtracted.
			for (; remaining > 0; remaining -= length)
			{
				length = Buffer.ReadInt16BigEndian();
				short codePoint = Buffer.ReadInt16BigEndian();
				remaining -= 4;
				length -= 4;
				switch (codePoint)
				{
				case 16:
				{
					int count = length / 3;
					offsets = new int[count];
					types = new DescriptorType[count];
					int left = length;
					for (int index = 0; index < count; index++)
					{
						offsets[index] = length - left;
						types[index] = (DescriptorType)Buffer.ReadUnsignedByte();
						left--;
						Buffer.Skip(2);
						left -= 2;
					}
					break;
				}
				case 4435:
					diagnostics = Buffer.ReadString(length);
					break;
				case 8449:
					Buffer.ReadUnsignedByte();
					break;
				case 8472:
					Buffer.ReadInt32();
					break;
				case 8490:
					errorOffset = Buffer.ReadInt32();
					break;
				case 8491:
					Buffer.ReadInt16();
					break;
				default:
					Buffer.Skip(length);
					break;
				}
			}
			string details = string.Empty;
			if (offsets != null)
			{
				// Offsets run 0, 3, 6 and so on, so a flagged offset of 3 matches index 1 and
				// names parameter number 2 with its type.
				for (int index = 0; index < offsets.Length; index++)
				{
					if (errorOffset == offsets[index])
					{
						DB2DbType dataType = CodecUtil.ToDbType(types[index]);
						details = details + "The data type of parameter number " + (index + 1) + ", " + dataType + ", may not be supported by the DRDA listener. ";
						break;
					}
				}
			}
			if (diagnostics != null)
			{
				details = details + "Server Diagnostics: " + diagnostics;
			}
			throw DB2Exception.CreateInternalException("Invalid data descriptor. " + details);
		}
		private int ReadIndicator(int length)
		{
			isNullIndicator = Buffer.ReadUnsignedByte() == 241;
			return 1;
		}
		/// <summary>
		/// Lets derived classes read a large value left unread; DrdaTextRequest uses it once no
		/// columns came back.
		/// </summary>
		protected void ReadPendingExtendedData(ParamTypeInfo section, bool discard)
		{
			ReadExtendedData(section, discard);
		}
		/// <summary>
		/// Walks descriptor blocks until remaining reaches exactly 0. Each block has a 1-byte
		/// length that includes its 2-byte header, then a type byte. Types 118 and 127 hold 3-byte
		/// entries after one skipped byte: parameter descriptions when isDescribe, column
		/// descriptions otherwise. Type 118 starts over (DrdaEncodings cleared, ColumnIndex 0),
		/// while 127 continues from where the last block stopped. Type 120 records a late
		/// descriptor group, 112 and 113 are skipped, and any other type is skipped and then raises
		/// an exception naming it in hex.
		/// </summary>
		internal void ReadResultData(int length, bool isDescribe)
		{
			// Counts parameter entries across blocks, so a continued block maps its entries to the
			// following parameters.
			int offset = 0;
			int remaining = length;
			string typeText = string.Empty;
			while (true)
			{
				int blockLength = Buffer.ReadUnsignedByte();
				int blockType = Buffer.ReadByte();
				blockLength -= 2;
				remaining -= 2;
				switch (blockType)
				{
				case 118:
				{
					Buffer.Skip(1);
					blockLength--;
					remaining--;
					if (isDescribe)
					{
						if (DrdaEncodings != null)
						{
							DrdaEncodings.Clear();
						}
						// A block not wholly in the buffer is copied out first; otherwise it is
						// parsed in place and the buffer advanced by the bytes used.
						if (Buffer.AvailableBytes() < blockLength)
						{
							byte[] block = new byte[blockLength];
							Buffer.ReadBytes(block, 0, blockLength);
							remaining -= ReadParameterDescriptions(block, 0, blockLength, ref offset);
						}
						else
						{
							int consumed = ReadParameterDescriptions(Buffer.GetActiveBuffer(), Buffer.GetActivePosition(), blockLength, ref offset);
							Buffer.Advance(consumed);
							remaining -= consumed;
						}
					}
					else
					{
						ColumnIndex = 0;
						if (Buffer.AvailableBytes() < blockLength)
						{
							byte[] block = new byte[blockLength];
							Buffer.ReadBytes(block, 0, blockLength);
							remaining -= ReadColumnDescriptions(block, 0, blockLength);
						}
						else
						{
							int consumed = ReadColumnDescriptions(Buffer.GetActiveBuffer(), Buffer.GetActivePosition(), blockLength);
							Buffer.Advance(consumed);
							remaining -= consumed;
						}
					}
					break;
				}
				case 127:
				{
					Buffer.Skip(1);
					blockLength--;
					remaining--;
					if (isDescribe)
					{
						if (Buffer.AvailableBytes() < blockLength)
						{
							byte[] block = new byte[blockLength];
							Buffer.ReadBytes(block, 0, blockLength);
							remaining -= ReadParameterDescriptions(block, 0, blockLength, ref offset);
						}
						else
						{
							int consumed = ReadParameterDescriptions(Buffer.GetActiveBuffer(), Buffer.GetActivePosition(), blockLength, ref offset);
							Buffer.Advance(consumed);
							remaining -= consumed;
						}
					}
					else if (Buffer.AvailableBytes() < blockLength)
					{
						byte[] block = new byte[blockLength];
						Buffer.ReadBytes(block, 0, blockLength);
						remaining -= ReadColumnDescriptions(block, 0, blockLength);
					}
					else
					{
						int consumed = ReadColumnDescriptions(Buffer.GetActiveBuffer(), Buffer.GetActivePosition(), blockLength);
						Buffer.Advance(consumed);
						remaining -= consumed;
					}
					break;
				}
				case 120:
				{
					Buffer.ReadInt16();
					remaining -= 2;
					byte[] header = new byte[2];
					Buffer.ReadBytes(header, 0, header.Length);
					remaining -= header.Length;
					// A header whose first byte is not 1 ends the block after one more byte, 5
					// bytes in all.
					if (header[0] != 1)
					{
						Buffer.ReadByte();
						remaining--;
						break;
					}
					int secondValue = Buffer.ReadUnsignedByte();
					Buffer.ReadByte();
					Buffer.ReadByte();
					int[] descriptor = new int[7];
					descriptor[0] = Buffer.ReadUnsignedByte();
					descriptor[1] = secondValue;
					descriptor[2] = Buffer.ReadUnsignedByte();
					descriptor[3] = Buffer.ReadInt32();
					descriptor[4] = Buffer.ReadByte();
					descriptor[5] = Buffer.ReadByte();
					descriptor[6] = Buffer.ReadUInt16();
					// A repeated id replaces the earlier group, so the latest group wins.
					if (DescriptorsById == null)
					{
						DescriptorsById = new Dictionary<int, int[]>();
						DescriptorsById.Add(descriptor[0], descriptor);
					}
					else if (DescriptorsById.ContainsKey(descriptor[0]))
					{
						DescriptorsById[descriptor[0]] = descriptor;
					}
					else
					{
						DescriptorsById.Add(descriptor[0], descriptor);
					}
					HasDescriptors = true;
					// The 13 counts the bytes after the 2-byte header: 1 + 2 + 1 + 1 + 4 + 1 + 1 +
					// 2.
					remaining -= 13;
					break;
				}
				case 112:
				case 113:
				{
					Buffer.Skip(blockLength);
					remaining -= blockLength;
					break;
				}
				default:
					Buffer.Skip(blockLength);
					remaining -= blockLength;
					typeText = Convert.ToString(blockType, 16);
					throw DB2Exception.CreateReasonException((DB2ExceptionReason)73, new string[] { typeText });
				}
				if (remaining == 0)
				{
					break;
				}
			}
		}
		/// <summary>
		/// The parameter the count-th entry of an output descriptor describes: the parameters sent,
		/// in order, the return value aside.
		/// </summary>
		protected virtual DB2Parameter DescribedParameter(int count, DescriptorType descriptor)
		{
			int returnIndex = DB2ParameterCollection.IndexOfReturnValue(Parameters);
			// With the return value at index 1, counts 0, 1 and 2 map to Parameters[0], [2] and
			// [3].
			return Parameters[(returnIndex != -1 && count >= returnIndex) ? count + 1 : count];
		}
		/// <summary>
		/// The data of an output reply (SQLDTARD's FDODTA, as the older processSQLCA and
		/// updateParameterData): the SQLCA, a presence byte (0xFF: the whole row is null), then
		/// per entry of DrdaEncodings a null byte for a nullable type (255 null, 128 no output, and
		/// the parameter is then no output) and the value. A large value gives only its length
		/// here (DataLength, flagged l); its data follows as EXTDTA.
		/// </summary>
		internal void ReadOutputValues()
		{
			ParseSqlca();
			// When the whole row is null, no indicator bytes are read and every output parameter
			// is set to DBNull.
			bool allNull = Buffer.ReadByte() == 0xFF;
			for (int count = 0; count < DrdaEncodings.Count; count++)
			{
				ParamTypeInfo section = DrdaEncodings[count];
				DB2Parameter parameter = DescribedParameter(count, section.Descriptor);
				bool isOutput = parameter.Direction != ParameterDirection.Input;
				bool isNull = allNull;
				if (!allNull && (short)section.Descriptor % 2 != 0)
				{
					int indicator = Buffer.ReadUnsignedByte();
					// An indicator of 128 leaves the parameter's value untouched, as an input
					// parameter's would be.
					isNull = indicator == 255 || indicator == 128;
					if (indicator == 128)
					{
						isOutput = false;
					}
				}
				if (isNull)
				{
					if (isOutput)
					{
						parameter.Value = DBNull.Value;
					}
					continue;
				}
				Encoding encoding = Session.ServerEncoding;
				int length;
				byte[] bytes;
				switch (CodecUtil.ToDbType(section.Descriptor))
				{
				case DB2DbType.Char:
					parameter.Value = Buffer.ReadStringWithEncoding(section.Length, encoding);
					break;
				case DB2DbType.VarChar:
				case DB2DbType.LongVarChar:
					length = Buffer.ReadInt16();
					parameter.Value = Buffer.ReadStringWithEncoding(length, encoding);
					break;
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
				case DB2DbType.Blob:
					section.DataLength = (int)Buffer.ReadUInt32();
					// HasExtendedData is what the reader of leftover data checks before calling
					// ReadExtendedData.
					section.HasExtendedData = true;
					break;
				case DB2DbType.BigInt:
					// Numbers use the server's byte order, set before each read and put back to
					// big-endian after the value.
					Buffer.IsBigEndian = Session.IsBigEndian;
					parameter.Value = Buffer.ReadInt64();
					break;
				case DB2DbType.SmallInt:
					Buffer.IsBigEndian = Session.IsBigEndian;
					parameter.Value = Buffer.ReadInt16();
					break;
				case DB2DbType.Integer:
					Buffer.IsBigEndian = Session.IsBigEndian;
					parameter.Value = Buffer.ReadInt32();
					break;
				case DB2DbType.Double:
					Buffer.IsBigEndian = Session.IsBigEndian;
					parameter.Value = Buffer.ReadDouble();
					break;
				case DB2DbType.Real:
					Buffer.IsBigEndian = Session.IsBigEndian;
					parameter.Value = Buffer.ReadSingle();
					break;
				case DB2DbType.Decimal:
					// A packed decimal of precision p takes p / 2 + 1 bytes: precision 7 takes 4
					// bytes and precision 8 takes 5.
					parameter.Value = Buffer.ReadPackedDecimal(section.Length / 2 + 1, section.Scale);
					break;
				case DB2DbType.Date:
					parameter.Value = Buffer.ReadDate(encoding);
					break;
				case DB2DbType.Time:
					parameter.Value = Buffer.ReadTime(encoding);
					break;
				case DB2DbType.Timestamp:
					parameter.Value = Buffer.ReadTimestamp(encoding);
					break;
				case DB2DbType.Binary:
					bytes = new byte[section.Length];
					Buffer.ReadBytes(bytes, 0, bytes.Length);
					parameter.Value = bytes;
					break;
				case DB2DbType.VarBinary:
				case DB2DbType.LongVarBinary:
					length = Buffer.ReadInt16();
					bytes = new byte[length];
					Buffer.ReadBytes(bytes, 0, length);
					parameter.Value = bytes;
					break;
				}
				// Lengths and text around the values are big-endian.
				Buffer.IsBigEndian = true;
			}
		}
		/// <summary>
		/// An output parameter's large value sent after the data (EXTDTA, as the older
		/// processEXTDTAParam): a 2-byte length (0x8008: two bytes more, then a 4-byte length;
		/// else the length less the 4-byte header), a null indicator at SQLAM 7 and above for a
		/// nullable type, then the data, which becomes the parameter's value (a
		/// LobLocator holding its data), or is skipped with discard. DataLength 0 means no object
		/// follows.
		/// </summary>
		private void ReadExtendedData(ParamTypeInfo section, bool discard)
		{
			// The parameter is found by the section's position in DrdaEncodings, so the list must
			// still hold this reply's entries.
			DB2Parameter parameter = DescribedParameter(DrdaEncodings.IndexOf(section), section.Descriptor);
			section.ExtendedDataRead = true;
			if (section.DataLength == 0)
			{
				parameter.Value = DBNull.Value;
				return;
			}
			bool savedBigEndian = Buffer.IsBigEndian;
			Buffer.IsBigEndian = true;
			int header = Buffer.ReadUInt16();
			Buffer.Skip(2);
			// A header of 0x0104 (260) gives 256 data bytes; only 0x8008 switches to the following
			// 4-byte length.
			int length = (header == 0x8008) ? Buffer.ReadInt32() : header - 4;
			Buffer.IsBigEndian = savedBigEndian;
			bool isNull = false;
			if ((short)section.Descriptor % 2 != 0 && Session.SqlamLevel >= 7)
			{
				isNull = Buffer.ReadUnsignedByte() == 0xFF;
				// The indicator byte is part of the counted length, so the data is one byte
				// shorter.
				length--;
			}
			if (discard)
			{
				Buffer.Skip(section.DataLength);
				return;
			}
			if (isNull)
			{
				parameter.Value = DBNull.Value;
				return;
			}
			// Copied in pieces, so a large value is never held in one array.
			MiviTra.Utility.PagedTempBuffer data = new MiviTra.Utility.PagedTempBuffer();
			// 16384-byte pieces. ReadBytes may return fewer, and the loop then carries on with the
			// rest.
			byte[] piece = new byte[16384];
			int written = 0;
			while (length > 0)
			{
				int read = Buffer.ReadBytes(piece, 0, Math.Min(piece.Length, length));
				data.WriteRange(written, piece, 0, read);
				written += read;
				length -= read;
			}
			// A DBCLOB's length counts characters of two bytes.
			int valueLength = (section.DbType == DB2DbType.DbClob) ? section.DataLength * 2 : section.DataLength;
			parameter.Value = new LobLocator(Owner, data, valueLength, Session.ServerEncoding);
		}
		/// <summary>
		/// The entries of an output descriptor (SQLDTARD's FDODSC, as the older
		/// updateParameterDescriptions): one 3-byte entry per parameter sent, the return value
		/// aside, in order: the FD:OCA type (a late descriptor's replacement where one names it),
		/// then precision and scale for a decimal, else a 2-byte length. Each becomes an entry of
		/// DrdaEncodings; count carries the number read, so a continued group goes on with the next
		/// parameter. Returns the bytes used.
		/// </summary>
		private int ReadParameterDescriptions(byte[] block, int start, int length, ref int count)
		{
			if (DrdaEncodings == null)
			{
				DrdaEncodings = new List<ParamTypeInfo>();
			}
			int position = start;
			// Trailing bytes shorter than an entry are left unread and not counted in the returned
			// size.
			while (position + 3 <= start + length)
			{
				DescriptorType descriptor = ReadDescriptorType(block[position]);
				int scale = 0;
				int size;
				if (descriptor == DescriptorType.Type0E || descriptor == DescriptorType.Type0F)
				{
					size = block[position + 1];
					scale = block[position + 2];
				}
				else
				{
					// Bytes 0x00 0x20 give a length of 32; for Type0E and Type0F the two bytes are
					// precision and scale instead.
					size = (block[position + 1] << 8) | block[position + 2];
				}
				DrdaEncodings.Add(new ParamTypeInfo(DescribedParameter(count, descriptor), descriptor, size, scale, false, null));
				count++;
				position += 3;
			}
			return position - start;
		}
		/// <summary>
		/// The entries of a query's descriptor (QRYDSC, as the older updateColumnDescriptions):
		/// one 3-byte entry per column from ColumnIndex on, giving the column its FD:OCA type, its
		/// 2-byte length word (Offset) and the codec that reads it. Returns the bytes used.
		/// </summary>
		private int ReadColumnDescriptions(byte[] block, int start, int length)
		{
			int position = start;
			// Stops early once ColumnDescriptors is null or every column has its entry, returning
			// only the bytes actually used.
			while (position + 3 <= start + length && ColumnDescriptors != null && ColumnIndex < ColumnDescriptors.Length)
			{
				Db2Parameter column = ColumnDescriptors[ColumnIndex++];
				column.WireType = ReadDescriptorType(block[position]);
				column.Offset = (block[position + 1] << 8) | block[position + 2];
				if (column.WireType == DescriptorType.Type0E || column.WireType == DescriptorType.Type0F)
				{
					// A packed decimal's entry gives precision and scale: two digits a byte and
					// the sign make its width (as the older updateColumnDescriptions).
					column.Offset = block[position + 1] / 2 + 1;
				}
				column.SectionInfo = ValueHandler.GetHandlerForColumn(column);
				position += 3;
			}
			return position - start;
		}
		/// <summary>
		/// A descriptor's type, or the type a late descriptor group (DescriptorsById) puts in its
		/// place.
		/// </summary>
		private DescriptorType ReadDescriptorType(int type)
		{
			int[] late;
			// HasDescriptors guards the lookup, since DescriptorsById stays null until a late
			// group has been read.
			if (HasDescriptors && DescriptorsById.TryGetValue(type, out late))
			{
				type = late[1];
			}
			return (DescriptorType)(short)type;
		}
		/// <summary>
		/// Copies a described column's type, precision (as Length) and scale into a parameter's
		/// type info.
		/// </summary>
		internal void CopyColumnInfo(Db2Parameter column, DB2Parameter parameter)
		{
			parameter.TypeInfo.DbType = column.DbType;
			parameter.TypeInfo.Length = column.Precision;
			parameter.TypeInfo.Scale = column.Scale;
		}
		/// <summary>
		/// Reads a column description in the server's byte order: the reply is taken with
		/// ExecuteNoFlush, then the header group from SQLAM 7, then a 2-byte value that
		/// ReadColumnDescriptors takes as the column count. The previous byte order is set back
		/// afterwards.
		/// </summary>
		internal void ProcessResponse()
		{
			bool savedBigEndian = Buffer.IsBigEndian;
			Buffer.IsBigEndian = Session.IsBigEndian;
			ExecuteNoFlush();
			if (Session.SqlamLevel >= 7)
			{
				ReadDescriptorHeader();
			}
			int codePoint = Buffer.ReadInt16();
			ReadColumnDescriptors(codePoint);
			Buffer.IsBigEndian = savedBigEndian;
		}
		/// <summary>
		/// SQLDHGRP: six 2-byte fields, a skipped string and the collection id, all ignored. 0xFF
		/// marks the group absent.
		/// </summary>
		private void ReadDescriptorHeader()
		{
			if (Buffer.ReadUnsignedByte() != byte.MaxValue)
			{
				Buffer.Skip(12);
				Buffer.Skip(Buffer.ReadInt16());
				Buffer.ReadStringBigEndian(null);
			}
		}
		/// <summary>
		/// The SQLDAGRPs of an SQLDARD, one a column (as the older DRDAStatementRequest's
		/// processSQLDA reads them): precision, scale, length (64-bit from SQLAM 6), SQL type and
		/// CCSID, then the names (SQLDOPTGRP from SQLAM 7) with the user-defined type and the
		/// extended description. The columns go to ColumnDescriptors.
		/// </summary>
		private void ReadColumnDescriptors(int count)
		{
			ColumnDescriptors = new Db2Parameter[count];
			for (int i = 0; i < count; i++)
			{
				Db2Parameter column = new Db2Parameter();
				int precision = Buffer.ReadInt16();
				int scale = Buffer.ReadInt16();
				long length = (Session.SqlamLevel >= 6) ? Buffer.ReadInt64() : Buffer.ReadInt32();
				short sqlType = Buffer.ReadInt16();
				// The CCSID is read big-endian whatever the server's byte order; 65535 marks bit
				// data.
				bool savedBigEndian = Buffer.IsBigEndian;
				Buffer.IsBigEndian = true;
				int ccsid = Buffer.ReadInt16() & 0xFFFF;
				Buffer.IsBigEndian = savedBigEndian;
				bool isBinary = ccsid == 65535;
				column.Handler = (ProtocolCode)sqlType;
				// Mapping uses the bit-data flag and the length; a type with no mapping falls back
				// to VarChar.
				column.DbType = CodecUtil.ToDb2DbTypeFromColumn(column.Handler, isBinary, (int)length);
				if (column.DbType == DB2DbType.Unknown)
				{
					column.DbType = DB2DbType.VarChar;
				}
				column.Comment = CodecUtil.SqlTypeName(column.Handler, isBinary, (int)length);
				// Bit data gets no encoding, a positive CCSID gets its code page, and a CCSID of 0
				// falls back to the server encoding.
				if (isBinary)
				{
					column.Encoding = null;
				}
				else if (ccsid > 0)
				{
					column.Encoding = Encoding.GetEncoding(DRDAUtil.GetCodePageIANAName(ccsid));
				}
				else
				{
					column.Encoding = Session.ServerEncoding;
				}
				// An odd SQL type allows nulls.
				column.IsInput = (sqlType % 2) != 0;
				column.Length = (int)length;
				// Size starts as the wire length and is replaced below for fixed-size types;
				// Integer, for example, becomes precision 10 and size 4.
				column.Size = (int)length;
				column.Precision = 0;
				column.Scale = 0;
				// Large-object types (Blob, Clob, DbClob) are marked IsReturn; Blob also drops its
				// encoding, as bit data does.
				switch (column.DbType)
				{
				case DB2DbType.Blob:
					column.IsReturn = true;
					column.Encoding = null;
					column.ValueType = typeof(byte[]);
					break;
				case DB2DbType.RowID:
				case DB2DbType.Binary:
				case DB2DbType.LongVarBinary:
				case DB2DbType.VarBinary:
					column.ValueType = typeof(byte[]);
					break;
				case DB2DbType.Decimal:
					column.Precision = (byte)precision;
					column.Scale = (short)scale;
					column.Size = precision;
					column.ValueType = typeof(decimal);
					break;
				case DB2DbType.SmallInt:
					column.Precision = 5;
					column.Size = 2;
					column.ValueType = typeof(short);
					break;
				case DB2DbType.Integer:
					column.Precision = 10;
					column.Size = 4;
					column.ValueType = typeof(int);
					break;
				case DB2DbType.BigInt:
					column.Precision = 19;
					column.Size = 8;
					column.ValueType = typeof(long);
					break;
				case DB2DbType.Real:
					column.Precision = 7;
					column.Size = 4;
					column.ValueType = typeof(float);
					break;
				case DB2DbType.Double:
					column.Precision = 15;
					column.Size = 8;
					column.ValueType = typeof(double);
					break;
				case DB2DbType.Date:
					column.Size = 4;
					column.ValueType = typeof(DateTime);
					break;
				case DB2DbType.Time:
					column.Size = 3;
					column.ValueType = typeof(TimeSpan);
					break;
				case DB2DbType.Timestamp:
					column.Scale = 6;
					column.Size = 10;
					column.ValueType = typeof(DateTime);
					break;
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
					column.IsReturn = true;
					column.ValueType = typeof(string);
					break;
				default:
					column.ValueType = typeof(string);
					break;
				}
				// Below SQLAM 7 the names follow directly, with the skipped descriptor from SQLAM
				// 6. From SQLAM 7 they sit in an optional group that a leading 0xFF marks absent,
				// and a nonzero 2-byte value at its start sets OutputMode.
				if (Session.SqlamLevel < 7)
				{
					ReadColumnNames(column, i);
					if (Session.SqlamLevel >= 6)
					{
						SkipColumnDescriptor(column);
					}
				}
				else if (Buffer.ReadUnsignedByte() != byte.MaxValue)
				{
					if (Buffer.ReadInt16() != 0)
					{
						column.OutputMode = MiviTra.Common.CommonTertiary.TRUE;
					}
					ReadColumnNames(column, i);
					SkipColumnDescriptor(column);
					ReadColumnDescription(column);
				}
				// Without a base column name from the extended description, the column's own name
				// is used.
				if (column.SourceName == null && column.ParameterName != null)
				{
					column.SourceName = column.ParameterName.Trim();
				}
				ColumnDescriptors[i] = column;
			}
		}
		/// <summary>
		/// The column's name (an unnamed column is an expression named by its position), its
		/// label (the name instead when the connection says UseColumnLabels), its update name and
		/// heading.
		/// </summary>
		private void ReadColumnNames(Db2Parameter column, int index)
		{
			column.ParameterName = Buffer.ReadStringBigEndian(string.Empty);
			// An unnamed column is named by its 1-based position, so the third column becomes "3".
			if (column.ParameterName == null || column.ParameterName.Length == 0)
			{
				column.OutputMode = MiviTra.Common.CommonTertiary.TRUE;
				column.ParameterName = (index + 1).ToString();
			}
			string label = Buffer.ReadStringBigEndian(column.ParameterName);
			if (Owner != null && Owner.ConnectionOptions.UseColumnLabels && label != null)
			{
				column.ParameterName = label;
			}
			Buffer.Skip(Buffer.ReadInt16());
			Buffer.Skip(Buffer.ReadInt16());
		}
		/// <summary>
		/// Skips an optional group that 0xFF marks absent: from SQLAM 7 it holds four fixed bytes
		/// and five length-prefixed strings, before that two strings.
		/// </summary>
		public void SkipColumnDescriptor(Db2Parameter column)
		{
			if (Buffer.ReadUnsignedByte() != byte.MaxValue)
			{
				if (Session.SqlamLevel >= 7)
				{
					Buffer.Skip(4);
					Buffer.Skip(Buffer.ReadInt16());
					Buffer.Skip(Buffer.ReadInt16());
					Buffer.Skip(Buffer.ReadInt16());
					Buffer.Skip(Buffer.ReadInt16());
					Buffer.Skip(Buffer.ReadInt16());
				}
				else
				{
					Buffer.Skip(Buffer.ReadInt16());
					Buffer.Skip(Buffer.ReadInt16());
				}
			}
		}
		/// <summary>
		/// Reads the optional extended description (0xFF: absent). Two 2-byte flags set InputMode
		/// and ReturnMode, and a 2-byte code sets the IsUnsigned, NullMode and IsNullable flags.
		/// Then, in big-endian, two fields are skipped and three strings are kept, trimmed, as
		/// TypeName, ColumnName and SourceName.
		/// </summary>
		public void ReadColumnDescription(Db2Parameter column)
		{
			if (Buffer.ReadUnsignedByte() != byte.MaxValue)
			{
				if (Buffer.ReadInt16() != 0)
				{
					column.InputMode = MiviTra.Common.CommonTertiary.TRUE;
				}
				else
				{
					column.InputMode = MiviTra.Common.CommonTertiary.FALSE;
				}
				if (Buffer.ReadInt16() != 0)
				{
					column.ReturnMode = MiviTra.Common.CommonTertiary.FALSE;
				}
				column.IsUnsigned = false;
				// Codes 2 and 4 also set IsUnsigned and 4 sets IsNullable; any code other than 2
				// to 5 leaves NullMode unchanged and IsUnsigned false.
				switch (Buffer.ReadInt16())
				{
				case 2:
					column.IsUnsigned = true;
					column.NullMode = MiviTra.Common.CommonTertiary.TRUE;
					break;
				case 3:
					column.NullMode = MiviTra.Common.CommonTertiary.TRUE;
					break;
				case 4:
					column.IsUnsigned = true;
					column.NullMode = MiviTra.Common.CommonTertiary.TRUE;
					column.IsNullable = true;
					break;
				case 5:
					column.NullMode = MiviTra.Common.CommonTertiary.TRUE;
					break;
				}
				Buffer.Skip(2);
				bool savedBigEndian = Buffer.IsBigEndian;
				Buffer.IsBigEndian = true;
				Buffer.Skip(Buffer.ReadInt16());
				Buffer.ReadStringBigEndian(string.Empty);
				column.TypeName = Buffer.ReadStringBigEndian(null);
				if (column.TypeName != null)
				{
					column.TypeName = column.TypeName.Trim();
				}
				column.ColumnName = Buffer.ReadStringBigEndian(null);
				if (column.ColumnName != null)
				{
					column.ColumnName = column.ColumnName.Trim();
				}
				column.SourceName = Buffer.ReadStringBigEndian(null);
				if (column.SourceName != null)
				{
					column.SourceName = column.SourceName.Trim();
				}
				Buffer.IsBigEndian = savedBigEndian;
			}
		}
		/// <summary>
		/// Once no more replies are due and the statement was not described, the state drops back
		/// to Text, unless a reply is still pending in the Temporal state.
		/// </summary>
		internal override void ProcessReplyStream()
		{
			base.ProcessReplyStream();
			if (!MoreReplies && !IsDescribed && (!ReplyPending || CurrentState != DataFormat.Temporal))
			{
				CurrentState = DataFormat.Text;
			}
		}
		/// <summary>
		/// Reads length bytes of sections, each a 4-byte header with code point 8467 and a body
		/// read by ReadServerInfo. Two 20-byte sections make length 40 and leave ColumnCount at 2,
		/// the count the result-set loops use.
		/// </summary>
		protected void ReadSections(int length)
		{
			Sections = new List<ErrorContext>();
			ColumnCount = 0;
			int remaining = length;
			while (remaining > 0)
			{
				short sectionLength = Buffer.ReadInt16BigEndian();
				short codePoint = Buffer.ReadInt16BigEndian();
				if (codePoint != 8467)
				{
					ExceptionFactory.CreateUnknownCodePointException(codePoint);
				}
				sectionLength -= 4;
				remaining -= 4;
				Sections.Add(Buffer.ReadServerInfo(sectionLength, Session));
				remaining -= sectionLength;
				ColumnCount++;
			}
		}
	}
}
