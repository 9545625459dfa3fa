namespace MiviTra.Utility
{
	/// <summary>
	/// An arbitrary-size integer in the form the Diffie-Hellman key exchange (DRDACrypto) works
	/// with, over System.Numerics.BigInteger: a value from hex text or from random bits, modular
	/// exponentiation, and its bytes most significant first (with a leading zero byte when the
	/// top bit is set, so the value stays positive).
	/// </summary>
	internal class BigInteger
	{
		private System.Numerics.BigInteger value;

		internal BigInteger()
		{
		}

		internal BigInteger(string text, int radix)
		{
			if (radix == 16)
			{
				value = System.Numerics.BigInteger.Parse("0" + text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				value = System.Numerics.BigInteger.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private BigInteger(System.Numerics.BigInteger value)
		{
			this.value = value;
		}

		public static implicit operator BigInteger(int value)
		{
			return new BigInteger(new System.Numerics.BigInteger(value));
		}

		public static bool operator ==(BigInteger a, BigInteger b)
		{
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return object.ReferenceEquals(a, b);
			}
			return a.value == b.value;
		}

		public static bool operator !=(BigInteger a, BigInteger b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return (obj is BigInteger) && this == (BigInteger)obj;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		/// <summary> Takes a random positive value of exactly the given number of bits. </summary>
		internal void genRandomBits(int bits, System.Random random)
		{
			byte[] bytes = new byte[(bits + 7) / 8 + 1];
			random.NextBytes(bytes);
			// Little-endian: the last byte is the sign byte, and the top bit of the value is set.
			bytes[bytes.Length - 1] = 0;
			int topBits = bits % 8;
			byte mask = (byte)(topBits == 0 ? 0xFF : (1 << topBits) - 1);
			bytes[bytes.Length - 2] &= mask;
			bytes[bytes.Length - 2] |= (byte)(topBits == 0 ? 0x80 : 1 << (topBits - 1));
			value = new System.Numerics.BigInteger(bytes);
		}

		internal BigInteger modPow(BigInteger exponent, BigInteger modulus)
		{
			return new BigInteger(System.Numerics.BigInteger.ModPow(value, exponent.value, modulus.value));
		}

		internal byte[] getBytes()
		{
			byte[] bytes = value.ToByteArray();
			System.Array.Reverse(bytes);
			return bytes;
		}
	}
}
