/*
 * Builds and parses the client side of an operating-system authentication exchange carried in TTC
 * data messages, using either a Kerberos path or an NTS path. Initialize switches the object to
 * the Kerberos path. The caller then sets kerberosMode and alternates WriteTo and ReadFrom.
 * ReadFrom in mode 2 stores in string_1 the service principal that mode 3 needs, and mode 3 loads
 * the realm, user name, tickets, keys and times that mode 4 reuses, so mode 3 must run before mode
 * 4. Kerberos messages are DER-encoded back to front into the shared 4096-byte buffer, and a
 * plaintext part is confounded, MD5-checksummed and DES-encrypted. Without Initialize,
 * exchangeState drives the NTS path, where the caller supplies payload through SetPayload.
 */
namespace JalroNia.Oracle.Wire
{
	using global::System;
	using global::System.Diagnostics;
	using global::System.IO;
	using global::System.Security.Cryptography;
	using global::System.Text;
	using global::MiviTra.Common;
	using global::Database.Common;
	using global::JalroNia.Oracle;
	using global::JalroNia.Oracle.Wire;


	/// <summary>
	/// Each round pairs two calls: WriteTo serializes the current step, and ReadFrom consumes the
	/// reply and may advance exchangeState.
	/// </summary>
	internal sealed class KerberosRequest : TtcDataMessage
	{
		/// <summary>
		/// Named values matching the literals 0 to 3 that the exchangeState switches use; in the
		/// NTS path ReadFrom moves 0 or 1 to 2, and 2 to 3.
		/// </summary>
		internal const int StateIdle = 0;
		internal const int StateNts = 1;
		internal const int StateKerberosReady = 2;
		internal const int StateComplete = 3;
		/// <summary>
		/// Half of buffer's 4096 bytes; the writers treat offset + 2048 as the end position of an
		/// element, and the code uses the literal 2048 rather than this name.
		/// </summary>
		private const int BuildOffset = 2048;
		/// <summary>
		/// Byte that WriteTwoDigits and WriteFourDigits write when a value has too many digits; the
		/// code uses the literal 42.
		/// </summary>
		private const byte OverflowDigit = 42;
		/// <summary>
		/// Added to a digit 0 to 9 to form its character code; the code uses the literal 48.
		/// </summary>
		private const byte ZeroDigit = 48;
		/// <summary>
		/// NTS token bytes set by SetPayload; WriteTo in state 2 replaces this with the result of
		/// ParseNtsToken, so after that step it holds the stripped token.
		/// </summary>
		internal byte[] payload;
		internal byte[] responseBuffer;
		/// <summary>
		/// Step of the NTS exchange; ReadFrom in Kerberos mode 2 also sets it to 2.
		/// </summary>
		internal int exchangeState;
		/// <summary>
		/// Set only by Initialize; chooses between the Kerberos and NTS branches in WriteTo and
		/// ReadFrom.
		/// </summary>
		private bool useKerberos;
		/// <summary>
		/// Kerberos step from 1 to 4, chosen by the caller; any other value makes WriteTo and
		/// ReadFrom do nothing on the Kerberos path.
		/// </summary>
		internal int kerberosMode;
		private RandomNumberGenerator random;
		private byte[] sessionData;
		private string gssClient;
		private string credentialsCache;
		/// <summary>
		/// DES key for the encrypted parts written in both mode 3 and mode 4.
		/// </summary>
		private byte[] serviceSessionKey;
		private byte[] ticketGrantingTicket;
		private byte[] tgtSessionKey;
		/// <summary>
		/// Written as a single byte into the key type in mode 4; when flagsOverride is -1 and this
		/// equals 3, it also changes byte 16 of the mode 4 header. The GSS branch sets it to 1.
		/// </summary>
		private long encryptionType;
		/// <summary>
		/// Mode 4 reads indexes 1 to 3 as DateTime tick counts shifted by 1600 years.
		/// </summary>
		private long[] ticketTimes;
		private string userName;
		private byte[] userNameBytes;
		private string realm;
		private byte[] realmBytes;
		/// <summary>
		/// A value of -1 keeps byte 16 of the mode 4 header unless encryptionType is 3; any other
		/// value is written there, truncated to a byte.
		/// </summary>
		private int flagsOverride;
		/// <summary>
		/// Scratch area in which DER structures grow leftward from index 4096 while the plaintext
		/// to encrypt is assembled from index 0. The ciphertext is then copied back to the end, so
		/// each finished message is the rightmost bytes.
		/// </summary>
		private byte[] buffer;
		/// <summary>
		/// Leading bytes of every NTS state 2 packet; the same three bytes start defaultHeader and
		/// the Kerberos marker arrays.
		/// </summary>
		private byte[] packetMarker = new byte[]
		{
			173,
			190,
			239
		};
		/// <summary>
		/// Fixed header written after the marker and the length field in NTS state 2; its length
		/// enters that field's sum.
		/// </summary>
		private static byte[] ntsHeader = new byte[]
		{
			0,
			0,
			0,
			0,
			0,
			1,
			0,
			0,
			1,
			0,
			2,
			0,
			0,
			0,
			0,
			0,
			4,
			0,
			1
		};
		/// <summary>
		/// Written verbatim before payload in NTS state 3, with no length computed from payload.
		/// </summary>
		internal byte[] defaultHeader = new byte[]
		{
			173,
			190,
			239,
			0,
			197,
			10,
			16,
			2,
			0,
			0,
			1,
			0,
			0,
			1,
			0,
			2,
			0,
			0,
			0,
			0,
			0,
			4,
			0,
			1,
			164,
			0,
			0,
			0,
			0,
			164,
			0,
			1
		};
		/// <summary>
		/// flagsOverride is used only in mode 4; pass -1 to keep the header byte chosen from
		/// encryptionType.
		/// </summary>
		internal KerberosRequest(int flagsOverride) : base(WireResult.const_17)
		{
			this.flagsOverride = flagsOverride;
		}
		/// <summary>
		/// Must be called before any Kerberos step, because it allocates buffer and the random
		/// generator that WriteTo uses. It also reads the GSS client and credentials cache names
		/// from settings. sessionData is later copied unchanged into the mode 3 message.
		/// </summary>
		internal void Initialize(byte[] sessionData, OracleConnectionSettings settings)
		{
			this.useKerberos = true;
			this.buffer = new byte[4096];
			this.random = RandomNumberGenerator.Create();
			this.sessionData = sessionData;
			this.gssClient = settings.GetGssClient();
			this.credentialsCache = settings.GetCredentialsCache();
		}
		/// <summary>
		/// Returns a nonnegative int from four cryptographic random bytes by clearing the sign bit;
		/// callers shift right by 4 and keep the low byte, which takes bits 4 to 11.
		/// </summary>
		private int NextRandom()
		{
			byte[] bytes = new byte[4];
			this.random.GetBytes(bytes);
			return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
		}
		/// <summary>
		/// When ExceptionFactory.IsNullOrEmpty reports gssClient as empty, mode 3 reads all ticket
		/// data from DataProviderHandle instead of from a GSS context and a credential cache.
		/// </summary>
		private bool HasNoGssClient()
		{
			return ExceptionFactory.IsNullOrEmpty(this.gssClient);
		}
		/// <summary>
		/// Decodes a DER length at offset into length[0] and returns the number of bytes consumed.
		/// It returns 0 for no input, a truncated field, or a first byte other than 0 to 127, 129
		/// or 130. Example: 82 01 2C gives length 300 and returns 3, and 81 C8 gives 200 and
		/// returns 2. Zero is the failure signal for every caller.
		/// </summary>
		private static int ReadLength(byte[] data, int offset, int available, int[] length)
		{
			if (available == 0)
			{
				return 0;
			}
			int first = (int)data[offset] & 255;
			int result;
			if (first <= 127)
			{
				length[0] = first;
				result = 1;
			}
			else
			{
				if (first == 129)
				{
					if (available < 2)
					{
						result = 0;
						return result;
					}
					length[0] = ((int)data[offset + 1] & 255);
					result = 2;
					return result;
				}
				else
				{
					if (first != 130)
					{
						result = 0;
						return result;
					}
					if (available < 3)
					{
						result = 0;
						return result;
					}
					length[0] = (((int)data[offset + 1] & 255) << 8) + ((int)data[offset + 2] & 255);
					result = 3;
				}
			}
			return result;
		}
		/// <summary>
		/// Skips one tag byte and decodes the following length, returning the tag plus length bytes
		/// consumed, or 0 on failure. It does not check that the value fits in available.
		/// </summary>
		private static int ReadTagLength(byte[] data, int offset, int available, int[] length)
		{
			if (available == 0)
			{
				return 0;
			}
			int consumed = KerberosRequest.ReadLength(data, offset + 1, available - 1, length);
			if (consumed > 0)
			{
				consumed++;
			}
			return consumed;
		}
		/// <summary>
		/// Returns the size of a length field plus its value starting at offset, with no tag byte,
		/// or 0 when the length cannot be read or the value runs past available. Example: 03
		/// followed by three bytes returns 4.
		/// </summary>
		private static int GetLengthValueSize(byte[] data, int offset, int available)
		{
			int[] length = new int[1];
			int consumed = KerberosRequest.ReadLength(data, offset, available, length);
			int result;
			if (consumed <= 0)
			{
				result = 0;
			}
			else
			{
				available -= consumed;
				if (available < length[0])
				{
					result = 0;
				}
				else
				{
					result = consumed + length[0];
				}
			}
			return result;
		}
		/// <summary>
		/// Like GetLengthValueSize, but it starts at a tag byte, so it returns the size of a whole
		/// tag-length-value element; used to step over elements without looking inside.
		/// </summary>
		private static int GetElementSize(byte[] data, int offset, int available)
		{
			int[] length = new int[1];
			int consumed = KerberosRequest.ReadTagLength(data, offset, available, length);
			int result;
			if (consumed <= 0)
			{
				result = 0;
			}
			else
			{
				available -= consumed;
				if (available < length[0])
				{
					result = 0;
				}
				else
				{
					result = consumed + length[0];
				}
			}
			return result;
		}
		/// <summary>
		/// Digest over the padded plaintext; the 16-byte result is stored in bytes 8 to 23, which
		/// are zero while hashing.
		/// </summary>
		private static byte[] ComputeMd5(byte[] data, int offset, int count)
		{
			return new MD5CryptoServiceProvider().ComputeHash(data, offset, count);
		}
		/// <summary>
		/// DES-CBC encryption with no padding, so count must be a multiple of 8; callers pad first
		/// and pass a fresh eight-byte IV array.
		/// </summary>
		private static byte[] EncryptDes(byte[] data, int offset, int count, byte[] iv, byte[] key)
		{
			MemoryStream memoryStream = new MemoryStream();
			DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
			desProvider.Padding = PaddingMode.None;
			ICryptoTransform transform = desProvider.CreateEncryptor(key, iv);
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
			cryptoStream.Write(data, offset, count);
			byte[] result = memoryStream.ToArray();
			cryptoStream.Close();
			return result;
		}
		/// <summary>
		/// Prepends a DER tag and length to length bytes that already end at offset + 2048, and
		/// returns length plus the header size. Callers pass 2048 minus the bytes already placed to
		/// the right, so offset 2048 means the element ends at index 4096. With offset 2048, length
		/// 5 writes 5 at 4090 and the tag at 4089 and returns 7. Length 200 writes 200 at 3895, 129
		/// at 3894 and the tag at 3893, returning 203. Length 300 writes 44 at 3795, 1 at 3794, 130
		/// at 3793 and the tag at 3792, returning 304.
		/// </summary>
		private static int WriteTagLength(byte[] data, int offset, int length, byte tag)
		{
			offset += 2048 - length;
			if (length <= 255)
			{
				offset--;
				data[offset] = (byte)length;
				if (length > 127)
				{
					offset--;
					data[offset] = 129;
					length += 3;
				}
				else
				{
					length += 2;
				}
			}
			else
			{
				offset--;
				data[offset] = (byte)length;
				offset--;
				data[offset] = (byte)(length >> 8);
				offset--;
				data[offset] = 130;
				length += 4;
			}
			offset--;
			data[offset] = tag;
			return length;
		}
		/// <summary>
		/// Copies valueLength bytes of value so they end just left of the length bytes already
		/// present, then wraps both in one tag. Every call here passes length 0, so it encodes a
		/// single primitive or pre-encoded value and returns its full encoded size.
		/// </summary>
		private static int WriteElement(byte[] data, int offset, int length, byte tag, byte[] value, int valueLength)
		{
			int total = length + valueLength;
			Array.Copy(value, 0, data, offset + 2048 - total, valueLength);
			return KerberosRequest.WriteTagLength(data, offset, total, tag);
		}
		/// <summary>
		/// Writes value as two zero-padded decimal characters; for example 7 becomes 48 55 and 31
		/// becomes 51 49.
		/// </summary>
		private static void WriteTwoDigits(byte[] data, int offset, int value)
		{
			if (value >= 100)
			{
				data[1] = 42;
				data[offset] = 42;
			}
			else
			{
				if (value >= 10)
				{
					data[offset] = (byte)(value / 10 + 48);
					data[offset + 1] = (byte)(value % 10 + 48);
				}
				else
				{
					data[offset] = 48;
					data[offset + 1] = (byte)(value + 48);
				}
			}
		}
		/// <summary>
		/// Writes a year-sized value as four decimal characters, most significant first; for
		/// example 1234 gives 49 50 51 52.
		/// </summary>
		private static void WriteFourDigits(byte[] data, int offset, int value)
		{
			if (value >= 10000)
			{
				data[3] = 42;
				data[2] = 42;
				data[1] = 42;
				data[offset] = 42;
			}
			else
			{
				if (value >= 1000)
				{
					data[offset + 3] = (byte)(value % 10 + 48);
					value /= 10;
					data[offset + 2] = (byte)(value % 10 + 48);
					value /= 10;
					data[offset + 1] = (byte)(value % 10 + 48);
					data[offset] = (byte)(value / 10 + 48);
				}
				else
				{
					if (value >= 100)
					{
						data[offset] = 48;
						data[offset + 3] = (byte)(value % 10 + 48);
						value /= 10;
						data[offset + 2] = (byte)(value % 10 + 48);
						data[offset + 1] = (byte)(value / 10 + 48);
					}
					else
					{
						if (value >= 10)
						{
							data[offset] = 48;
							data[offset + 1] = 48;
							data[offset + 3] = (byte)(value % 10 + 48);
							data[offset + 2] = (byte)(value / 10 + 48);
						}
						else
						{
							data[offset] = 48;
							data[offset + 1] = 48;
							data[offset + 2] = 48;
							data[offset + 3] = (byte)value;
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes year, month, day, hour, minute and second characters followed by one terminator
		/// byte, 4 + 5 × 2 + 1 = 15 bytes in all, and returns position advanced by 15. No time zone
		/// conversion happens here.
		/// </summary>
		private static int WriteTime(DateTime time, byte[] data, int offset, int position)
		{
			KerberosRequest.WriteFourDigits(data, offset + position, time.Year);
			position += 4;
			KerberosRequest.WriteTwoDigits(data, offset + position, time.Month);
			position += 2;
			KerberosRequest.WriteTwoDigits(data, offset + position, time.Day);
			position += 2;
			KerberosRequest.WriteTwoDigits(data, offset + position, time.Hour);
			position += 2;
			KerberosRequest.WriteTwoDigits(data, offset + position, time.Minute);
			position += 2;
			KerberosRequest.WriteTwoDigits(data, offset + position, time.Second);
			position += 2;
			data[offset + position] = 90;
			position++;
			return position;
		}
		/// <summary>
		/// Places the 15 bytes so they end at offset + 2048, then wraps them twice: tag 24 gives 17
		/// bytes and the outer tag gives 19, which is returned. The 15 in the position expression
		/// must equal WriteTime's output length, or the text and its header would not line up.
		/// </summary>
		private static int WriteTimeElement(byte[] data, int offset, byte tag, DateTime time)
		{
			int length = KerberosRequest.WriteTime(time, data, offset + 2048 - 15, 0);
			length = KerberosRequest.WriteTagLength(data, offset, length, 24);
			return KerberosRequest.WriteTagLength(data, offset, length, tag);
		}
		/// <summary>
		/// Walks a DER token from the GSS context and returns one nested element. Entering a header
		/// only advances past the tag and length, while skipping advances past the whole element.
		/// The fixed steps are: enter, skip an element, skip a length-value, enter twice, skip
		/// three elements, enter, then copy the element at the next tag. Each failing step throws
		/// with its own number from 1 to 10.
		/// </summary>
		private static byte[] ExtractTicket(byte[] token)
		{
			int offset = 0;
			int remaining = token.Length;
			int[] length = new int[1];
			int consumed = KerberosRequest.ReadTagLength(token, 0, remaining, length);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(1);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.GetElementSize(token, offset, remaining);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(2);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.GetLengthValueSize(token, offset, remaining);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(3);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.ReadTagLength(token, offset, remaining, length);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(4);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.ReadTagLength(token, offset, remaining, length);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(5);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.GetElementSize(token, offset, remaining);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(6);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.GetElementSize(token, offset, remaining);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(7);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.GetElementSize(token, offset, remaining);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(8);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.ReadTagLength(token, offset, remaining, length);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(9);
			}
			offset += consumed;
			remaining -= consumed;
			consumed = KerberosRequest.ReadTagLength(token, offset, remaining, length);
			if (consumed == 0)
			{
				throw OracleExceptionFactory.CannotParseEncodedTicketError(10);
			}
			// The copy starts at offset without advancing past the last header, so the result
			// includes the final element's own tag and length bytes.
			byte[] ticket = new byte[length[0] + consumed];
			Array.Copy(token, offset, ticket, 0, length[0] + consumed);
			return ticket;
		}
		/// <summary>
		/// Used for the zeroed checksum slot and for the zero padding before hashing.
		/// </summary>
		private static void Fill(byte[] data, int offset, byte value, int count)
		{
			for (int i = 0; i < count; i++)
			{
				data[offset + i] = value;
			}
		}
		/// <summary>
		/// On the Kerberos path, modes 1 and 2 send fixed byte arrays and modes 3 and 4 build DER
		/// messages in buffer. On the NTS path only exchangeState 2 and 3 write anything.
		/// </summary>
		internal override void WriteTo(PacketWriter writer)
		{
			if (this.useKerberos)
			{
				// Taken once and used for the timestamps in modes 3 and 4.
				DateTime now = DateTime.UtcNow;
				// Ready-encoded DER integers that are passed as element contents; marker repeats
				// packetMarker for the length-prefixed Kerberos packets.
				byte[] version5 = new byte[]
				{
					2,
					1,
					5
				};
				byte[] integerOne = new byte[]
				{
					2,
					1,
					1
				};
				byte[] marker = new byte[]
				{
					173,
					190,
					239
				};
				// Fixed bytes written between the length field and sessionData in mode 3; its
				// length is part of the length field sum.
				byte[] kerberosHeader = new byte[]
				{
					10,
					32,
					1,
					0,
					0,
					1,
					0,
					0,
					1,
					0,
					4,
					0,
					0,
					0,
					0,
					0,
					2,
					0,
					3,
					0,
					2,
					0,
					4,
					0,
					4,
					0,
					0,
					0,
					4,
					0,
					4,
					0,
					1
				};
				switch (this.kerberosMode)
				{
				case 1:
				{
					byte[] negotiationHeader = new byte[]
					{
						173,
						190,
						239,
						0,
						164,
						10,
						32,
						1,
						0,
						0,
						4,
						0,
						0,
						4,
						0,
						3,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						5,
						10,
						32,
						1,
						0,
						0,
						8,
						0,
						1,
						0,
						0
					};
					writer.WriteBytes(negotiationHeader, 0, negotiationHeader.Length);
					// Six fresh random bytes sit between the fixed header and the fixed body, so
					// each mode 1 request differs.
					byte[] randomBytes = new byte[6];
					this.random.GetBytes(randomBytes);
					writer.WriteBytes(randomBytes, 0, randomBytes.Length);
					byte[] negotiationBody = new byte[]
					{
						0,
						18,
						0,
						1,
						222,
						173,
						190,
						239,
						0,
						3,
						0,
						0,
						0,
						4,
						0,
						4,
						0,
						1,
						0,
						1,
						0,
						2,
						0,
						1,
						0,
						5,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						5,
						10,
						32,
						1,
						0,
						0,
						2,
						0,
						3,
						224,
						225,
						0,
						2,
						0,
						6,
						252,
						255,
						0,
						1,
						0,
						2,
						1,
						0,
						9,
						0,
						0,
						75,
						69,
						82,
						66,
						69,
						82,
						79,
						83,
						53,
						0,
						2,
						0,
						2,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						5,
						10,
						32,
						1,
						0,
						0,
						12,
						0,
						1,
						0,
						17,
						6,
						16,
						12,
						15,
						10,
						11,
						8,
						2,
						1,
						3,
						0,
						3,
						0,
						2,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						5,
						10,
						32,
						1,
						0,
						0,
						3,
						0,
						1,
						0,
						3,
						1
					};
					writer.WriteBytes(negotiationBody, 0, negotiationBody.Length);
					break;
				}
				case 2:
				{
					// Fixed request whose reply, parsed by ReadFrom in mode 2, yields the service
					// principal stored in string_1.
					byte[] servicePrincipalRequest = new byte[]
					{
						173,
						190,
						239,
						0,
						50,
						10,
						32,
						1,
						0,
						0,
						1,
						0,
						0,
						1,
						0,
						4,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						5,
						10,
						32,
						1,
						0,
						0,
						4,
						0,
						4,
						0,
						0,
						0,
						0,
						0,
						4,
						0,
						4,
						0,
						0,
						0,
						2,
						0,
						1,
						0,
						2,
						0
					};
					writer.WriteBytes(servicePrincipalRequest, 0, servicePrincipalRequest.Length);
					break;
				}
				case 3:
				{
					byte[] encodedTicket = null;
					// Both branches must produce encodedTicket, serviceSessionKey, userName,
					// realm, ticketGrantingTicket, tgtSessionKey, encryptionType and ticketTimes,
					// which modes 3 and 4 depend on.
					if (this.HasNoGssClient())
					{
						// Every required value is checked for null and reported by name;
						// encryptionType from GetCount is taken unchecked.
						using (DataProviderHandle handle = new DataProviderHandle(this.string_1))
						{
							encodedTicket = handle.ReadBlock(0);
							if (encodedTicket == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("encoded ticket");
							}
							this.serviceSessionKey = handle.GetData();
							if (this.serviceSessionKey == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("service ticket session key");
							}
							this.userName = handle.GetDescription();
							if (this.userName == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("username");
							}
							this.realm = handle.GetName();
							if (this.realm == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("realm");
							}
							this.ticketGrantingTicket = handle.GetHash();
							if (this.ticketGrantingTicket == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("ticket-granting-ticket");
							}
							this.tgtSessionKey = handle.GetSignature();
							if (this.tgtSessionKey == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("ticket-granting-ticket session key");
							}
							this.encryptionType = handle.GetCount();
							this.ticketTimes = handle.GetOffsets();
							if (this.ticketTimes == null)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("ticket-granting-ticket times");
							}
						}
					}
					else
					{
						// The GSS token is obtained for the principal in string_1 and then reduced
						// by ExtractTicket to a single element.
						using (GssContext gssContext = new GssContext(this.gssClient, this.string_1))
						{
							encodedTicket = gssContext.ProcessToken(null);
						}
						encodedTicket = KerberosRequest.ExtractTicket(encodedTicket);
						string cachePath = this.credentialsCache;
						// An empty credentialsCache setting falls back to krb5cc_ plus the user
						// name inside USERPROFILE, or inside a per-user folder built from the user
						// name when that variable is absent.
						if (cachePath.Length == 0)
						{
							string profileDirectory = Environment.GetEnvironmentVariable("USERPROFILE");
							if (profileDirectory == null)
							{
								profileDirectory = string.Format("C:\\Documents and Settings\\{0}", Environment.UserName);
							}
							cachePath = profileDirectory + "\\krb5cc_" + Environment.UserName;
						}
						using (CredentialCache cache = new CredentialCache(cachePath))
						{
							cache.method_0();
							this.ticketGrantingTicket = cache.method_2(out this.realm, out this.userName, out this.tgtSessionKey, null);
							this.encryptionType = 1L;
							// string_1 must have the form service/host, as ReadFrom in mode 2
							// builds it; without a slash the step fails before the service key is
							// fetched.
							int separatorIndex = this.string_1.IndexOf("/");
							if (separatorIndex == -1)
							{
								throw OracleExceptionFactory.MissingRequiredKerberosInfoError("service principal name");
							}
							string serviceName = this.string_1.Substring(0, separatorIndex);
							string hostName = this.string_1.Substring(separatorIndex + 1);
							// Fresh four-element array handed to method_1 to receive values; mode
							// 4 reads indexes 1 to 3.
							this.ticketTimes = new long[4];
							this.serviceSessionKey = cache.method_1(serviceName, hostName, 1, this.ticketTimes);
						}
					}
					// Encoded once here with the writer's encoding; mode 4 reuses these byte
					// arrays.
					this.realmBytes = writer.GetEncoding().GetBytes(this.realm);
					this.userNameBytes = writer.GetEncoding().GetBytes(this.userName);
					// The inner structure is built right to left. The timestamp under tag 165
					// occupies the last bytes of buffer, and each following call places its
					// element just before what is already there, using 2048 - totalLength as the
					// end position.
					int totalLength = KerberosRequest.WriteTimeElement(this.buffer, 2048, 165, now);
					int partLength = totalLength;
					byte[] sequenceNumber = new byte[]
					{
						2,
						3,
						0,
						0,
						0
					};
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 164, sequenceNumber, sequenceNumber.Length);
					// The sequence element ends right before the time element, so indexes 4096 -
					// partLength - 1 down to - 3 are the three trailing zero bytes of
					// sequenceNumber. Overwriting them after encoding gives a random value without
					// re-encoding. With a 19-byte time element these are 4076, 4075 and 4074.
					this.buffer[4096 - partLength - 1] = (byte)(this.NextRandom() >> 4);
					this.buffer[4096 - partLength - 2] = (byte)(this.NextRandom() >> 4);
					this.buffer[4096 - partLength - 3] = (byte)(this.NextRandom() >> 4);
					byte[] checksumValue = new byte[]
					{
						4,
						4,
						151,
						23,
						107,
						225
					};
					// The checksum value and integerOne are placed side by side, then wrapped
					// together under 48 and 163. The inner call passes 2048 - totalLength -
					// partLength so that the second element sits left of the first.
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 161, checksumValue, checksumValue.Length);
					int innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength - partLength, 0, 160, integerOne, integerOne.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength + innerLength, 48);
					totalLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength, 163);
					// The user name goes under 27, a 48 wrapper and 161, then beside integerOne
					// under 48 and 162. The realm follows under 161 and the version under 160.
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 27, this.userNameBytes, this.userNameBytes.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength, 48);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength, 161);
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength - partLength, 0, 160, integerOne, integerOne.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength + innerLength, 48);
					totalLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength, 162);
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 27, this.realmBytes, this.realmBytes.Length);
					totalLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - totalLength, partLength, 161);
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 160, version5, version5.Length);
					// totalLength is replaced rather than added to, because the wrapper includes
					// everything already counted; 48 and then 98 close the structure.
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 48);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 98);
					// Plaintext layout from index 0 is eight random bytes, a sixteen-byte zero
					// slot for the digest, then the encoded structure, zero-padded to a multiple
					// of eight. Example: a 101-byte structure gives 125 bytes, 125 & 7 = 5, so
					// three zeros make 128.
					for (int i = 0; i < 8; i++)
					{
						this.buffer[i] = (byte)(this.NextRandom() >> 4);
					}
					KerberosRequest.Fill(this.buffer, 8, 0, 16);
					int plainLength = 24;
					Array.Copy(this.buffer, 4096 - totalLength, this.buffer, plainLength, totalLength);
					plainLength += totalLength;
					partLength = (plainLength & 7);
					if (partLength != 0)
					{
						innerLength = 8 - partLength;
						KerberosRequest.Fill(this.buffer, plainLength, 0, innerLength);
						plainLength += innerLength;
					}
					// The digest covers the plaintext while the slot is still zero, and is then
					// written into that slot before encryption.
					byte[] digest = KerberosRequest.ComputeMd5(this.buffer, 0, plainLength);
					Array.Copy(digest, 0, this.buffer, 8, digest.Length);
					byte[] iv = new byte[8];
					byte[] encrypted = KerberosRequest.EncryptDes(this.buffer, 0, plainLength, iv, this.serviceSessionKey);
					// The ciphertext has the same length as the padded plaintext and is copied to
					// the end of buffer, where the next wrappers can prepend to it.
					Array.Copy(encrypted, 0, this.buffer, 4096 - plainLength, encrypted.Length);
					// The ciphertext goes under 4 and 162, beside desCbcMd5 under 160, and is then
					// wrapped with 48 and 164.
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, plainLength, 4);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 162);
					byte[] desCbcMd5 = new byte[]
					{
						2,
						1,
						3
					};
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 160, desCbcMd5, desCbcMd5.Length);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength + innerLength, 48);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 164);
					// The ticket is inserted as already-encoded bytes under 163; apOptions,
					// messageType and version5 are added to its left, and the result is closed
					// with 48 and 110.
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 163, encodedTicket, encodedTicket.Length);
					byte[] apOptions = new byte[]
					{
						3,
						5,
						0,
						0,
						0,
						0,
						0
					};
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 162, apOptions, apOptions.Length);
					byte[] messageType = new byte[]
					{
						2,
						1,
						14
					};
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 161, messageType, messageType.Length);
					totalLength += KerberosRequest.WriteElement(this.buffer, 2048 - totalLength, 0, 160, version5, version5.Length);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 48);
					totalLength = KerberosRequest.WriteTagLength(this.buffer, 2048, totalLength, 110);
					// partLength keeps the message size without the trailer; it is written as its
					// own length field.
					partLength = totalLength;
					byte[] trailer = new byte[]
					{
						0,
						1
					};
					// The two trailer bytes are placed just left of the message, so one WriteBytes
					// call sends both.
					Array.Copy(trailer, 0, this.buffer, 4096 - trailer.Length - totalLength, trailer.Length);
					totalLength += trailer.Length;
					writer.WriteBytes(marker, 0, marker.Length);
					// The length field is a fixed sum of the marker, kerberosHeader, the constants
					// 1, 2, 4 and 2, and the trailer plus the message; changing any written array
					// requires changing this sum.
					writer.WriteInt16BigEndian(marker.Length + 1 + 2 + 4 + kerberosHeader.Length + 2 + totalLength);
					writer.WriteBytes(kerberosHeader, 0, kerberosHeader.Length);
					writer.WriteAllBytes(this.sessionData);
					writer.WriteInt16BigEndian(partLength);
					writer.WriteBytes(this.buffer, 4096 - totalLength, totalLength);
					break;
				}
				case 4:
				{
					// The first random byte is masked to 0 to 15, which keeps the top bit of the
					// three-byte DER integer clear so the integer stays positive.
					byte[] nonce = new byte[]
					{
						2,
						3,
						(byte)(this.NextRandom() >> 4 & 15),
						(byte)(this.NextRandom() >> 4),
						(byte)(this.NextRandom() >> 4)
					};
					// Mode 4 first builds a tail at the end of buffer, the nonce under 163 and the
					// time under 162. The body fields go to its left with 2048 - tailLength -
					// bodyLength as their end position, working from tag 169 down to 160.
					int tailLength = KerberosRequest.WriteElement(this.buffer, 2048, 0, 163, nonce, nonce.Length);
					tailLength += KerberosRequest.WriteTimeElement(this.buffer, 2048 - tailLength, 162, now);
					int bodyLength = 0;
					// The realm and the name krbtgt form a two-string sequence; the realm is
					// written first, so it ends up second.
					int partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 27, this.realmBytes, this.realmBytes.Length);
					byte[] krbtgtName = writer.GetEncoding().GetBytes("krbtgt");
					int innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength - partLength, 0, 27, krbtgtName, krbtgtName.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength + innerLength, 48);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 161);
					byte[] principalNameType = new byte[]
					{
						2,
						1,
						1
					};
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength - partLength, 0, 160, principalNameType, principalNameType.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength + innerLength, 48);
					bodyLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 169);
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 27, this.realmBytes, this.realmBytes.Length);
					bodyLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 168);
					// Each stored time is read as DateTime ticks and moved forward 1600 years:
					// index 3 goes under 167, index 2 under 166 and index 1 under 165. Index 0 is
					// not used here.
					bodyLength += KerberosRequest.WriteTimeElement(this.buffer, 2048 - tailLength - bodyLength, 167, new DateTime(this.ticketTimes[3]).AddYears(1600));
					bodyLength += KerberosRequest.WriteTimeElement(this.buffer, 2048 - tailLength - bodyLength, 166, new DateTime(this.ticketTimes[2]).AddYears(1600));
					bodyLength += KerberosRequest.WriteTimeElement(this.buffer, 2048 - tailLength - bodyLength, 165, new DateTime(this.ticketTimes[1]).AddYears(1600));
					byte[] kdcOptions = new byte[]
					{
						3,
						5,
						0,
						64,
						224,
						0,
						0
					};
					bodyLength += KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 163, kdcOptions, kdcOptions.Length);
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 27, this.userNameBytes, this.userNameBytes.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 48);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 161);
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength - partLength, 0, 160, integerOne, integerOne.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength + innerLength, 48);
					bodyLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 162);
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 27, this.realmBytes, this.realmBytes.Length);
					bodyLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 161);
					// tgtSessionKey under 4 and 161, with encryptionType truncated to a byte as
					// the key type under 160, forms the element tagged 160.
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength, 0, 4, this.tgtSessionKey, this.tgtSessionKey.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 161);
					byte[] keyType = new byte[]
					{
						2,
						1,
						(byte)this.encryptionType
					};
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - bodyLength - partLength, 0, 160, keyType, keyType.Length);
					partLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength + innerLength, 48);
					bodyLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength - bodyLength, partLength, 160);
					// Three wrappers go around the body alone; only then is the tail included
					// under 48, and the result is closed under 125.
					bodyLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength, bodyLength, 48);
					bodyLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength, bodyLength, 48);
					bodyLength = KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength, bodyLength, 160);
					bodyLength = KerberosRequest.WriteTagLength(this.buffer, 2048, bodyLength + tailLength, 48);
					bodyLength = KerberosRequest.WriteTagLength(this.buffer, 2048, bodyLength, 125);
					// Uses the same confounder, digest and DES sequence as mode 3, again keyed
					// with serviceSessionKey; the ciphertext replaces the plaintext structure at
					// the end of buffer.
					for (int j = 0; j < 8; j++)
					{
						this.buffer[j] = (byte)(this.NextRandom() >> 4);
					}
					KerberosRequest.Fill(this.buffer, 8, 0, 16);
					int plainLength = 24;
					Array.Copy(this.buffer, 4096 - bodyLength, this.buffer, plainLength, bodyLength);
					plainLength += bodyLength;
					partLength = (plainLength & 7);
					if (partLength != 0)
					{
						innerLength = 8 - partLength;
						KerberosRequest.Fill(this.buffer, plainLength, 0, innerLength);
						plainLength += innerLength;
					}
					byte[] digest = KerberosRequest.ComputeMd5(this.buffer, 0, plainLength);
					Array.Copy(digest, 0, this.buffer, 8, digest.Length);
					byte[] iv = new byte[8];
					byte[] encrypted = KerberosRequest.EncryptDes(this.buffer, 0, plainLength, iv, this.serviceSessionKey);
					Array.Copy(encrypted, 0, this.buffer, 4096 - plainLength, encrypted.Length);
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, plainLength, 4);
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, tailLength, 162);
					byte[] desCbcMd5 = new byte[]
					{
						2,
						1,
						3
					};
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength, 0, 160, desCbcMd5, desCbcMd5.Length);
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, tailLength + innerLength, 48);
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, tailLength, 163);
					// WriteElement with tag 48 wraps the stored ticket-granting ticket bytes in a
					// sequence, and tag 162 then wraps that.
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength, 0, 48, this.ticketGrantingTicket, this.ticketGrantingTicket.Length);
					tailLength += KerberosRequest.WriteTagLength(this.buffer, 2048 - tailLength, innerLength, 162);
					byte[] messageType = new byte[]
					{
						2,
						1,
						22
					};
					innerLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength, 0, 161, messageType, messageType.Length);
					partLength = KerberosRequest.WriteElement(this.buffer, 2048 - tailLength - innerLength, 0, 160, version5, version5.Length);
					// The final message holds the version, message type, ticket part and encrypted
					// part under 48 and 118.
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, tailLength + partLength + innerLength, 48);
					tailLength = KerberosRequest.WriteTagLength(this.buffer, 2048, tailLength, 118);
					writer.WriteBytes(marker, 0, marker.Length);
					byte[] tgsHeader = new byte[]
					{
						11,
						16,
						6,
						0,
						0,
						1,
						0,
						0,
						1,
						0,
						1,
						0,
						0,
						0,
						0,
						4,
						239,
						0,
						1
					};
					// Byte 16 of tgsHeader starts as 239. A flagsOverride of -1 keeps it unless
					// encryptionType is 3, in which case 176 is used; any other flagsOverride
					// replaces it.
					if (this.flagsOverride == -1)
					{
						if (this.encryptionType == 3L)
						{
							tgsHeader[16] = 176;
						}
					}
					else
					{
						tgsHeader[16] = (byte)this.flagsOverride;
					}
					// The length field counts the marker, one and two fixed bytes, tgsHeader and
					// the message.
					writer.WriteInt16BigEndian(marker.Length + 1 + 2 + tgsHeader.Length + tailLength);
					writer.WriteBytes(tgsHeader, 0, tgsHeader.Length);
					writer.WriteBytes(this.buffer, 4096 - tailLength, tailLength);
					break;
				}
				}
			}
			else
			{
				switch (this.exchangeState)
				{
				case 2:
					// payload is replaced by its stripped token before any length is computed, so
					// each call in this state strips whatever payload currently holds.
					this.payload = this.ParseNtsToken(this.payload);
					writer.WriteBytes(this.packetMarker, 0, this.packetMarker.Length);
					// The token length appears twice, little-endian and then big-endian, separated
					// by two zero bytes and followed by the value 1; the leading length field
					// counts all of these plus the marker and the header.
					writer.WriteInt16BigEndian(1 + this.packetMarker.Length + 2 + KerberosRequest.ntsHeader.Length + 2 + 2 + 2 + 2 + this.payload.Length);
					writer.WriteBytes(KerberosRequest.ntsHeader, 0, KerberosRequest.ntsHeader.Length);
					writer.WriteInt16LittleEndian((short)this.payload.Length);
					writer.WriteZeros(2);
					writer.WriteInt16BigEndian((short)this.payload.Length);
					writer.WriteInt16BigEndian(1);
					writer.WriteBytes(this.payload, 0, this.payload.Length);
					break;
				case 3:
					// The final NTS step sends payload unchanged behind defaultHeader.
					writer.WriteAllBytes(this.defaultHeader);
					writer.WriteAllBytes(this.payload);
					break;
				}
			}
		}
		/// <summary>
		/// Parses the reply to the step just written by skipping fixed byte counts, so any change
		/// in the reply layout shifts every later read.
		/// </summary>
		internal override void ReadFrom(PacketReader reader)
		{
			if (this.useKerberos)
			{
				switch (this.kerberosMode)
				{
				case 1:
				{
					// Mode 1 expects the mechanism name, prefixed by its length, after 80 bytes
					// and fails unless it matches KERBEROS5 ignoring case.
					reader.Skip(80);
					int nameLength = reader.ReadByte();
					reader.Skip(2);
					string mechanism = reader.ReadString(nameLength);
					if (!StringComparer.InvariantCultureIgnoreCase.Equals(mechanism, "KERBEROS5"))
					{
						throw OracleExceptionFactory.OsAuthNotSupportedError();
					}
					reader.Skip(66);
					break;
				}
				case 2:
				{
					// Reads two byte-length-prefixed names and joins them as service/host in
					// string_1, which mode 3 splits at the first slash.
					reader.Skip(21);
					int serviceLength = reader.ReadByte();
					reader.Skip(2);
					string serviceName = reader.ReadString(serviceLength);
					reader.Skip(1);
					int hostLength = reader.ReadByte();
					reader.Skip(2);
					string hostName = reader.ReadString(hostLength);
					this.string_1 = serviceName + "/" + hostName;
					this.exchangeState = 2;
					break;
				}
				case 3:
				case 4:
					// For modes 3 and 4, a nonzero byte after the first 11 signals failure, and
					// the 16-bit big-endian code six bytes further on is reported.
					reader.Skip(11);
					if (reader.ReadByte() != 0)
					{
						reader.Skip(6);
						int errorCode = reader.ReadBigEndianInt16();
						throw OracleExceptionFactory.ServerErrorForKerberosError(errorCode);
					}
					break;
				}
			}
			else
			{
				switch (this.exchangeState)
				{
				case 0:
					// State 0 checks for NTS at a fixed position, ignoring case, before moving to
					// state 2.
					reader.Skip(83);
					if (string.Compare(reader.ReadString(3), "NTS", true) != 0)
					{
						throw OracleExceptionFactory.OsAuthNotSupportedError();
					}
					reader.Skip(38);
					reader.ReadByte();
					this.exchangeState = 2;
					break;
				case 1:
					// State 1 takes the rest of the packet after 48 bytes as string_1.
					reader.Skip(48);
					this.string_1 = reader.ReadRemainingString();
					this.exchangeState = 2;
					break;
				case 2:
					// No bytes are read here; only the state advances to 3.
					this.exchangeState = 3;
					break;
				}
			}
		}
		internal byte[] GetPayload()
		{
			return this.payload;
		}
		internal void SetPayload(byte[] payload)
		{
			this.payload = payload;
		}
		/// <summary>
		/// Enters seven nested tag-length headers and requires the seventh's declared length to
		/// equal exactly the bytes left, then drops a further 58 bytes and returns the rest.
		/// Example: 100 bytes with seven two-byte headers leaves 86, so the last length must be 86
		/// and 28 bytes are returned. Failures throw with the step number.
		/// </summary>
		private byte[] ParseNtsToken(byte[] data)
		{
			byte[] token = data;
			int remaining = data.Length;
			int[] length = new int[1];
			int offset = 0;
			for (int index = 1; index < 8; index++)
			{
				int consumed = KerberosRequest.ReadTagLength(token, offset, remaining, length);
				if (consumed <= 0)
				{
					throw new Exception("Error in: Parse token " + index);
				}
				offset += consumed;
				remaining -= consumed;
			}
			if (length[0] != remaining)
			{
				throw new Exception("Error in: Parse token 8");
			}
			offset += 58;
			remaining -= 58;
			byte[] result = new byte[remaining];
			Array.Copy(token, offset, result, 0, remaining);
			return result;
		}
	}
}
