/*
 * Encrypts a login password of up to 30 bytes into a packet's header buffer, using an 8-byte seed
 * and a 256-entry key schedule. Encrypt builds the schedule on first use, then EncryptCore spreads
 * the password over a 32-byte padded key and passes each of its four 8-byte blocks to
 * EncryptBlock. EncryptBlock derives 16 two-byte subkeys from a seed-chosen schedule entry and
 * runs an 8-round Feistel cipher (Encipher). It then applies one more step per seed byte, either
 * another encipherment or a chained XOR. The schedule is per instance, while keyTable is static
 * and shared by all instances.
 */
namespace JalroNia.Sybase.TdsSecurity
{
    internal class PasswordCipher
    {
        /// <summary>
        /// Size in bytes of each keyTable entry and of the padded key; it holds four 8-byte cipher
        /// blocks.
        /// </summary>
        internal const int KeyScheduleSize = 32;
        private const int TableCount = 256;
        private const int BlockSize = 8;
        private const int WordSize = 4;
        private const int SubkeyCount = 16;
        private const byte KeyOffset = 87;
        private const byte PadByte = 92;
        private const int TableModulus = 254;
        private const int MaxKeyLength = 30;
        /// <summary>
        /// Value of state once Initialize has run; the constructor sets -1 so the first Encrypt
        /// builds the schedule.
        /// </summary>
        private const int Initialized = 1;

        /// <summary>
        /// One TdsBuffer per keyTable entry; Initialize fills the first 32 payload bytes of each,
        /// and EncryptBlock selects entries by seed bytes.
        /// </summary>
        private TdsBuffer[] keySchedule;
        private int state;
        private byte[] zeroWord = new byte[4];

        /// <summary>
        /// Static 256-entry table of 32-byte arrays, created once per process and read by every
        /// instance's Initialize.
        /// </summary>
        private static object[] keyTable = CreateKeyTable();

        internal PasswordCipher()
        {
            this.state = -1;
        }

        /// <summary>
        /// Returns 0 on success and -1 when any input is null or the seed is not 8 bytes; on
        /// success packetType receives the length read back from the header buffer, otherwise 0.
        /// </summary>
        internal int Encrypt(byte[] seed, int seedLength, byte[] password, int passwordLength, TdsPacket packet)
        {
            if (this.state != Initialized)
            {
                this.Initialize();
            }
            int length = 0;
            int result = -1;
            if (seed != null && password != null && packet != null)
            {
                // On null input EncryptCore is skipped, so result stays -1 and the packet is left
                // untouched.
                result = this.EncryptCore(seed, seedLength, password, passwordLength, packet.header, ref length) ? 0 : -1;
                packet.packetType = (byte)(result == 0 ? length : 0);
            }
            return result;
        }

        private bool EncryptCore(byte[] seed, int seedLength, byte[] password, int passwordLength, TdsBuffer buffer, ref int length)
        {
            length = -1;
            // The seed is used as exactly one 8-byte block in EncryptBlock, so any other length is
            // rejected before the buffer is written.
            if (seedLength != BlockSize)
            {
                return false;
            }
            int block, keyLength;
            byte[] padded;
            TdsBuffer target = buffer;
            // Passwords longer than 30 bytes are truncated; because 30 is less than 32, PadKey
            // never places two password bytes in the same slot.
            keyLength = passwordLength > MaxKeyLength ? MaxKeyLength : passwordLength;
            padded = new byte[KeyScheduleSize];
            this.PadKey(password, keyLength, seed, padded);
            for (block = 0; block < 4; block++)
            {
                // Block b reads padded bytes b*8 to b*8+7 and writes the same range of the
                // payload, and also selects that 8-byte slice of the schedule entry for its
                // subkeys.
                this.EncryptBlock(padded, block * BlockSize, seed, target.payload, block * BlockSize, block);
            }
            // The (possibly truncated) password length is stored next to the ciphertext.
            target.statusByte = (byte)keyLength;
            length = target._Deleted;
            return true;
        }

        private void DecodeKeyByte(byte value, ref byte target)
        {
            // Byte arithmetic wraps, so a stored byte of 20 decodes to 20 - 87 + 256 = 189.
            target = (byte)(value - KeyOffset);
        }

        private void CopyWord(byte[] dest, byte[] source, int offset)
        {
            dest[0] = source[offset];
            dest[1] = source[offset + 1];
            dest[2] = source[offset + 2];
            dest[3] = source[offset + 3];
        }

        private void Xor(int count, byte[] left, int leftOffset, byte[] right, int rightOffset, byte[] dest, int destOffset)
        {
            for (int index = 0; index < count; index++)
            {
                dest[destOffset + index] = (byte)(left[leftOffset + index] ^ right[rightOffset + index]);
            }
        }

        private byte RotateSum(byte first, byte second, byte third)
        {
            // Adds the three bytes mod 256 and rotates the sum left by two bits: a sum of 193
            // (11000001) gives 772 truncated to 4, plus 193 >> 6 = 3, so 7 (00000111).
            return (byte)((first + second + third) % 256 * 4 + ((first + second + third) % 256 >> 6));
        }

        private void SetPair(byte[] dest, byte first, byte second)
        {
            dest[0] = first;
            dest[1] = second;
        }

        private void SetWord(byte[] dest, byte b0, byte b1, byte b2, byte b3)
        {
            dest[0] = b0;
            dest[1] = b1;
            dest[2] = b2;
            dest[3] = b3;
        }

        /// <summary>
        /// Packs four 2-byte subkeys into one 8-byte whitening value, in argument order.
        /// </summary>
        private void CombinePairs(byte[] dest, byte[] p0, byte[] p1, byte[] p2, byte[] p3)
        {
            dest[0] = p0[0];
            dest[1] = p0[1];
            dest[2] = p1[0];
            dest[3] = p1[1];
            dest[4] = p2[0];
            dest[5] = p2[1];
            dest[6] = p3[0];
            dest[7] = p3[1];
        }

        private void CopyBlock(byte[] dest, int destOffset, byte[] source, int sourceOffset)
        {
            dest[destOffset] = source[sourceOffset];
            dest[destOffset + 1] = source[sourceOffset + 1];
            dest[destOffset + 2] = source[sourceOffset + 2];
            dest[destOffset + 3] = source[sourceOffset + 3];
            dest[destOffset + 4] = source[sourceOffset + 4];
            dest[destOffset + 5] = source[sourceOffset + 5];
            dest[destOffset + 6] = source[sourceOffset + 6];
            dest[destOffset + 7] = source[sourceOffset + 7];
        }

        private void JoinHalves(byte[] dest, byte[] left, byte[] right)
        {
            dest[0] = left[0];
            dest[1] = left[1];
            dest[2] = left[2];
            dest[3] = left[3];
            dest[4] = right[0];
            dest[5] = right[1];
            dest[6] = right[2];
            dest[7] = right[3];
        }

        private void SplitHalves(byte[] source, byte[] left, byte[] right)
        {
            left[0] = source[0];
            left[1] = source[1];
            left[2] = source[2];
            left[3] = source[3];
            right[0] = source[4];
            right[1] = source[5];
            right[2] = source[6];
            right[3] = source[7];
        }

        private byte SetBit(byte value, int position)
        {
            // Masks bit 8 - position, so positions 1 to 8 test bits 7 down to 0; the result is
            // nonzero exactly when that bit is set, e.g. value 0x85 at position 1 gives 0x80.
            return (byte)(value & 1 << 8 - position);
        }

        private void EncryptBlock(byte[] source, int sourceOffset, byte[] seed, byte[] dest, int destOffset, int index)
        {
            int i;
            byte flag;
            byte[] block = new byte[BlockSize];
            byte[] previous = new byte[BlockSize];
            object[] subkeys = new object[SubkeyCount];
            i = 0;
            for (; i < subkeys.Length; i++)
            {
                subkeys[i] = new byte[2];
            }
            // seed[0] % 254 + 2 lies in 2..255, so the first pass always uses an entry past 0 and
            // 1 and stays inside the 256-entry schedule.
            this.ExpandKey(this.keySchedule[seed[0] % TableModulus + 2].payload, index * BlockSize, subkeys);
            this.Encipher(source, sourceOffset, block, subkeys);
            i = 0;
            // Each seed byte i adds one step, chosen by bit 7 - i of that same byte.
            for (; i < BlockSize; i++)
            {
                flag = this.SetBit(seed[i], i + 1);
                // previous holds this step's input, since both branches write their result into
                // block.
                this.CopyBlock(previous, 0, block, 0);
                if (flag != 0)
                {
                    // The entry index is again in 2..255; for seed[1] = 10 at i = 1 it is (11 * 3)
                    // % 254 + 2 = 35.
                    this.ExpandKey(this.keySchedule[(seed[i] + i) * 3 % TableModulus + 2].payload, index * BlockSize, subkeys);
                    this.Encipher(previous, 0, block, subkeys);
                }
                else
                {
                    this.ChainXor(previous, seed, i, block);
                }
            }
            this.CopyBlock(dest, destOffset, block, 0);
        }

        private void ChainXor(byte[] block, byte[] seed, int index, byte[] output)
        {
            // Running XOR: each output byte is the XOR of seed[index] with every input byte up to
            // that position, e.g. seed byte 1 and inputs 2, 4 give 3 then 7.
            output[0] = (byte)(seed[index] ^ block[0]);
            for (int i = 1; i < BlockSize; i++)
            {
                output[i] = (byte)(output[i - 1] ^ block[i]);
            }
        }

        private void Encipher(byte[] input, int inputOffset, byte[] output, object[] subkeys)
        {
            byte[] block = new byte[BlockSize];
            byte[] whitening = new byte[BlockSize];
            byte[] left = new byte[BlockSize];
            byte[] right = new byte[BlockSize];
            byte[] saved = new byte[BlockSize];
            byte[] roundOutput = new byte[BlockSize];
            // Subkeys 8 to 11 whiten the input, 0 to 7 drive the rounds, and 12 to 15 whiten the
            // output.
            this.CombinePairs(whitening, (byte[])subkeys[8], (byte[])subkeys[9], (byte[])subkeys[10], (byte[])subkeys[11]);
            this.CopyBlock(block, 0, input, inputOffset);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            // Builds a mask of zeroWord followed by the block's first four bytes and XORs it over
            // the block, mixing the first half into the second.
            this.JoinHalves(whitening, this.zeroWord, block);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.SplitHalves(block, left, right);
            // Feistel round: the new right half is left XOR F(right, subkey), and the old right
            // half becomes the new left.
            for (int round = 1; round <= 8; round++)
            {
                this.CopyWord(saved, right, 0);
                this.RoundFunction(right, (byte[])subkeys[round - 1], roundOutput);
                this.Xor(WordSize, left, 0, roundOutput, 0, right, 0);
                this.CopyWord(left, saved, 0);
            }
            // The halves are swapped back after the last round before the closing mask and output
            // whitening.
            this.JoinHalves(block, right, left);
            this.JoinHalves(whitening, this.zeroWord, right);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.CombinePairs(whitening, (byte[])subkeys[12], (byte[])subkeys[13], (byte[])subkeys[14], (byte[])subkeys[15]);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.CopyBlock(output, 0, block, 0);
        }

        private void RoundFunction(byte[] word, byte[] subkey, byte[] output)
        {
            byte b0;
            // Each half of the 2-byte subkey is folded into one pair of input bytes before four
            // RotateSum steps, each using the result before it.
            byte b1 = (byte)(word[1] ^ subkey[0] ^ word[0]);
            byte b2 = (byte)(word[2] ^ subkey[1] ^ word[3]);
            b1 = this.RotateSum(b1, b2, (byte)1);
            b2 = this.RotateSum(b2, b1, (byte)0);
            b0 = this.RotateSum(word[0], b1, (byte)0);
            byte b3 = this.RotateSum(word[3], b2, (byte)1);
            this.SetWord(output, b0, b1, b2, b3);
        }

        /// <summary>
        /// Reads the 8 key bytes at offset as two words and runs 8 rounds; round r stores its
        /// 4-byte output as subkeys 2(r-1) and 2(r-1)+1, so round 3 fills subkeys 4 and 5.
        /// </summary>
        private void ExpandKey(byte[] key, int offset, object[] subkeys)
        {
            byte[] left = new byte[4];
            byte[] right = new byte[4];
            byte[] previous = new byte[4];
            byte[] zero = new byte[4];
            byte[] mixed = new byte[4];
            this.CopyWord(left, key, offset);
            this.CopyWord(right, key, offset + 4);
            this.CopyWord(previous, this.zeroWord, 0);
            this.CopyWord(zero, this.zeroWord, 0);
            for (int round = 1; round <= 8; round++)
            {
                this.CopyWord(previous, left, 0);
                this.CopyWord(left, right, 0);
                // mixed is the round's incoming right word XORed with the zero word, passed as the
                // mixing input of KeyRoundFunction.
                this.Xor(WordSize, right, 0, zero, 0, mixed, 0);
                this.KeyRoundFunction(previous, mixed, right);
                this.SetPair((byte[])subkeys[2 * (round - 1)], right[0], right[1]);
                this.SetPair((byte[])subkeys[2 * (round - 1) + 1], right[2], right[3]);
            }
        }

        /// <summary>
        /// Same shape as RoundFunction, but each RotateSum step takes one byte of the 4-byte mix
        /// word instead of a subkey byte.
        /// </summary>
        private void KeyRoundFunction(byte[] word, byte[] mix, byte[] output)
        {
            byte b0;
            byte b1 = (byte)(word[0] ^ word[1]);
            byte b2 = (byte)(word[2] ^ word[3]);
            b1 = this.RotateSum(b1, (byte)(b2 ^ mix[0]), (byte)1);
            b2 = this.RotateSum(b2, (byte)(b1 ^ mix[1]), (byte)0);
            b0 = this.RotateSum(word[0], (byte)(b1 ^ mix[2]), (byte)0);
            byte b3 = this.RotateSum(word[3], (byte)(b2 ^ mix[3]), (byte)1);
            this.SetWord(output, b0, b1, b2, b3);
        }

        private void PadKey(byte[] password, int passwordLength, byte[] seed, byte[] padded)
        {
            int i = 0;
            // Unused slots keep PadByte, so a short password still gives a full 32-byte key.
            for (; i < KeyScheduleSize; i++)
            {
                padded[i] = PadByte;
            }
            i = 0;
            for (; i < passwordLength; i++)
            {
                // Password bytes start at slot seed[0] % 32 and wrap; with seed[0] = 30 they land
                // in slots 30, 31, 0, 1 and so on.
                padded[(seed[0] + i) % KeyScheduleSize] = password[i];
            }
        }

        private void Initialize()
        {
            int i, j;
            object[] subkeys = new object[SubkeyCount];
            i = 0;
            for (; i < subkeys.Length; i++)
            {
                subkeys[i] = new byte[2];
            }
            this.keySchedule = new TdsBuffer[TableCount];
            i = 0;
            for (; i < this.keySchedule.Length; i++)
            {
                this.keySchedule[i] = new TdsBuffer();
            }
            // state is set before the schedule is filled, so this method runs at most once per
            // instance even though the work follows.
            this.state = Initialized;
            i = 0;
            // Entry 0 is keyTable[0] with 87 subtracted from each byte.
            for (; i < KeyScheduleSize; i++)
            {
                this.DecodeKeyByte(((byte[])keyTable[0])[i], ref this.keySchedule[0].payload[i]);
            }
            i = 0;
            // Entry 1 is keyTable[1] deciphered slice by slice, each 8-byte slice using subkeys
            // expanded from the same slice of keyTable[0].
            for (; i < 4; i++)
            {
                this.ExpandKey((byte[])keyTable[0], i * BlockSize, subkeys);
                this.Decipher((byte[])keyTable[1], i * BlockSize, this.keySchedule[1].payload, i * BlockSize, subkeys);
            }
            i = 2;
            // Every later entry i is the bytewise XOR of keyTable[i-1] and keyTable[i]; each
            // payload must hold at least 32 bytes for these writes.
            for (; i < TableCount; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    this.Xor(BlockSize, (byte[])keyTable[i - 1], j * BlockSize, (byte[])keyTable[i], j * BlockSize, this.keySchedule[i].payload, j * BlockSize);
                }
            }
        }

        /// <summary>
        /// Takes the same steps as Encipher with the two whitening subkey groups swapped and the
        /// rounds running from subkey 7 down to 0.
        /// </summary>
        private void Decipher(byte[] input, int inputOffset, byte[] output, int outputOffset, object[] subkeys)
        {
            byte[] block = new byte[BlockSize];
            byte[] whitening = new byte[BlockSize];
            byte[] right = new byte[BlockSize];
            byte[] left = new byte[BlockSize];
            byte[] saved = new byte[BlockSize];
            byte[] roundOutput = new byte[BlockSize];
            this.CombinePairs(whitening, (byte[])subkeys[12], (byte[])subkeys[13], (byte[])subkeys[14], (byte[])subkeys[15]);
            this.CopyBlock(block, 0, input, inputOffset);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.JoinHalves(whitening, this.zeroWord, block);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.SplitHalves(block, left, right);
            for (int round = 8; round >= 1; round--)
            {
                this.CopyWord(saved, right, 0);
                this.RoundFunction(right, (byte[])subkeys[round - 1], roundOutput);
                this.Xor(WordSize, left, 0, roundOutput, 0, right, 0);
                this.CopyWord(left, saved, 0);
            }
            this.JoinHalves(block, right, left);
            this.JoinHalves(whitening, this.zeroWord, right);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.CombinePairs(whitening, (byte[])subkeys[8], (byte[])subkeys[9], (byte[])subkeys[10], (byte[])subkeys[11]);
            this.Xor(BlockSize, block, 0, whitening, 0, block, 0);
            this.CopyBlock(output, outputOffset, block, 0);
        }

        /// <summary>
        /// Each of the 256 entries is a new 32-byte array, so no entry shares storage with another.
        /// </summary>
        private static object[] CreateKeyTable()
        {
            object[] table = new object[TableCount];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = new byte[KeyScheduleSize];
            }
            return table;
        }
    }
}
