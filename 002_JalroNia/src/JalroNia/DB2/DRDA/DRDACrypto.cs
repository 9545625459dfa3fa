/*
 * Performs a Diffie-Hellman key agreement for a DRDA connection, then encrypts and decrypts with
 * DES in CBC mode using PKCS7 padding. GetConnectionKey draws a random private exponent and
 * produces the client public value. Once the caller sets ServerPublicKey, GetSharedSessionKey
 * yields the shared secret, and DeriveDESKey and DeriveDESInitVector build the key and IV from
 * bytes the caller supplies. Both derive methods must run before Cipher, Encryptor or Decryptor is
 * first read, because the cipher and transforms are built once and then cached. The streaming
 * decrypt methods share m_extraBytes and m_extraBytesLength to carry a partial block from one call
 * to the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;

using MiviTra.Utility;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// DRDACrypto.
	/// Enable security features in the connection process.
	/// </summary>
	internal class DRDACrypto
	{
		private const string footprint = "$Revision:   1.0  $";
		/// <summary>
		/// Diffie-Hellman algorithm is used to exchange keys and generate a share secret
		/// between 2 communicating peers.
		/// The alogorithm uses 2 constant values (generator and prime) and a private key to
		/// generate public keys that are exchanged and used by the peers to calculate the
		/// share secret.
		/// </summary>
	
		private MiviTra.Utility.BigInteger m_largePrime = new MiviTra.Utility.BigInteger(DRDA.DRDAConstants.DHPrime, 16);
		/// <summary>
		/// Like m_largePrime above, this is parsed from base-16 text, and every modPow in this
		/// class reduces modulo that prime.
		/// </summary>
		private MiviTra.Utility.BigInteger m_generator = new MiviTra.Utility.BigInteger(DRDA.DRDAConstants.DHGenerator, 16);
		/// <summary>
		/// The caller sets this from the server's reply before calling GetSharedSessionKey, which
		/// rejects a value of zero.
		/// </summary>
		internal MiviTra.Utility.BigInteger ServerPublicKey; 
		internal MiviTra.Utility.BigInteger ClientPublicKey; 
		/// <summary>
		/// Each GetConnectionKey call replaces this, so GetSharedSessionKey must run against the
		/// same private value whose public value was sent to the server.
		/// </summary>
		internal MiviTra.Utility.BigInteger ClientPrivateKey;
		private MiviTra.Utility.BigInteger m_sharedSecret;

		/// <summary>
		/// DeriveDESKey fills this field and DeriveDESInitVector fills DESInitVector; Cipher stays
		/// null until both are non-null.
		/// </summary>
		internal byte[] DESKey;
		internal byte[] DESInitVector;

		// Cipher to be used for encryption and decryption
		private static CipherMode m_mode = CipherMode.CBC;
		/// <summary>
		/// Mode and padding are static, so every instance builds its cipher with CBC chaining and
		/// PKCS7 padding.
		/// </summary>
		private static PaddingMode m_padding = PaddingMode.PKCS7;

		/// <summary>
		/// These are built on first use and reused afterwards, so a later change to DESKey or
		/// DESInitVector does not reach an existing cipher or transform.
		/// </summary>
		private DES m_cipher = null;
		private ICryptoTransform m_decryptor = null;
		private ICryptoTransform m_encryptor = null;

		/// <summary>
		/// Holds ciphertext that did not fill a whole unit in a streaming decrypt call, and
		/// m_extraBytesLength counts its valid bytes. DESDecryptUpdate allocates it at one block
		/// and DESDecryptUpdate2 at two blocks, on first need.
		/// </summary>
		private byte[] m_extraBytes;
		private int m_extraBytesLength;

		/// <summary>
		/// Random source backed by a cryptographic random number generator.
		/// </summary>
		private sealed class SecureRandom : Random
		{
			private readonly RandomNumberGenerator m_rng = RandomNumberGenerator.Create();

			/// <summary>
			/// Reads four random bytes as an unsigned 32-bit value and divides by 2^32, which gives
			/// a double in [0, 1). Bytes that read as 2147483648 yield 0.5.
			/// </summary>
			protected override double Sample()
			{
				byte[] bytes = new byte[4];
				m_rng.GetBytes(bytes);
				return BitConverter.ToUInt32(bytes, 0) / 4294967296.0;
			}

			public override int Next()
			{
				// Scales the sample into 0 through int.MaxValue - 1; a sample of 0.5 gives
				// 1073741823 after truncation.
				return (int)(Sample() * int.MaxValue);
			}

			public override void NextBytes(byte[] buffer)
			{
				// Fills the whole buffer straight from the generator, without going through
				// Sample.
				m_rng.GetBytes(buffer);
			}
		}

		internal DES Cipher {
			get {
				// Both the key and the IV must be present; otherwise nothing is built and the
				// property returns null.
				if (m_cipher == null && DESKey != null && DESInitVector != null)
				{
					m_cipher = DES.Create();
					m_cipher.Mode = m_mode;
					m_cipher.Padding = m_padding;
					m_cipher.Key = DESKey;
					m_cipher.IV = DESInitVector;
				}
				return m_cipher;
			}
		}

		public ICryptoTransform Decryptor
        {
            get
            { 
				// One transform object serves every decrypt method, so the streaming calls
				// continue a single CBC chain across calls.
				if (m_decryptor == null)
				{
					m_decryptor = Cipher.CreateDecryptor();
				}
				return m_decryptor;
            }
        }
		
		public ICryptoTransform Encryptor
        {
            get
            { 
				if (m_encryptor == null)
				{
					m_encryptor = Cipher.CreateEncryptor();
				}
				return m_encryptor;
            }
        }

		internal DRDACrypto()
		{
		}

		/// <summary>
		/// Create a random private key and use the Diffie-Hellman algorithm to create the public key.
		/// </summary>
		/// <returns>byte[]</returns>
		internal byte[] GetConnectionKey()
		{
			// genRandomBits fills a 255-bit value from the SecureRandom source. The public value
			// is generator^private mod prime, returned in the BigInteger's byte form so it can be
			// sent to the server.
			ClientPrivateKey = new BigInteger();
			
			// Create a random private 255 bit key
			ClientPrivateKey.genRandomBits(255, new SecureRandom());

			// Create a public key based on the private key just generated
			ClientPublicKey = m_generator.modPow(ClientPrivateKey, m_largePrime);

			return ClientPublicKey.getBytes();
		}

		/// <summary>
		/// Gets the shared session key.
		/// </summary>
		/// <returns>byte[]</returns>
		internal byte[] GetSharedSessionKey()
		{
			// A server public value of zero ends the exchange with a SECMEC_NOT_SUPPORTED reason.
			// Otherwise the secret is serverPublic^clientPrivate mod prime, which equals what the
			// server computes from ClientPublicKey and its own private value.
			if (ServerPublicKey == 0)
				throw DB2Exception.CreateReasonException(DB2ExceptionReason.SECMEC_NOT_SUPPORTED, new string[0]);

			// Diffie-Hellman key exchange - using Diffie-Hellman algorithm we calculate a shared secret
			m_sharedSecret = ServerPublicKey.modPow(ClientPrivateKey, m_largePrime);
			
			// Return the shared secret to caller
			return m_sharedSecret.getBytes();
		}

		/// <summary>
		/// DeriveDESKey.
		/// Derives a DES key from its long (32 bytes) keyValue 
		/// in big endian formatted long byte representation.
		/// </summary>
		/// <param name="initValue"></param>
		/// <returns>byte[]</returns>
		internal byte[] DeriveDESKey(byte[] initValue)
		{
			// Takes the eight bytes at offsets 12 through 19 of initValue, so initValue needs at
			// least 20 bytes. Each byte keeps its top seven bits, and its low bit is chosen to
			// give the byte odd parity.
			byte[] key = new byte[8];

			for (int i=0;i<8;i++)
			{
				byte key_Byte = initValue[i+12];
				byte bits;
				int count = 0;

				// Counts the set bits among the top seven by shifting each one into the high
				// position. For 0x6A the top seven bits 0110101 hold four ones, so the low bit
				// becomes 1 and the key byte is 0x6B.
				for (int j=0;j<7;j++)
				{
					if ((key_Byte & (128)) == (128))
						count++;
					key_Byte <<= 1;	
				}
						
				if ((count & 1) == 1)
					bits = 0;
				else
					bits = 1;

				key[i] = (byte)((initValue[i+12] & 0xFE) | bits);
			}
			// Storing the key on the instance is what lets the Cipher property pick it up.
			this.DESKey = key;
			return DESKey;
		}

		/// <summary>
		/// DeriveDESInitVector.
		/// Derives a DES Init Vector from a sequence of bytes
		/// </summary>
		/// <param name="initValue"></param>
		/// <returns>byte[]</returns>
		internal byte[] DeriveDESInitVector (byte[] initValue) 
		{
			// A seed shorter than 8 bytes is copied as is and padded with zeros; a 5-byte seed
			// gives its five bytes followed by three zero bytes.
			byte[] iv = new byte[8];
			// if random seed size is less than 8.
			int seedArrayLength = initValue.Length;

			if (seedArrayLength < 8)
			{
				for (int i = 0; i < 8; i++)
				{
					if (i <= seedArrayLength - 1)
						iv[i] = initValue[i];
					else
						iv[i] = new byte();
				}
			}
			else
			{
				// A longer seed gives the 8 bytes at its middle. For 32 bytes, j = 16 - 4 = 12, so
				// bytes 12 through 19 are used, the same span DeriveDESKey reads. For a 9-byte
				// seed j is 0.
				int j = seedArrayLength / 2 - 4;
				for (int i = 0; i < 8; i++)
				{
					iv[i] = initValue[i + j];
				}
			}
			this.DESInitVector = iv;
			return DESInitVector;
		}

		internal byte[] DESEncrypt(string str, Encoding encoding)
		{
			// Encodes the string and encrypts it in one final-block call, so PKCS7 padding always
			// adds 1 to 8 bytes.
			byte[] plaintext   = encoding.GetBytes(str);
			byte[] ciphertext = this.Encryptor.TransformFinalBlock(plaintext, 0, plaintext.Length);
			return ciphertext;
		}

		internal int DESEncrypt(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			byte[] cipherText = this.Encryptor.TransformFinalBlock(input, inputOffset, inputLen);
			// The output array must have room for the padded result at outputOffset; GetOutputSize
			// gives that length.
			System.Array.Copy(cipherText, 0, output, outputOffset, cipherText.Length);
			return cipherText.Length;
		}

		internal int GetOutputSize(int inputLen)
		{
			int blockSize = this.Encryptor.OutputBlockSize;
			// PKCS7 always adds at least one byte, so the size rounds up to the next multiple
			// strictly above inputLen. With 8-byte blocks, 16 gives 24 and 13 gives 16.
			return (inputLen / blockSize + 1) * blockSize;
		}

		public string DESDecrypt(byte[] ciphertext, Encoding encoding)
		{
			// TransformFinalBlock strips the padding before the bytes are decoded.
			return encoding.GetString(this.Decryptor.TransformFinalBlock(ciphertext, 0, ciphertext.Length));
		}

		internal int DESDecrypt(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			byte[] plaintext = this.Decryptor.TransformFinalBlock(input, inputOffset, inputLen);
			System.Array.Copy(plaintext, 0, output, outputOffset, plaintext.Length);
			return plaintext.Length;
		}
		
		/*
		 * Why does CrytpoStream.Read (and TransformStream.ReadForm) always read one block, unless 
		 * the current block count is 0?  We can't be expected to read whatever the size is there,
		 * so this is YAIF ("yet another Input Fix" from ADO.NET).  We can't take advantage of the
		 * transformStream.Read or transformStream.ReadByte calls, so we'll have to implement our
		 * own separate routines for DESDecryptUpdate():
		 */

		internal int BlockSize
		{
			get { return this.Decryptor.InputBlockSize; }
		}

		/// <summary>
		/// Performs partial encryption or decryption of the provided data block by block using this 
		/// object's key value.  Note that the block size assumes the original key size (64-bit), but 
		/// the actual block size may vary for this object depending on what type of key it was given
		/// (DES is currently the only type).
		/// </summary>
		/// <param name="input">The array of characters to be encrypted or decrypted</param>
		/// <param name="inputOffset">Offset of starting point in the input msg</param>
		/// <param name="inputLen">Number of bytes to be processed from the input msg</param>
		/// <param name="output">The array of bytes resulting from the encryption/decryption process</param>
		/// <param name="outputOffset">Offset of starting point of the output msg</param>
		/// <returns>The length of output msg</returns>
		internal int DESDecryptUpdate(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			// Decrypts whole blocks only and never calls TransformFinalBlock, so the stream must
			// be finished with DESDecryptUpdateFinal. The input range is copied first so that all
			// offsets below count from zero.
			int totNrBytesProcessed = 0;
			int nrBytesProcessed = 0;
			byte[] buf1 = new byte[inputLen];
			System.Array.Copy (input, inputOffset, buf1, 0, inputLen);
			int inOff = 0;
			int inLen = inputLen;
			int outOff = outputOffset;
			int bs = this.BlockSize;

			// Send any bytes left from a previous call first.
			if (this.m_extraBytesLength > 0) 
			{
				// Tops up the carried partial block from the start of this input. With 8-byte
				// blocks and 3 carried bytes, 5 input bytes are taken, and the input must hold at
				// least that many or Array.Copy throws.
				if (this.m_extraBytesLength != bs)
				{
					System.Array.Copy (buf1, inOff, this.m_extraBytes, this.m_extraBytesLength, bs - this.m_extraBytesLength);
					inLen -= (bs - this.m_extraBytesLength);
					inOff += (bs - this.m_extraBytesLength);
					this.m_extraBytesLength += (bs - this.m_extraBytesLength);
				}
				nrBytesProcessed = this.Decryptor.TransformBlock(this.m_extraBytes, 0, this.m_extraBytesLength, output, outOff);
				totNrBytesProcessed += nrBytesProcessed;
				outOff += nrBytesProcessed;
				this.m_extraBytesLength = 0;
			}
 
			// Then do blocks until we run out or there are less than a block left over.
			while (inLen >= bs)  
			{
				nrBytesProcessed = this.Decryptor.TransformBlock(buf1, inOff, bs, output, outOff);
				totNrBytesProcessed += nrBytesProcessed;
				outOff += nrBytesProcessed;
				inOff += bs;
				inLen -= bs;
			}
			// A tail shorter than one block is saved for the next call. For example, 21 input
			// bytes with nothing carried feed 16 bytes and keep 5.
			if (inLen > 0) 
			{
				// Need to save the rest for next time.
				if (this.m_extraBytes == null)
				{
					this.m_extraBytes = new byte[bs];
				}
				System.Array.Copy (buf1, inOff, this.m_extraBytes, 0, inLen);
				this.m_extraBytesLength = inLen;
			}
			return totNrBytesProcessed;
		}

		/// <summary>
		/// DESDecryptUpdateFinal.
		/// Finishes a multiple-part encryption or decryption operation 
		/// Encrypts or decrypts any data that remains in a part-block buffer  
		/// </summary>
		/// <param name="input"></param>
		/// <param name="inputOffset"></param>
		/// <param name="inputLen"></param>
		/// <param name="output"></param>
		/// <param name="outputOffset"></param>
		/// <returns>Number of bytes written to the output</returns>
		internal int DESDecryptUpdateFinal(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			// Follows the same steps as DESDecryptUpdate but ends with TransformFinalBlock, so
			// padding is removed and any block the decryptor held back is released.
			int totNrBytesProcessed = 0;
			int nrBytesProcessed = 0;
			byte[] buf1 = new byte[inputLen];
			System.Array.Copy (input, inputOffset, buf1, 0, inputLen);
			int inOff = 0;
			int inLen = inputLen;
			int outOff = outputOffset;
			int bs = this.BlockSize;

			// Send any bytes left from a previous call first.
			if (this.m_extraBytesLength > 0) 
			{
				if (this.m_extraBytesLength != bs)
				{
					System.Array.Copy (buf1, inOff, this.m_extraBytes, this.m_extraBytesLength, bs - this.m_extraBytesLength);
					inLen -= (bs - this.m_extraBytesLength);
					inOff += (bs - this.m_extraBytesLength);
					this.m_extraBytesLength += (bs - this.m_extraBytesLength);
				}
				// When completing the carried block used up the whole input, that block is the
				// last one and is finished at once.
				if (inLen == 0)
				{
					byte[] finalBytes = this.Decryptor.TransformFinalBlock(this.m_extraBytes, 0, this.m_extraBytesLength);
					finalBytes.CopyTo(output, outOff);
					this.m_extraBytesLength = 0;
					return finalBytes.Length;
				}
 
				nrBytesProcessed = this.Decryptor.TransformBlock(this.m_extraBytes, 0, this.m_extraBytesLength, output, outOff);
				totNrBytesProcessed += nrBytesProcessed;
				outOff += nrBytesProcessed;
				this.m_extraBytesLength = 0;
			}
 
			// Then do blocks until we run out or there are less than a block left over.
			while (inLen > bs)  
			{
				nrBytesProcessed = this.Decryptor.TransformBlock(buf1, inOff, bs, output, outOff);
				totNrBytesProcessed += nrBytesProcessed;
				outOff += nrBytesProcessed;
				inOff += bs;
				inLen -= bs;
			}
			// The output of the final call, including any block held back earlier, is added to the
			// running count.
			byte[] finalBytes2 = this.Decryptor.TransformFinalBlock(buf1, inOff, inLen);
			finalBytes2.CopyTo(output, outOff);
			totNrBytesProcessed += finalBytes2.Length;
			return totNrBytesProcessed;
		}

		/// <summary>
		/// DESDecryptUpdate.
		/// Assumes that there's going to be more than one block coming in the buffer, and accounts
		/// for the lingering bits you get if a fraction of a block is left over.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="inputOffset"></param>
		/// <param name="inputLen"></param>
		/// <param name="output"></param>
		/// <param name="outputOffset"></param>
		/// <returns></returns>
		internal int DESDecryptUpdate2(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			// Works in units of two cipher blocks. A carried remainder is topped up from the start
			// of the input, and inOff then marks where the unread input begins.
			int inOff = 0;
			int totNrBytesProcessed = 0;	// Number of bytes processed so far

			// Less than two blocks possibly available in a combination of the input and the left over bytes

			// The goal is to always have a multiple of two blocks to process at one time

			int blockSize = (this.Decryptor.InputBlockSize) * 2;

			// With 8-byte cipher blocks the unit is 16; with 10 bytes carried, 6 input bytes
			// complete it.
			if (this.m_extraBytesLength > 0)
			{
				// If there is any left over bytes in the input
				if (this.m_extraBytesLength != blockSize)
				{
					inOff = blockSize - this.m_extraBytesLength;
					System.Array.Copy (input, inputOffset, m_extraBytes, this.m_extraBytesLength, inOff);
					this.m_extraBytesLength = blockSize;
				}
				// left over bytes should not be empty from this point forward
				totNrBytesProcessed = this.Decryptor.TransformBlock(this.m_extraBytes, 0, this.m_extraBytesLength, output, outputOffset);
				this.m_extraBytesLength = 0;
			}
 
			// inLen is the number of bytes to process from the input minus the number of bytes already processed from above. 
			
			// This will always be a multiple of 2 blocks

			int mult = (inputLen - inOff) / blockSize; // multiple of 2 blocks to be processed from input buffer
			// mult counts whole units left after inOff. For example, inputLen 40 with inOff 6
			// leaves 34, so mult is 2, 32 bytes are decrypted now and 2 are carried.
			int inLen = mult * blockSize; // number of bytes to be processed from input buffer

			if (inLen >= 0)
			{
				// assert inputLen - inLen - inOff >= 0  
				this.m_extraBytesLength = inputLen - inOff - inLen;
				if (this.m_extraBytesLength > 0 && this.m_extraBytes == null)
				{
					// The carry buffer is sized to one full two-block unit.
					this.m_extraBytes = new byte[blockSize];
				}
				// If there is more bytes than a multiple of two blocks store the left over bytes in the queue
				if (this.m_extraBytesLength > 0)
				{
					// The remainder is taken from the end of the input range, after the units
					// decrypted in this call.
					System.Array.Copy (input, inputOffset + inputLen - this.m_extraBytesLength, this.m_extraBytes, 0, this.m_extraBytesLength);
				}
				// process multiple blocks out of from the input into the output
				if (inLen > 0)
					totNrBytesProcessed += this.Decryptor.TransformBlock(input, inputOffset + inOff, inLen, output, outputOffset + totNrBytesProcessed);
			}
			return totNrBytesProcessed;
		}

		/// <summary>
		/// DESDecryptUpdateFinal2.
		/// Assumes that the library might contain some left over bytes and the input will not be
		/// a multiple of a block size.  Can account for left over bits from a previous operation.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="inputOffset"></param>
		/// <param name="inputLen"></param>
		/// <param name="output"></param>
		/// <param name="outputOffset"></param>
		/// <returns></returns>
		internal int DESDecryptUpdateFinal2(byte[] input, int inputOffset, int inputLen, byte[] output, int outputOffset)
		{
			// Finishes a stream begun with DESDecryptUpdate2. A carried unit is completed first.
			// Then everything left in the input goes to a single TransformFinalBlock call,
			// whatever its length in units.
			int inOff = 0;
			int totNrBytesProcessed = 0;	// Number of bytes processed so far

			// Less than two blocks possibly available in a combination of the input and the left over bytes

			// The goal is to always have a multiple of two blocks to process at one time

			int blockSize = (this.Decryptor.InputBlockSize) * 2;

			// Process any left over bytes from the previous cache library call

			if (this.m_extraBytesLength > 0)
			{
				// If there is any left over bytes in the input
				if (this.m_extraBytesLength != blockSize)
				{
					inOff = blockSize - this.m_extraBytesLength;
					System.Array.Copy (input, inputOffset, this.m_extraBytes, this.m_extraBytesLength, inOff);
					this.m_extraBytesLength = blockSize;
				}
				// only one block of bytes to process - the left over
				if (inOff == inputLen)
				{
					// Reached when inOff equals inputLen, meaning the input only completed the
					// carried unit, so that unit is the final one.
					byte[] finalBytes = this.Decryptor.TransformFinalBlock(this.m_extraBytes, 0, this.m_extraBytesLength);
                    System.Array.Copy(finalBytes, 0, output, outputOffset, finalBytes.Length);
                    totNrBytesProcessed += finalBytes.Length;
				}
				else
				{
					// left over bytes should not be empty from this point forward
					totNrBytesProcessed = this.Decryptor.TransformBlock(this.m_extraBytes, 0, this.m_extraBytesLength, output, outputOffset);
				}
                this.m_extraBytesLength = 0;
			}
 
			// inLen is the number of bytes to process from the input minus the number of bytes already processed from left over from previous call. 
			
			// This will be all the bytes remaining in the input

			int mult = (inputLen - inOff) / blockSize; // multiple of 2 blocks to be processed from input buffer
			// All remaining bytes are decrypted in the final call; inputLen 38 with inOff 6 sends
			// 32 bytes.
			int inLen = inputLen - inOff; // all remaining bytes are processed in the final call

			// process multiple blocks out of from the input into the output
			if (inLen > 0)
			{
				// Because inLen covers all the remaining input, this always sets the carried count
				// to zero.
				this.m_extraBytesLength = inputLen - inOff - inLen;
                // there is no extra bytes to process because there are two blocks to transform
				byte[] finalBytes = this.Decryptor.TransformFinalBlock(input, inputOffset + inOff, inLen);
                // The output goes after whatever the carried unit produced above.
                System.Array.Copy(finalBytes, 0, output, outputOffset + totNrBytesProcessed, finalBytes.Length);
                totNrBytesProcessed += finalBytes.Length;
			}
			return totNrBytesProcessed;
		}

		private string PrintBytes(byte[] bytes)
		{
			// Formats the bytes as bracketed, comma-separated hex values, such as [0A, FF].
			StringBuilder builder = new StringBuilder();
			builder.Append ("[");
			for (int i = 0; i < bytes.Length; i++)
			{
				builder.Append(UtilDataConversions.byteToHex(bytes[i]));
				if (i != bytes.Length-1)
					builder.Append(", ");
			}
			builder.Append ("]");
			return builder.ToString();
		}

		/// <summary>
		/// Formats the key value in a byte array according to the Network Security Architecture (SC08-1432-03)
		/// 32 byte format ... left most bytes are filled with blanks to make the key 32 bytes.
		/// </summary>
		/// <param name="key">BigInteger</param>
		/// <returns>byte[]</returns>
		private byte[] GetKeyBytes(BigInteger key) 
		{
			// When the byte form is longer than 32 and begins with a zero sign byte, the next 32
			// bytes are copied; 33 bytes starting with 0 give bytes 1 through 32. Otherwise the
			// byte form itself is returned, replacing the 32-byte array.
			byte[] keyBytes = new byte[32];

			// Allocate the key bytes to the return array.  
			// BigInteger can return the value of the key this way:
			//_length, _sign, _isNull, (32 or less bytes ... 33 bytes for xxxxxxxxxxxxxxxxyyyyyyyyyyyyyyyy (32*8 bits) where the first bit is zero
			// to distinguish if it is a positive number)
			if (key.getBytes().Length > 32 && key.getBytes()[0] == 0)
				System.Array.Copy(key.getBytes(), 1, keyBytes, 0, 32);
			else
				// Key.Bytes is less than 32 in length (maybe length of 32 including the number of bits + 
				// start indicator + 32 bytes of key 
				keyBytes = key.getBytes();
			
			return keyBytes;
		}
	}
}
