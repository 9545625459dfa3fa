/*
 * Builds one handshake message that sends capability bytes and a type-code table to the server,
 * then reads past the server's reply. Negotiate inspects byte arrays from a
 * ServerHandshakeResponse and picks a result code of 8, 10 or 11. It also clears capability bits
 * the server did not offer and chooses one of two shared type tables. WriteTo then serializes
 * according to that code and those bits, and ReadResponse uses the same state to know how many
 * bytes to skip and which zero run ends the reply, so the calls belong in the order Negotiate,
 * WriteTo, ReadResponse on one instance. Without a Negotiate call the code stays 8 and only the
 * fixed legacy arrays are sent. The type tables are built once by the static constructor and
 * shared by all instances, while the two capability arrays belong to each instance and Negotiate
 * edits them in place.
 */
using System;

namespace JalroNia.Oracle.Wire
{
	internal class AuthNegotiationMessage : TtcDataMessage
	{
		internal const string RevisionTag = "$Revision:   1.13.2.0  $";

		/// <summary>
		/// Per-instance capability bytes sent behind a one-byte length prefix when the result code
		/// is not 8; there are 38 of them, so the prefix fits in a byte. Negotiate may clear bits
		/// at indices 4, 27 and 37. Index 27 starts at 1, and once it is 0 both WriteTypeTable and
		/// ReadResponse switch to one-byte type codes. Edits are made in place, so they remain for
		/// the life of this instance.
		/// </summary>
		private byte[] capabilities = new byte[]
            {
                6, 1, 0, 0, 8, 1, 1, 6, 
                1, 1, 1, 1, 1, 1, 0, 40, 
                144, 3, 7, 3, 0, 1, 0, 79, 
                1, 55, 4, 1, 0, 0, 0, 12, 
                0, 0, 6, 0, 1, 3
            };

		/// <summary>
		/// Per-instance runtime bytes sent right after capabilities on the non-legacy path. Bit 0
		/// of index 1 decides whether WriteTo adds the 11-byte time zone block and whether
		/// ReadResponse skips 11 bytes. Negotiate clears that bit when the server lacks the
		/// matching bits and ORs runtimeFlag into index 6.
		/// </summary>
		private byte[] runtimeCapabilities = new byte[]
            {
                2, 1, 0, 0, 0, 0, 0
            };

		/// <summary>
		/// Fixed bytes sent in place of capabilities when the result code is 8; static and not
		/// edited anywhere here, so every legacy message carries the same bytes.
		/// </summary>
		private static byte[] legacyCapabilities = new byte[]
            {
                6, 1, 0, 0, 0, 1, 1, 4, 
                1, 1, 1, 1, 1, 1, 0, 40, 
                144, 3, 7, 3, 0, 1, 0, 15, 
                1, 7, 4, 0, 0, 0, 0, 0, 
                0, 0, 0, 0, 1
            };

		/// <summary>
		/// Sent with a length prefix of 1 in place of runtimeCapabilities on the legacy path.
		/// </summary>
		private static byte[] legacyRuntimeCapabilities = new byte[]
            {
                2
            };

		/// <summary>
		/// Written as-is, with no length prefix, after the legacy runtime bytes. Unlike the tables
		/// built in the static constructor it does not pass through WriteTypeTable, so no
		/// terminator is added and the array has to carry its own ending.
		/// </summary>
		private static byte[] legacyTypeTable = new byte[]
            {
                1, 1, 1, 0, 2, 2, 10, 0, 
                8, 8, 1, 0, 12, 12, 10, 0, 
                23, 23, 1, 0, 24, 24, 1, 0, 
                25, 25, 1, 0, 26, 26, 1, 0, 
                27, 27, 1, 0, 28, 28, 1, 0, 
                29, 29, 1, 0, 30, 30, 1, 0, 
                31, 31, 1, 0, 32, 32, 1, 0, 
                33, 33, 1, 0, 10, 10, 1, 0, 
                11, 11, 1, 0, 40, 40, 1, 0, 
                41, 41, 1, 0, 117, 117, 1, 0, 
                120, 120, 1, 0, 34, 34, 1, 0, 
                35, 35, 1, 0, 36, 36, 1, 0, 
                37, 37, 1, 0, 38, 38, 1, 0, 
                42, 42, 1, 0, 43, 43, 1, 0, 
                44, 44, 1, 0, 45, 45, 1, 0, 
                46, 46, 1, 0, 47, 47, 1, 0, 
                48, 48, 1, 0, 49, 49, 1, 0, 
                50, 50, 1, 0, 51, 51, 1, 0, 
                52, 52, 1, 0, 53, 53, 1, 0, 
                54, 54, 1, 0, 55, 55, 1, 0, 
                56, 56, 1, 0, 57, 57, 1, 0, 
                59, 59, 1, 0, 60, 60, 1, 0, 
                61, 61, 1, 0, 62, 62, 1, 0, 
                63, 63, 1, 0, 64, 64, 1, 0, 
                65, 65, 1, 0, 66, 66, 1, 0, 
                67, 67, 1, 0, 71, 71, 1, 0, 
                72, 72, 1, 0, 73, 73, 1, 0, 
                75, 75, 1, 0, 77, 77, 1, 0, 
                78, 78, 1, 0, 79, 79, 1, 0, 
                80, 80, 1, 0, 81, 81, 1, 0, 
                82, 82, 1, 0, 83, 83, 1, 0, 
                84, 84, 1, 0, 85, 85, 1, 0, 
                86, 86, 1, 0, 87, 87, 1, 0, 
                88, 88, 1, 0, 89, 89, 1, 0, 
                90, 90, 1, 0, 92, 92, 1, 0, 
                93, 93, 1, 0, 98, 98, 1, 0, 
                99, 99, 1, 0, 103, 103, 1, 0, 
                107, 107, 1, 0, 124, 124, 1, 0, 
                125, 125, 1, 0, 126, 126, 1, 0, 
                127, 127, 1, 0, 128, 128, 1, 0, 
                129, 129, 1, 0, 130, 130, 1, 0, 
                131, 131, 1, 0, 132, 132, 1, 0, 
                133, 133, 1, 0, 134, 134, 1, 0, 
                135, 135, 1, 0, 137, 137, 1, 0, 
                138, 138, 1, 0, 139, 139, 1, 0, 
                140, 140, 1, 0, 141, 141, 1, 0, 
                142, 142, 1, 0, 143, 143, 1, 0, 
                144, 144, 1, 0, 145, 145, 1, 0, 
                148, 148, 1, 0, 149, 149, 1, 0, 
                150, 150, 1, 0, 151, 151, 1, 0, 
                157, 157, 1, 0, 158, 158, 1, 0, 
                159, 159, 1, 0, 160, 160, 1, 0, 
                161, 161, 1, 0, 162, 162, 1, 0, 
                163, 163, 1, 0, 164, 164, 1, 0, 
                165, 165, 1, 0, 166, 166, 1, 0, 
                167, 167, 1, 0, 168, 168, 1, 0, 
                169, 169, 1, 0, 170, 170, 1, 0, 
                171, 171, 1, 0, 173, 173, 1, 0, 
                174, 174, 1, 0, 175, 175, 1, 0, 
                176, 176, 1, 0, 177, 177, 1, 0, 
                193, 193, 1, 0, 194, 194, 1, 0, 
                198, 198, 1, 0, 199, 199, 1, 0, 
                200, 200, 1, 0, 201, 201, 1, 0, 
                202, 202, 1, 0, 203, 203, 1, 0, 
                204, 204, 1, 0, 205, 205, 1, 0, 
                206, 206, 1, 0, 207, 207, 1, 0, 
                210, 210, 1, 0, 211, 211, 1, 0, 
                212, 212, 1, 0, 213, 213, 1, 0, 
                214, 214, 1, 0, 215, 215, 1, 0, 
                216, 216, 1, 0, 217, 217, 1, 0, 
                218, 218, 1, 0, 219, 219, 1, 0, 
                220, 220, 1, 0, 221, 221, 1, 0, 
                222, 222, 1, 0, 223, 223, 1, 0, 
                224, 224, 1, 0, 225, 225, 1, 0, 
                226, 226, 1, 0, 227, 227, 1, 0, 
                228, 228, 1, 0, 229, 229, 1, 0, 
                230, 230, 1, 0, 234, 234, 1, 0, 
                235, 235, 1, 0, 236, 236, 1, 0, 
                237, 237, 1, 0, 238, 238, 1, 0, 
                239, 239, 1, 0, 240, 240, 1, 0, 
                242, 242, 1, 0, 243, 243, 1, 0, 
                244, 244, 1, 0, 245, 245, 1, 0, 
                246, 246, 1, 0, 253, 253, 1, 0, 
                254, 254, 1, 0, 1, 1, 1, 0, 
                2, 2, 1, 0, 4, 4, 1, 0, 
                5, 5, 1, 0, 6, 6, 1, 0, 
                7, 7, 1, 0, 8, 8, 1, 0, 
                9, 9, 1, 0, 10, 10, 1, 0, 
                11, 11, 1, 0, 12, 12, 1, 0, 
                13, 13, 1, 0, 14, 14, 1, 0, 
                15, 15, 1, 0, 16, 16, 1, 0, 
                17, 17, 1, 0, 18, 18, 1, 0, 
                19, 19, 1, 0, 20, 20, 1, 0, 
                21, 21, 1, 0, 22, 22, 1, 0, 
                23, 23, 1, 0, 24, 24, 1, 0, 
                25, 25, 1, 0, 26, 26, 1, 0, 
                27, 27, 1, 0, 28, 28, 1, 0, 
                29, 29, 1, 0, 30, 30, 1, 0, 
                3, 2, 10, 0, 4, 2, 10, 0, 
                5, 1, 1, 0, 6, 2, 10, 0, 
                7, 2, 10, 0, 9, 1, 1, 0, 
                13, 0, 14, 0, 15, 23, 1, 0, 
                16, 0, 17, 0, 18, 0, 19, 0, 
                20, 0, 21, 0, 22, 0, 39, 120, 
                1, 0, 58, 0, 68, 2, 10, 0, 
                69, 0, 70, 0, 74, 0, 76, 0, 
                91, 2, 10, 0, 94, 1, 1, 0, 
                95, 23, 1, 0, 96, 96, 1, 0, 
                97, 96, 1, 0, 100, 100, 1, 0, 
                101, 101, 1, 0, 102, 102, 1, 0, 
                104, 11, 1, 0, 105, 0, 106, 106, 
                1, 0, 108, 109, 1, 0, 109, 109, 
                1, 0, 110, 111, 1, 0, 111, 111, 
                1, 0, 112, 112, 1, 0, 113, 113, 
                1, 0, 114, 114, 1, 0, 115, 115, 
                1, 0, 116, 102, 1, 0, 118, 0, 
                119, 0, 121, 0, 122, 0, 123, 0, 
                136, 0, 146, 146, 1, 0, 147, 0, 
                152, 2, 10, 0, 153, 2, 10, 0, 
                154, 2, 10, 0, 155, 1, 1, 0, 
                156, 12, 10, 0, 172, 2, 10, 0, 
                178, 178, 1, 0, 179, 179, 1, 0, 
                180, 180, 1, 0, 181, 181, 1, 0, 
                182, 182, 1, 0, 183, 183, 1, 0, 
                184, 12, 10, 0, 185, 185, 1, 0, 
                186, 186, 1, 0, 187, 187, 1, 0, 
                188, 188, 1, 0, 189, 189, 1, 0, 
                190, 190, 1, 0, 191, 0, 192, 0, 
                195, 112, 1, 0, 196, 113, 1, 0, 
                197, 114, 1, 0, 208, 208, 1, 0, 
                209, 0, 231, 231, 1, 0, 232, 231, 
                1, 0, 233, 233, 1, 0, 241, 109, 
                1, 0, 3, 0, 0
            };

		/// <summary>
		/// Shared value ORed into runtimeCapabilities[6] on each non-legacy Negotiate call; the
		/// static constructor sets it to 1, so index 6 goes from 0 to 1.
		/// </summary>
		private static byte runtimeFlag;

		/// <summary>
		/// Shared, growable table filled by AddTypeEntry. Element 0 holds the next free index, and
		/// elements 1 up to that index hold entries of 2 or 4 shorts. After construction it holds
		/// all entries, including the last three added.
		/// </summary>
		private static short[] typeTable;

		/// <summary>
		/// Snapshot of typeTable taken in the static constructor just before the final three
		/// entries are added. Element 0 was copied with the entries, so its count stops before
		/// those three.
		/// </summary>
		private static short[] reducedTypeTable;

		/// <summary>
		/// Refers to one of the two shared tables, not a copy, so WriteTypeTable only reads it.
		/// Only Negotiate's non-legacy branch assigns it, and WriteTypeTable needs it set.
		/// </summary>
		private short[] selectedTypeTable;

		/// <summary>
		/// Written as the fifth header byte, after the two 16-bit version fields; nothing in this
		/// class assigns it.
		/// </summary>
		internal byte PacketFlags;

		internal short ClientVersion = 31;

		internal short ServerVersion = 31;

		/// <summary>
		/// Starts at 8, so WriteTo and ReadResponse follow the legacy layout unless Negotiate
		/// chooses 10 or 11.
		/// </summary>
		internal int ResultCode = 8;

		internal AuthNegotiationMessage() : base(MessageType.const_1)
		{
		}

		/// <summary>
		/// Picks the result code, prepares the instance state that WriteTo and ReadResponse read,
		/// and returns the code. A requestedVersion of 8, or a national charset array of 2 bytes or
		/// fewer, gives 8 and leaves both capability arrays untouched. Otherwise the code starts at
		/// 11. It falls to 10 when byte 27 of that array is missing or zero, when byte 4 is missing
		/// or lacks bit 8, or when requestedVersion is 10.
		/// </summary>
		internal int Negotiate(ServerHandshakeResponse serverHandshakeResponse, int requestedVersion, String text, OracleAuthenticationMethod authenticationMethod)
		{
			int version = requestedVersion;

			// A request for version 8 goes straight to the legacy code without reading the
			// handshake response at all.
			if (version == 8)
			{
				this.ResultCode = 8;
			}
			else
			{
				// Only the length is checked here. Index 4 is read further down, where its own
				// length check treats a missing byte as having no bits set.
				byte[] array = serverHandshakeResponse.GetNationalCharset();

				// Two bytes or fewer also falls back to 8, again without touching either
				// capability array or selectedTypeTable.
				if (array.Length <= 2)
				{
					this.ResultCode = 8;
				}
				else
				{
					// Example: requestedVersion 11 and a 40-byte array with 5 at [27], 8 at [4], 0
					// at [7] and 2 at [37], plus extra data with 1 at [1]. That input keeps 11,
					// selects the full typeTable and keeps every capability bit that is tested
					// below.
					this.ResultCode = 11;
					this.selectedTypeTable = null;
					byte[] array2 = serverHandshakeResponse.GetNationalCharset();
					byte[] array3 = serverHandshakeResponse.GetExtraData();
					// Each test here treats a missing index the same as a zero byte, so a short
					// array can only lower the code toward 10, never keep it at 11.
					if (array2 == null || array2.Length <= 27 || array2[27] == 0)
					{
						this.ResultCode = 10;
					}
					if (array2 == null || array2.Length <= 4 || (array2[4] & 8) == 0)
					{
						this.ResultCode = 10;
					}
					// Runs on each non-legacy call; with runtimeFlag at 1, index 6 becomes 1 (0 |
					// 1) and stays 1 on later calls.
					this.runtimeCapabilities[6] = (byte)(this.runtimeCapabilities[6] | AuthNegotiationMessage.runtimeFlag);
					// If bit 0 of extra-data byte 1 is absent, bit 0 of runtimeCapabilities[1] is
					// cleared (1 & 254 = 0). That drops the time zone block from WriteTo and the
					// 11-byte skip from ReadResponse.
					if (array3 == null || array3.Length <= 1 || (array3[1] & 1) != 1)
					{
						this.runtimeCapabilities[1] = (byte)(this.runtimeCapabilities[1] & 254);
					}
					// If byte 37 lacks bit 1, capabilities[37] loses bit 1 (3 & 253 = 1), which
					// removes the 4 zero bytes WriteTo would send after the time zone block. The
					// time zone block itself is dropped the same way as in the previous test.
					if (array2 == null || array2.Length <= 37 || (array2[37] & 2) != 2)
					{
						this.capabilities[37] = (byte)(this.capabilities[37] & 253);
						this.runtimeCapabilities[1] = (byte)(this.runtimeCapabilities[1] & 254);
					}
					// Exactly 5 at byte 7 selects the snapshot without the last three entries; any
					// other value, or an array too short to have byte 7, selects the full table.
					if (array2 != null && array2.Length > 7 && array2[7] == 5)
					{
						this.selectedTypeTable = AuthNegotiationMessage.reducedTypeTable;
					}
					else
					{
						this.selectedTypeTable = AuthNegotiationMessage.typeTable;
					}
					// A requested version of 10 caps the result at 10 even when the server bytes
					// would allow 11.
					if (version == 10)
					{
						this.ResultCode = 10;
					}
					// At code 10, capabilities[27] becomes 0, so WriteTypeTable sends one byte per
					// type code and ReadResponse waits for 2 zero bytes instead of 4.
					// capabilities[4] is cleared only when byte 4 of the server array lacks bit 8,
					// not when the downgrade came from one of the other tests.
					if (this.ResultCode == 10)
					{
						this.capabilities[27] = 0;
						if (array2 == null || array2.Length <= 4 || (array2[4] & 8) == 0)
						{
							this.capabilities[4] = 0;
						}
					}
				}
			}
			return this.ResultCode;
		}

		/// <summary>
		/// Writes ClientVersion and ServerVersion as little-endian 16-bit values, then PacketFlags,
		/// then one of two bodies chosen by ResultCode. At 8 it sends the fixed legacy arrays.
		/// Otherwise it sends the per-instance arrays, each behind a one-byte length (38 and 7),
		/// then the optional time zone block, then the type table. The bits tested here are the
		/// ones Negotiate may have cleared, so this body reflects the negotiation only after
		/// Negotiate has run on the same instance.
		/// </summary>
		internal override void WriteTo(PacketWriter writer)
		{
			writer.WriteInt16LittleEndian(this.ClientVersion);
			writer.WriteInt16LittleEndian(this.ServerVersion);
			writer.WriteByte(this.PacketFlags);
			if (this.ResultCode == 8)
			{
				writer.WriteByte((byte)AuthNegotiationMessage.legacyCapabilities.Length);
				writer.WriteAllBytes(AuthNegotiationMessage.legacyCapabilities);
				writer.WriteByte((byte)AuthNegotiationMessage.legacyRuntimeCapabilities.Length);
				writer.WriteAllBytes(AuthNegotiationMessage.legacyRuntimeCapabilities);
				writer.WriteAllBytes(AuthNegotiationMessage.legacyTypeTable);
			}
			else
			{
				writer.WriteByte((byte)this.capabilities.Length);
				writer.WriteBytes(this.capabilities, 0, this.capabilities.Length);
				writer.WriteByte((byte)this.runtimeCapabilities.Length);
				writer.WriteBytes(this.runtimeCapabilities, 0, this.runtimeCapabilities.Length);
				// The 11-byte time zone block goes out only while bit 0 of runtimeCapabilities[1]
				// is still set. The 4 extra zero bytes also need bit 1 of capabilities[37].
				if ((this.runtimeCapabilities[1] & 1) == 1)
				{
					byte[] array = this.BuildTimeZoneBytes();
					writer.WriteBytes(array, 0, array.Length);
					if ((this.capabilities[37] & 2) == 2)
					{
						byte[] array2 = new byte[4];
						writer.WriteBytes(array2, 0, array2.Length);
					}
				}
				// Comes last in the body and reads selectedTypeTable, which only Negotiate's
				// non-legacy branch assigns.
				this.WriteTypeTable(writer);
			}
		}

		/// <summary>
		/// Writes each used slot of selectedTypeTable, from index 1 up to but not including the
		/// count in element 0, then a terminator. When capabilities[27] is 0, each short goes out
		/// as its low byte alone, so 290 becomes 34 (290 &amp; 255), and a single zero byte
		/// follows. Otherwise each short goes out high byte first, so 290 becomes 1, 34, and two
		/// zero bytes follow.
		/// </summary>
		private void WriteTypeTable(PacketWriter writer)
		{
			if (this.capabilities[27] == 0)
			{
				for (int i = 1; i < this.selectedTypeTable[0]; i++)
				{
					writer.WriteByte((byte)(this.selectedTypeTable[i] & 255));
				}
				writer.WriteByte(0);
			}
			else
			{
				for (int i = 1; i < this.selectedTypeTable[0]; i++)
				{
					writer.WriteByte((byte)(this.selectedTypeTable[i] >> 8 & 255));
					writer.WriteByte((byte)(this.selectedTypeTable[i] & 255));
				}
				writer.WriteZeros(2);
			}
		}

		/// <summary>
		/// Returns the 11-byte block WriteTo sends, with the local UTC offset at the current moment
		/// in positions 4 and 5; daylight saving is included in that offset. Hours and minutes are
		/// each stored plus 60, and the other bytes are fixed. UTC+2:00 gives 62 and 60. UTC-5:30
		/// gives 55 and 30, because TimeSpan returns both parts with the sign of the offset.
		/// </summary>
		private byte[] BuildTimeZoneBytes()
		{
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			TimeSpan utcOffset = currentTimeZone.GetUtcOffset(System.DateTime.Now);
			int hours = utcOffset.Hours;
			int minutes = utcOffset.Minutes;
			return new byte[]
				{
					128,
					0,
					0,
					0,
					(byte)(hours + 60),
					(byte)(minutes + 60),
					128,
					0,
					0,
					0,
					0
				};
		}

		/// <summary>
		/// Reads past the server's reply using the same state WriteTo used, and keeps nothing. It
		/// first skips fixed lengths that match the optional blocks WriteTo sends: 11 bytes, then 4
		/// more when bit 1 of capabilities[37] is set. It then reads bytes until it finds a run of
		/// zero bytes of the chosen length.
		/// </summary>
		internal override void ReadResponse(PacketReader reader)
		{
			if (this.runtimeCapabilities[1] == 1)
			{
				reader.Skip(11);
				if ((this.capabilities[37] & 2) == 2)
				{
					reader.Skip(4);
				}
			}
			int num;
			// Two zero bytes end the reply for the legacy code or when type codes are one byte
			// each; four zero bytes end it when codes are two bytes each.
			if (this.ResultCode == 8 || this.capabilities[27] == 0)
			{
				num = 2;
			}
			else
			{
				num = 4;
			}
			int num2 = 0;
			byte b = reader.ReadByte();
			// Counts consecutive zeros and resets the count on any other byte. With a run length
			// of 2, the bytes 5, 0, 3, 0, 0 stop at the final byte, because the 3 resets the count
			// left by the first zero.
			while (true)
			{
				if (b == 0)
				{
					num2++;
					if (num2 == num)
					{
						break;
					}
				}
				else
				{
					num2 = 0;
				}
				b = reader.ReadByte();
			}
		}

		/// <summary>
		/// Appends one entry at the index stored in typeTable[0], then moves that index past the
		/// entry. An entry with representation 0 takes two slots (typeCode, 0); any other takes
		/// four (typeCode, representation, flags, 0). For example, with element 0 at 1,
		/// AddTypeEntry(1, 0, 1, 1) fills slots 1 to 4 with 1, 1, 1, 0 and sets element 0 to 5.
		/// AddTypeEntry(13, 0, 0, 0) at index p writes 13, 0 and sets element 0 to p + 2.
		/// </summary>
		private static void AddTypeEntry(short typeCode, short group, short representation, short flags)
		{
			// Grows before writing whenever four more slots might not fit. The array doubles and
			// elements 0 through the current count are copied, so the count header moves with the
			// data.
			if (AuthNegotiationMessage.typeTable.Length < AuthNegotiationMessage.typeTable[0] + 4)
			{
				short[] grown = new short[AuthNegotiationMessage.typeTable.Length * 2];
				Array.Copy(AuthNegotiationMessage.typeTable, 0, grown, 0, AuthNegotiationMessage.typeTable[0] + 1);
				AuthNegotiationMessage.typeTable = grown;
			}
			short position = AuthNegotiationMessage.typeTable[0];
			AuthNegotiationMessage.typeTable[position] = typeCode;
			AuthNegotiationMessage.typeTable[position + 1] = representation;
			if (representation == 0)
			{
				AuthNegotiationMessage.typeTable[0] = (short)(position + 2);
				return;
			}
			AuthNegotiationMessage.typeTable[position + 2] = flags;
			AuthNegotiationMessage.typeTable[position + 3] = 0;
			AuthNegotiationMessage.typeTable[0] = (short)(position + 4);
		}

		/// <summary>
		/// Runs once before any instance is used, after the static array initializers above.
		/// Element 0 starts at 1 because slot 0 holds the count. Entries land in call order, and
		/// the reduced snapshot taken near the end contains exactly the entries added before it, so
		/// moving a call across that point changes which table a server gets.
		/// </summary>
		static AuthNegotiationMessage()
		{

			AuthNegotiationMessage.runtimeFlag = 1;
			AuthNegotiationMessage.typeTable = new short[2369];
			AuthNegotiationMessage.reducedTypeTable = null;
			AuthNegotiationMessage.typeTable = new short[2369];
			AuthNegotiationMessage.reducedTypeTable = null;
			AuthNegotiationMessage.typeTable[0] = 1;
			AuthNegotiationMessage.AddTypeEntry(1, 0, 1, 1);
			AuthNegotiationMessage.AddTypeEntry(2, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(8, 0, 8, 1);
			AuthNegotiationMessage.AddTypeEntry(12, 0, 12, 10);
			AuthNegotiationMessage.AddTypeEntry(23, 0, 23, 1);
			AuthNegotiationMessage.AddTypeEntry(24, 0, 24, 1);
			AuthNegotiationMessage.AddTypeEntry(25, 0, 25, 1);
			AuthNegotiationMessage.AddTypeEntry(26, 0, 26, 1);
			AuthNegotiationMessage.AddTypeEntry(27, 0, 27, 1);
			AuthNegotiationMessage.AddTypeEntry(28, 0, 28, 1);
			AuthNegotiationMessage.AddTypeEntry(29, 0, 29, 1);
			AuthNegotiationMessage.AddTypeEntry(30, 0, 30, 1);
			AuthNegotiationMessage.AddTypeEntry(31, 0, 31, 1);
			AuthNegotiationMessage.AddTypeEntry(32, 0, 32, 1);
			AuthNegotiationMessage.AddTypeEntry(33, 0, 33, 1);
			AuthNegotiationMessage.AddTypeEntry(10, 1, 10, 1);
			AuthNegotiationMessage.AddTypeEntry(11, 1, 11, 1);
			AuthNegotiationMessage.AddTypeEntry(40, 1, 40, 1);
			AuthNegotiationMessage.AddTypeEntry(41, 1, 41, 1);
			AuthNegotiationMessage.AddTypeEntry(117, 1, 117, 1);
			AuthNegotiationMessage.AddTypeEntry(120, 1, 120, 1);
			AuthNegotiationMessage.AddTypeEntry(290, 1, 290, 1);
			AuthNegotiationMessage.AddTypeEntry(291, 1, 291, 1);
			AuthNegotiationMessage.AddTypeEntry(292, 1, 292, 1);
			AuthNegotiationMessage.AddTypeEntry(293, 1, 293, 1);
			AuthNegotiationMessage.AddTypeEntry(294, 1, 294, 1);
			AuthNegotiationMessage.AddTypeEntry(298, 1, 298, 1);
			AuthNegotiationMessage.AddTypeEntry(299, 1, 299, 1);
			AuthNegotiationMessage.AddTypeEntry(300, 1, 300, 1);
			AuthNegotiationMessage.AddTypeEntry(301, 1, 301, 1);
			AuthNegotiationMessage.AddTypeEntry(302, 1, 302, 1);
			AuthNegotiationMessage.AddTypeEntry(303, 1, 303, 1);
			AuthNegotiationMessage.AddTypeEntry(304, 1, 304, 1);
			AuthNegotiationMessage.AddTypeEntry(305, 1, 305, 1);
			AuthNegotiationMessage.AddTypeEntry(306, 1, 306, 1);
			AuthNegotiationMessage.AddTypeEntry(307, 1, 307, 1);
			AuthNegotiationMessage.AddTypeEntry(308, 1, 308, 1);
			AuthNegotiationMessage.AddTypeEntry(309, 1, 309, 1);
			AuthNegotiationMessage.AddTypeEntry(310, 1, 310, 1);
			AuthNegotiationMessage.AddTypeEntry(311, 1, 311, 1);
			AuthNegotiationMessage.AddTypeEntry(312, 1, 312, 1);
			AuthNegotiationMessage.AddTypeEntry(313, 1, 313, 1);
			AuthNegotiationMessage.AddTypeEntry(315, 1, 315, 1);
			AuthNegotiationMessage.AddTypeEntry(316, 1, 316, 1);
			AuthNegotiationMessage.AddTypeEntry(317, 1, 317, 1);
			AuthNegotiationMessage.AddTypeEntry(318, 1, 318, 1);
			AuthNegotiationMessage.AddTypeEntry(319, 1, 319, 1);
			AuthNegotiationMessage.AddTypeEntry(320, 1, 320, 1);
			AuthNegotiationMessage.AddTypeEntry(321, 1, 321, 1);
			AuthNegotiationMessage.AddTypeEntry(322, 1, 322, 1);
			AuthNegotiationMessage.AddTypeEntry(323, 1, 323, 1);
			AuthNegotiationMessage.AddTypeEntry(327, 1, 327, 1);
			AuthNegotiationMessage.AddTypeEntry(328, 1, 328, 1);
			AuthNegotiationMessage.AddTypeEntry(329, 1, 329, 1);
			AuthNegotiationMessage.AddTypeEntry(331, 1, 331, 1);
			AuthNegotiationMessage.AddTypeEntry(333, 1, 333, 1);
			AuthNegotiationMessage.AddTypeEntry(334, 1, 334, 1);
			AuthNegotiationMessage.AddTypeEntry(335, 1, 335, 1);
			AuthNegotiationMessage.AddTypeEntry(336, 1, 336, 1);
			AuthNegotiationMessage.AddTypeEntry(337, 1, 337, 1);
			AuthNegotiationMessage.AddTypeEntry(338, 1, 338, 1);
			AuthNegotiationMessage.AddTypeEntry(339, 1, 339, 1);
			AuthNegotiationMessage.AddTypeEntry(340, 1, 340, 1);
			AuthNegotiationMessage.AddTypeEntry(341, 1, 341, 1);
			AuthNegotiationMessage.AddTypeEntry(342, 1, 342, 1);
			AuthNegotiationMessage.AddTypeEntry(343, 1, 343, 1);
			AuthNegotiationMessage.AddTypeEntry(344, 1, 344, 1);
			AuthNegotiationMessage.AddTypeEntry(345, 1, 345, 1);
			AuthNegotiationMessage.AddTypeEntry(346, 1, 346, 1);
			AuthNegotiationMessage.AddTypeEntry(348, 1, 348, 1);
			AuthNegotiationMessage.AddTypeEntry(349, 1, 349, 1);
			AuthNegotiationMessage.AddTypeEntry(354, 1, 354, 1);
			AuthNegotiationMessage.AddTypeEntry(355, 1, 355, 1);
			AuthNegotiationMessage.AddTypeEntry(359, 1, 359, 1);
			AuthNegotiationMessage.AddTypeEntry(363, 1, 363, 1);
			AuthNegotiationMessage.AddTypeEntry(380, 1, 380, 1);
			AuthNegotiationMessage.AddTypeEntry(381, 1, 381, 1);
			AuthNegotiationMessage.AddTypeEntry(382, 1, 382, 1);
			AuthNegotiationMessage.AddTypeEntry(383, 1, 383, 1);
			AuthNegotiationMessage.AddTypeEntry(384, 1, 384, 1);
			AuthNegotiationMessage.AddTypeEntry(385, 1, 385, 1);
			AuthNegotiationMessage.AddTypeEntry(386, 1, 386, 1);
			AuthNegotiationMessage.AddTypeEntry(387, 1, 387, 1);
			AuthNegotiationMessage.AddTypeEntry(388, 1, 388, 1);
			AuthNegotiationMessage.AddTypeEntry(389, 1, 389, 1);
			AuthNegotiationMessage.AddTypeEntry(390, 1, 390, 1);
			AuthNegotiationMessage.AddTypeEntry(391, 1, 391, 1);
			AuthNegotiationMessage.AddTypeEntry(393, 1, 393, 1);
			AuthNegotiationMessage.AddTypeEntry(394, 1, 394, 1);
			AuthNegotiationMessage.AddTypeEntry(395, 1, 395, 1);
			AuthNegotiationMessage.AddTypeEntry(396, 1, 396, 1);
			AuthNegotiationMessage.AddTypeEntry(397, 1, 397, 1);
			AuthNegotiationMessage.AddTypeEntry(398, 1, 398, 1);
			AuthNegotiationMessage.AddTypeEntry(399, 1, 399, 1);
			AuthNegotiationMessage.AddTypeEntry(400, 1, 400, 1);
			AuthNegotiationMessage.AddTypeEntry(401, 1, 401, 1);
			AuthNegotiationMessage.AddTypeEntry(404, 1, 404, 1);
			AuthNegotiationMessage.AddTypeEntry(405, 1, 405, 1);
			AuthNegotiationMessage.AddTypeEntry(406, 1, 406, 1);
			AuthNegotiationMessage.AddTypeEntry(407, 1, 407, 1);
			AuthNegotiationMessage.AddTypeEntry(413, 1, 413, 1);
			AuthNegotiationMessage.AddTypeEntry(414, 1, 414, 1);
			AuthNegotiationMessage.AddTypeEntry(415, 1, 415, 1);
			AuthNegotiationMessage.AddTypeEntry(416, 1, 416, 1);
			AuthNegotiationMessage.AddTypeEntry(417, 1, 417, 1);
			AuthNegotiationMessage.AddTypeEntry(418, 1, 418, 1);
			AuthNegotiationMessage.AddTypeEntry(419, 1, 419, 1);
			AuthNegotiationMessage.AddTypeEntry(420, 1, 420, 1);
			AuthNegotiationMessage.AddTypeEntry(421, 1, 421, 1);
			AuthNegotiationMessage.AddTypeEntry(422, 1, 422, 1);
			AuthNegotiationMessage.AddTypeEntry(423, 1, 423, 1);
			AuthNegotiationMessage.AddTypeEntry(424, 1, 424, 1);
			AuthNegotiationMessage.AddTypeEntry(425, 1, 425, 1);
			AuthNegotiationMessage.AddTypeEntry(426, 1, 426, 1);
			AuthNegotiationMessage.AddTypeEntry(427, 1, 427, 1);
			AuthNegotiationMessage.AddTypeEntry(429, 1, 429, 1);
			AuthNegotiationMessage.AddTypeEntry(430, 1, 430, 1);
			AuthNegotiationMessage.AddTypeEntry(431, 1, 431, 1);
			AuthNegotiationMessage.AddTypeEntry(432, 1, 432, 1);
			AuthNegotiationMessage.AddTypeEntry(433, 1, 433, 1);
			AuthNegotiationMessage.AddTypeEntry(449, 1, 449, 1);
			AuthNegotiationMessage.AddTypeEntry(450, 1, 450, 1);
			AuthNegotiationMessage.AddTypeEntry(454, 1, 454, 1);
			AuthNegotiationMessage.AddTypeEntry(455, 1, 455, 1);
			AuthNegotiationMessage.AddTypeEntry(456, 1, 456, 1);
			AuthNegotiationMessage.AddTypeEntry(457, 1, 457, 1);
			AuthNegotiationMessage.AddTypeEntry(458, 1, 458, 1);
			AuthNegotiationMessage.AddTypeEntry(459, 1, 459, 1);
			AuthNegotiationMessage.AddTypeEntry(460, 1, 460, 1);
			AuthNegotiationMessage.AddTypeEntry(461, 1, 461, 1);
			AuthNegotiationMessage.AddTypeEntry(462, 1, 462, 1);
			AuthNegotiationMessage.AddTypeEntry(463, 1, 463, 1);
			AuthNegotiationMessage.AddTypeEntry(466, 1, 466, 1);
			AuthNegotiationMessage.AddTypeEntry(467, 1, 467, 1);
			AuthNegotiationMessage.AddTypeEntry(468, 1, 468, 1);
			AuthNegotiationMessage.AddTypeEntry(469, 1, 469, 1);
			AuthNegotiationMessage.AddTypeEntry(470, 1, 470, 1);
			AuthNegotiationMessage.AddTypeEntry(471, 1, 471, 1);
			AuthNegotiationMessage.AddTypeEntry(472, 1, 472, 1);
			AuthNegotiationMessage.AddTypeEntry(473, 1, 473, 1);
			AuthNegotiationMessage.AddTypeEntry(474, 1, 474, 1);
			AuthNegotiationMessage.AddTypeEntry(475, 1, 475, 1);
			AuthNegotiationMessage.AddTypeEntry(476, 1, 476, 1);
			AuthNegotiationMessage.AddTypeEntry(477, 1, 477, 1);
			AuthNegotiationMessage.AddTypeEntry(478, 1, 478, 1);
			AuthNegotiationMessage.AddTypeEntry(479, 1, 479, 1);
			AuthNegotiationMessage.AddTypeEntry(480, 1, 480, 1);
			AuthNegotiationMessage.AddTypeEntry(481, 1, 481, 1);
			AuthNegotiationMessage.AddTypeEntry(482, 1, 482, 1);
			AuthNegotiationMessage.AddTypeEntry(483, 1, 483, 1);
			AuthNegotiationMessage.AddTypeEntry(484, 1, 484, 1);
			AuthNegotiationMessage.AddTypeEntry(485, 1, 485, 1);
			AuthNegotiationMessage.AddTypeEntry(486, 1, 486, 1);
			AuthNegotiationMessage.AddTypeEntry(490, 1, 490, 1);
			AuthNegotiationMessage.AddTypeEntry(491, 1, 491, 1);
			AuthNegotiationMessage.AddTypeEntry(492, 1, 492, 1);
			AuthNegotiationMessage.AddTypeEntry(493, 1, 493, 1);
			AuthNegotiationMessage.AddTypeEntry(494, 1, 494, 1);
			AuthNegotiationMessage.AddTypeEntry(495, 1, 495, 1);
			AuthNegotiationMessage.AddTypeEntry(496, 1, 496, 1);
			AuthNegotiationMessage.AddTypeEntry(498, 1, 498, 1);
			AuthNegotiationMessage.AddTypeEntry(499, 1, 499, 1);
			AuthNegotiationMessage.AddTypeEntry(500, 1, 500, 1);
			AuthNegotiationMessage.AddTypeEntry(501, 1, 501, 1);
			AuthNegotiationMessage.AddTypeEntry(502, 1, 502, 1);
			AuthNegotiationMessage.AddTypeEntry(509, 1, 509, 1);
			AuthNegotiationMessage.AddTypeEntry(510, 1, 510, 1);
			AuthNegotiationMessage.AddTypeEntry(513, 1, 513, 1);
			AuthNegotiationMessage.AddTypeEntry(514, 1, 514, 1);
			AuthNegotiationMessage.AddTypeEntry(516, 1, 516, 1);
			AuthNegotiationMessage.AddTypeEntry(517, 1, 517, 1);
			AuthNegotiationMessage.AddTypeEntry(518, 1, 518, 1);
			AuthNegotiationMessage.AddTypeEntry(519, 1, 519, 1);
			AuthNegotiationMessage.AddTypeEntry(520, 1, 520, 1);
			AuthNegotiationMessage.AddTypeEntry(521, 1, 521, 1);
			AuthNegotiationMessage.AddTypeEntry(522, 1, 522, 1);
			AuthNegotiationMessage.AddTypeEntry(523, 1, 523, 1);
			AuthNegotiationMessage.AddTypeEntry(524, 1, 524, 1);
			AuthNegotiationMessage.AddTypeEntry(525, 1, 525, 1);
			AuthNegotiationMessage.AddTypeEntry(526, 1, 526, 1);
			AuthNegotiationMessage.AddTypeEntry(527, 1, 527, 1);
			AuthNegotiationMessage.AddTypeEntry(528, 1, 528, 1);
			AuthNegotiationMessage.AddTypeEntry(529, 1, 529, 1);
			AuthNegotiationMessage.AddTypeEntry(530, 1, 530, 1);
			AuthNegotiationMessage.AddTypeEntry(531, 1, 531, 1);
			AuthNegotiationMessage.AddTypeEntry(532, 1, 532, 1);
			AuthNegotiationMessage.AddTypeEntry(533, 1, 533, 1);
			AuthNegotiationMessage.AddTypeEntry(534, 1, 534, 1);
			AuthNegotiationMessage.AddTypeEntry(535, 1, 535, 1);
			AuthNegotiationMessage.AddTypeEntry(536, 1, 536, 1);
			AuthNegotiationMessage.AddTypeEntry(537, 1, 537, 1);
			AuthNegotiationMessage.AddTypeEntry(538, 1, 538, 1);
			AuthNegotiationMessage.AddTypeEntry(539, 1, 539, 1);
			AuthNegotiationMessage.AddTypeEntry(540, 1, 540, 1);
			AuthNegotiationMessage.AddTypeEntry(541, 1, 541, 1);
			AuthNegotiationMessage.AddTypeEntry(542, 1, 542, 1);
			AuthNegotiationMessage.AddTypeEntry(543, 1, 543, 1);
			AuthNegotiationMessage.AddTypeEntry(560, 1, 560, 1);
			AuthNegotiationMessage.AddTypeEntry(565, 1, 565, 1);
			AuthNegotiationMessage.AddTypeEntry(572, 1, 572, 1);
			AuthNegotiationMessage.AddTypeEntry(573, 1, 573, 1);
			AuthNegotiationMessage.AddTypeEntry(574, 1, 574, 1);
			AuthNegotiationMessage.AddTypeEntry(575, 1, 575, 1);
			AuthNegotiationMessage.AddTypeEntry(576, 1, 576, 1);
			AuthNegotiationMessage.AddTypeEntry(578, 1, 578, 1);
			AuthNegotiationMessage.AddTypeEntry(580, 1, 580, 1);
			AuthNegotiationMessage.AddTypeEntry(581, 1, 581, 1);
			AuthNegotiationMessage.AddTypeEntry(582, 1, 582, 1);
			AuthNegotiationMessage.AddTypeEntry(583, 1, 583, 1);
			AuthNegotiationMessage.AddTypeEntry(584, 1, 584, 1);
			AuthNegotiationMessage.AddTypeEntry(585, 1, 585, 1);
			AuthNegotiationMessage.AddTypeEntry(3, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(4, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(5, 0, 1, 1);
			AuthNegotiationMessage.AddTypeEntry(6, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(7, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(9, 0, 1, 1);
			AuthNegotiationMessage.AddTypeEntry(13, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(14, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(15, 0, 23, 1);
			AuthNegotiationMessage.AddTypeEntry(16, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(17, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(18, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(19, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(20, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(21, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(22, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(39, 0, 120, 1);
			AuthNegotiationMessage.AddTypeEntry(58, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(68, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(69, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(70, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(74, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(76, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(91, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(94, 0, 1, 1);
			AuthNegotiationMessage.AddTypeEntry(95, 0, 23, 1);
			AuthNegotiationMessage.AddTypeEntry(96, 0, 96, 1);
			AuthNegotiationMessage.AddTypeEntry(97, 0, 96, 1);
			AuthNegotiationMessage.AddTypeEntry(100, 0, 100, 1);
			AuthNegotiationMessage.AddTypeEntry(101, 0, 101, 1);
			AuthNegotiationMessage.AddTypeEntry(102, 0, 102, 1);
			AuthNegotiationMessage.AddTypeEntry(104, 0, 11, 1);
			AuthNegotiationMessage.AddTypeEntry(105, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(106, 0, 106, 1);
			AuthNegotiationMessage.AddTypeEntry(108, 0, 109, 1);
			AuthNegotiationMessage.AddTypeEntry(109, 0, 109, 1);
			AuthNegotiationMessage.AddTypeEntry(110, 0, 111, 1);
			AuthNegotiationMessage.AddTypeEntry(111, 0, 111, 1);
			AuthNegotiationMessage.AddTypeEntry(112, 0, 112, 1);
			AuthNegotiationMessage.AddTypeEntry(113, 0, 113, 1);
			AuthNegotiationMessage.AddTypeEntry(114, 0, 114, 1);
			AuthNegotiationMessage.AddTypeEntry(115, 0, 115, 1);
			AuthNegotiationMessage.AddTypeEntry(116, 0, 102, 1);
			AuthNegotiationMessage.AddTypeEntry(118, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(119, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(121, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(122, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(123, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(136, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(146, 0, 146, 1);
			AuthNegotiationMessage.AddTypeEntry(147, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(152, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(153, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(154, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(155, 0, 1, 1);
			AuthNegotiationMessage.AddTypeEntry(156, 0, 12, 10);
			AuthNegotiationMessage.AddTypeEntry(172, 0, 2, 10);
			AuthNegotiationMessage.AddTypeEntry(178, 0, 178, 1);
			AuthNegotiationMessage.AddTypeEntry(179, 0, 179, 1);
			AuthNegotiationMessage.AddTypeEntry(180, 0, 180, 1);
			AuthNegotiationMessage.AddTypeEntry(181, 0, 181, 1);
			AuthNegotiationMessage.AddTypeEntry(182, 0, 182, 1);
			AuthNegotiationMessage.AddTypeEntry(183, 0, 183, 1);
			AuthNegotiationMessage.AddTypeEntry(184, 0, 12, 10);
			AuthNegotiationMessage.AddTypeEntry(185, 0, 185, 1);
			AuthNegotiationMessage.AddTypeEntry(186, 0, 186, 1);
			AuthNegotiationMessage.AddTypeEntry(187, 0, 187, 1);
			AuthNegotiationMessage.AddTypeEntry(188, 0, 188, 1);
			AuthNegotiationMessage.AddTypeEntry(189, 0, 189, 1);
			AuthNegotiationMessage.AddTypeEntry(190, 0, 190, 1);
			AuthNegotiationMessage.AddTypeEntry(191, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(192, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(195, 0, 112, 1);
			AuthNegotiationMessage.AddTypeEntry(196, 0, 113, 1);
			AuthNegotiationMessage.AddTypeEntry(197, 0, 114, 1);
			AuthNegotiationMessage.AddTypeEntry(208, 0, 208, 1);
			AuthNegotiationMessage.AddTypeEntry(209, 0, 0, 0);
			AuthNegotiationMessage.AddTypeEntry(231, 0, 231, 1);
			AuthNegotiationMessage.AddTypeEntry(232, 0, 231, 1);
			AuthNegotiationMessage.AddTypeEntry(233, 0, 233, 1);
			AuthNegotiationMessage.AddTypeEntry(241, 0, 109, 1);
			AuthNegotiationMessage.AddTypeEntry(515, 0, 0, 0);
			// Copies the whole array, element 0 included, so the snapshot's count stops here.
			// Later additions go only to typeTable, and if those additions make typeTable grow,
			// the copy keeps its own length unaffected.
			AuthNegotiationMessage.reducedTypeTable = new short[AuthNegotiationMessage.typeTable.Length];
			Array.Copy(AuthNegotiationMessage.typeTable, 0, AuthNegotiationMessage.reducedTypeTable, 0, AuthNegotiationMessage.typeTable.Length);
			// These three are the only entries missing from reducedTypeTable, which Negotiate
			// selects when byte 7 of the server array is 5.
			AuthNegotiationMessage.AddTypeEntry(590, 1, 590, 1);
			AuthNegotiationMessage.AddTypeEntry(591, 1, 591, 1);
			AuthNegotiationMessage.AddTypeEntry(592, 1, 592, 1);
		}
	}
}
