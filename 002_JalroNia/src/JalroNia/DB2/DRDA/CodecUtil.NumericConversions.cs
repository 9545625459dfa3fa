using System;
using System.Globalization;
using System.Text;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Static DRDA numeric conversion helpers
	/// </summary>
	partial class CodecUtil : DrdaConstants
	{
		/// <summary>
		/// ByteTableW and Codes are indexed by the combination field (0..29). ByteTableY,
		/// ByteTableZ, ByteTableAa, UIntTableAb and Labels are indexed by a 10-bit group (0..1023),
		/// and the six int group tables by a group number (0..10).
		/// </summary>

		/// <summary>
		/// Data Type Promotion Lengths based on MaxDataLength and DRDAPlatform
		/// Used to determine if CHAR, VARCHAR, GRAPHIC, VARGRAPHIC, BINARY, 
		/// VARBINARY should be promoted to VARCHAR, CLOB, VARGRAPHIC,
		/// DBCLOB, VARBINARY or BLOB, respectively
		/// </summary>
		/// <param name="type">the data type</param>
		/// <param name="length">max data length</param>
		/// <param name="platform">server platform</param>
		/// <returns>the promoted type</returns>
		internal static DB2DbType PromoteColumnType( DB2DbType type, int length, DRDAPlatform platform )
		{
			DB2DbType retVal = type;

			// Only Char, VarChar, Graphic, VarGraphic, Binary and VarBinary can be promoted, and
			// every other type is returned unchanged.
			switch (type) {
				case DB2DbType.Char:
				case DB2DbType.Clob:
				case DB2DbType.LongVarChar:
				case DB2DbType.VarChar:
					int charBound = 254; 
					int varcharBound = 32672; 
					// Platforms other than MVS and AS400 keep the defaults above.
					switch (platform) {
						case DRDAPlatform.MVS:
							charBound = 255; 
							varcharBound = 32704; 
							break;
						case DRDAPlatform.AS400:
							charBound = 32765; 
							varcharBound = DRDAConstants.DB2TYPE_MAX_VARCHAR_SIZE_AS400; 
							break;
					}

					// Each test checks the original type, so a value moves up at most one step. A
					// Char longer than both bounds becomes VarChar, not Clob.
					if (length > charBound && type == DB2DbType.Char) 
						retVal = DB2DbType.VarChar; 
					if (length > varcharBound && type == DB2DbType.VarChar) 
						retVal = DB2DbType.Clob; 
					break;
				case DB2DbType.DbClob:
				case DB2DbType.Graphic:
				case DB2DbType.LongVarGraphic:
				case DB2DbType.VarGraphic:
					int graphicBound = 127; 
					int vargraphicBound = 16383; 
					switch (platform) {
						case DRDAPlatform.MVS:
							graphicBound = 127; 
							vargraphicBound = 16352; 
							break;
						case DRDAPlatform.AS400:
							graphicBound = DRDAConstants.DB2TYPE_MAX_GRAPHIC_SIZE_AS400; 
							vargraphicBound = DRDAConstants.DB2TYPE_MAX_VARGRAPHIC_SIZE_AS400; 
							break;
					}

					if (length > graphicBound && type == DB2DbType.Graphic) 
						retVal = DB2DbType.VarGraphic; 
					if (length > vargraphicBound && type == DB2DbType.VarGraphic) 
						retVal = DB2DbType.DbClob; 
					break;
				case DB2DbType.Binary:
				case DB2DbType.Blob:
				case DB2DbType.LongVarBinary:
				case DB2DbType.VarBinary:
					int binaryBound = 254; 
					int varbinaryBound = 32672; 
					switch (platform) {
						case DRDAPlatform.MVS:
							binaryBound = 255; 
							varbinaryBound = 32704; 
							break;
						case DRDAPlatform.AS400:
							binaryBound = 32765; 
							varbinaryBound = DRDAConstants.DB2TYPE_MAX_VARCHAR_SIZE_AS400; 
							break;
					}

					if (length > binaryBound && type == DB2DbType.Binary)  
						retVal = DB2DbType.VarBinary; 
					if (length > varbinaryBound && type == DB2DbType.VarBinary)  
						retVal = DB2DbType.Blob; 
					break;
			}
			return retVal;
		}
		
		/// <summary>
		/// Converter for hexadecimal floating point values to .NET Single
		/// </summary>
		/// <param name="buffer">raw data buffer</param>
		/// <returns>single</returns>
		internal static float ReadHexFloatSingle( byte[] buffer )
		{
			float retVal = 0;

			uint x, xarr;
			int ebias;
			byte[] buf, sign, bitArray, result;
			bool carry;
			buf = new byte[1];
			sign = buf;
			byte[] bitArray3 = new byte[4] {0x7f, 0x7f, 0xFF, 0xFF};
			/* bitarray3 is for bit setting to account for infinity      */
			/* pos: 7F   neg: FF                                          */
			bitArray = bitArray3;
			result = new byte[4];

			// zero cases
			if( 0 == (buffer[ 0 ] & 0x7f)
				&& 0 == buffer[ 1 ]
				&& 0 == buffer[ 2 ]
				&& 0 == buffer[ 3 ] )
			{
				return BitConverter.ToSingle( buffer, 0 );
			}

			sign[0] = (byte)(buffer[0] & 0x80);

			ebias = (int)(((uint) buffer[0] & 0x7f) - 64);

			/*extract mantissa*/
			xarr = (((uint) buffer[1]) << 16) + (((uint) buffer[2]) << 8) + buffer[3];
			carry = false;
			// The shift below drops the lowest mantissa bit. It is kept here so the first
			// normalizing shift can restore it.
			if((xarr & 0x00000001) == 1) 
				carry = true;
			xarr = xarr >> 1; 

			// Multiplying by 4 turns the base-16 exponent into a base-2 one, and the negative
			// branch scales the magnitude so the sign is kept.
			if(ebias >= 0) 
				ebias = ebias <<2;
			else
				ebias = - ( ( - ebias ) << 2);

			if(xarr != 0) 
			{
				// This loop ends only because xarr is nonzero, and each shift lowers the exponent
				// by one.
				while((xarr & 0x00800000) == 0) 
				{
					xarr = xarr << 1;
					if( carry)
					{
						xarr = xarr | 0x00000001;
						carry = false;
					}
					ebias--;
				}
			}
			xarr &= 0x007FFFFF;

			ebias = ebias + 127;
			// A biased exponent of 255 or more is out of single range and is written from
			// bitArray. 0 or less leaves a zero magnitude with only the sign.
			if(ebias >= 255) 
			{
				result[0] = (byte)(bitArray[0] | sign[0]);
				result[1] = bitArray[1];
				result[2] = bitArray[2];
				result[3] = bitArray[3];
			} 
			else if(ebias <= 0) 
			{
				result[0] = sign[0];
			} 
			else 
			{
				x = (uint)(ebias << 23) | xarr;
				result = BitConverter.GetBytes(x); 
				result[BitConverter.IsLittleEndian ? 3 : 0] |= sign[0];
			}

			retVal = BitConverter.ToSingle( result, 0 );
			return retVal;
		}

		/// <summary>
		/// Converts the bits of a hexadecimal floating point value into
		/// IEEE single precision bits
		/// </summary>
		/// <param name="i">hexadecimal floating point bits</param>
		/// <returns>IEEE single precision bits</returns>
		internal static int HexToIeeeSingleBits( int i )
		{
			int tmp;
			// Converts the excess-64 base-16 exponent to a biased IEEE exponent: 4 * e - 256 for
			// the base change, - 1 for the hidden leading bit, + 127 bias. Hex 1.0 is 0x41100000:
			// s = 260 - 130 = 130, three shifts move 0x100000 to 0x800000 leaving s = 127, giving
			// 0x3F800000.
			int s = ((i & 0x7F000000) >> 22) - 130;
			tmp = i & 0x00FFFFFF;
			// A zero fraction ends with exponent 0 and fraction 0, so any zero keeps only its sign
			// bit.
			if (tmp == 0)
				s = 0;
			while (s > 0 && (tmp & 0x00800000) == 0)
			{
				tmp <<= 1;
				--s;
			}

			tmp &= 0x007FFFFF;
			// Before clamping, s ranges from -130 to 378. Below 0 it flushes to signed zero, and
			// above 254 it becomes infinity with a zero fraction.
			if (s < 0)
			{
				s = 0;
				tmp = 0;
			}
			if (s > 254)  
			{
				s = 255;
				tmp = 0;
			}
			tmp |= (s) << 23;
			tmp |= (int)(i & 0x80000000L);
			return tmp;
		}

		/// <summary>
		/// Converts the bits of a hexadecimal floating point value into
		/// IEEE double precision bits
		/// </summary>
		/// <param name="ul">hexadecimal floating point bits</param>
		/// <returns>IEEE double precision bits</returns>
		internal static long HexToIeeeDoubleBits( long ul )
		{
			long retVal = 0;
			int[] ulpart = new int[2]{ 0, 0 };
			int[] scaledUL = new int[2]{ 0, 0 };

			ulpart[0] = (int)(((ulong)ul >> 32) & 0xFFFFFFFF );
			ulpart[1] = (int)((ul) & 0xFFFFFFFF );
			// Same base change for double: 4 * e - 256 - 1 + 1023 = 4 * e + 766. Hex 1.0
			// (0x4110000000000000) starts at 1026 and ends at 1023 after three shifts.
			int s = ( ( ulpart[0] & 0x7F000000 ) >> 22 ) + 766;

			scaledUL[0] = ulpart[0] & 0x00FFFFFF;
			scaledUL[1] = (int)(ulpart[1] & 0xFFFFFFFF);
			if( scaledUL[0] == 0 && scaledUL[1] == 0 )
				s = 0;
			// The 56-bit fraction spans both words, so on each shift the bit leaving the top of
			// the low word is carried into the high word.
			while( s > 0 && ( scaledUL[0] & 0x00800000 ) != 0x00800000 ) 
			{
				scaledUL[0] <<= 1;
				if( ( scaledUL[1] & 0x80000000L ) == 0x80000000L ) 
					scaledUL[0] |= 1;
				scaledUL[1] <<= 1;
				--s;
			}
			// After the leading bit is cleared, the 55 remaining fraction bits are shifted right
			// by 3 into the 52-bit IEEE fraction. The three lowest bits are dropped without
			// rounding.
			scaledUL[0] &= 0x007FFFFF; 
			scaledUL[1] = scaledUL[0] << 29 | (int)((uint)scaledUL[1] >> 3);
			scaledUL[0] = (int)((uint)scaledUL[0] >> 3);
			// 1274 is reached only with hex exponent 127 and a fraction already normalized, and
			// that input is returned as infinity.
			if( s == 1274 )
			{
				s = 2047;
				scaledUL[0] = 0;
				scaledUL[1] = 0;
			}

			scaledUL[0] |= s << 20;
			scaledUL[0] |= (int)(ulpart[0] & 0x80000000L);
			retVal = (((long)scaledUL[0] & 0x00000000FFFFFFFFL) << 32) 
					| ((long)scaledUL[1] & 0x00000000FFFFFFFFL);

			return retVal;
		}

		/// <summary>
		/// Converter for hexadecimal floating point values to .NET Double
		/// </summary>
		/// <param name="buffer">raw data buffer</param>
		/// <returns>double</returns>
		internal static double ReadHexFloatDouble( byte[] buffer )
		{
			double retVal = 0;
			byte[] sign, bitArray, result;
			ulong dblence;
			int ebias;
			byte carry;

			/* bitarray is for bit setting to account for infinity       */
			/* pos: 7F (buf[0])   neg: FF  (buf[0])                       */
			byte[] bitArray3 = new byte[8] { 0x7F, 0xF7, 0xFF, 0xFF, 
												0xFF, 0xFF, 0xFF, 0xFF };
			/* sign dummy bit */
			byte[] buf = new byte[1] { 0 };
			sign = buf;
			bitArray = bitArray3;
			result = new byte[8];

			if ( BitConverter.ToDouble ( buffer, 0 ) == 0 )
				return 0;

			sign[0] = (byte)(buffer[0] & 0x80);

			ebias = (int)((buffer[0] & 0x7F) - 64);

			dblence = (((ulong)buffer[1]) << 48) + (((ulong)buffer[2]) << 40) + 
					(((ulong)buffer[3]) << 32) + (((ulong)buffer[4]) << 24) + 
					(((ulong)buffer[5]) << 16) + (((ulong)buffer[6]) << 8) + buffer[7];
			// The four bits removed by the shift below are kept so normalizing shifts can feed
			// them back in from the right.
			carry = (byte)(buffer[7] & 0x0F);
			dblence >>= 4;

			if(ebias >= 0) 
				ebias = ebias <<2;
			else
				ebias = - ( ( - ebias ) << 2);

			if(dblence != 0) 
			{
				// Normalizes so the leading bit sits at bit 52, the IEEE hidden bit, which the
				// mask below removes.
				while((dblence & 0x0010000000000000) == 0) 
				{
					dblence <<= 1;
					ebias--;
					if((carry & 0x8) == 0x8) 
					{
						dblence |= 0x0000000000000001;
					}
					carry <<= 1;
				}
			}
			dblence &= 0x000FFFFFFFFFFFFF; 
			
			ebias = ebias + 1023;
			// 2047 or more overflows the 11-bit exponent field. 0 or less yields a zero magnitude
			// with only the sign.
			if (ebias >= 2047) 
			{
				result[0] = (byte)(sign[0] | bitArray[0]);
				result[1] = bitArray[1];
				result[2] = bitArray[2];
				result[3] = bitArray[3];
				result[4] = bitArray[4];
				result[5] = bitArray[5];
				result[6] = bitArray[6];
				result[7] = bitArray[7];
			} 
			else if (ebias <= 0) 
			{
				result[0] = sign[0];
			} 
			else 
			{ 
				dblence = ((ulong) ebias << 52) | dblence; 
				result = BitConverter.GetBytes ( dblence ); 
				result[BitConverter.IsLittleEndian ? 7 : 0] |= sign[0]; 
			} 

			retVal = BitConverter.ToDouble( result, 0 );
			return retVal;
		}

		/// <summary>
		/// Munges DECFLOAT encoded data into a string representing the value
		/// </summary>
		/// <param name="buffer">buffer with DECFLOAT data</param>
		/// <param name="start">position to start within buffer</param>
		/// <param name="length">length of data</param>
		/// <returns>decimal String</returns>
		internal static string FormatDecFloatString( byte[] buffer, int start, int length )
		{
			string retVal = "";

			// Symbols come from the current culture, so the same bytes can format differently per
			// thread.
			NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;

			string strNanSymbol = info.NaNSymbol;

			string strNegInfiniteSymbol = info.NegativeInfinitySymbol;

			string strPosInfiniteSymbol = info.PositiveInfinitySymbol;

			string strNegativeSymbol = info.NegativeSign;

			string strDecimalSeparator = info.NumberDecimalSeparator;
			
			// The top bit is the sign and the next five bits form the combination field. 31 and 30
			// are handled as NaN and infinity, and only 0..29 reach ByteTableW and Codes.
			bool sign = (0x80 == (buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			int exponentCont = ByteTableW[ combi ];
			int msdVal = Codes[ combi ];
			int mantissaBits = 0;
			int tmpVal = 0;
			int exponent = 0;
			int groupSize = 0;
			int groupBits = 0;
			StringBuilder sb = new StringBuilder();
			string retTmpVal;

			switch ( combi )
			{
				case 31:
					// Not a Number constant
					return strNanSymbol;
				case 30:
					// +infinity or -infinity
					if ( sign )
						return strNegInfiniteSymbol;
					return strPosInfiniteSymbol;
				default:
					// groupBits is the bit offset of the first 10-bit group: 1 sign + 5
					// combination + 6, 8 or 12 exponent bits gives 12, 14 or 18. mantissaBits is
					// subtracted from the raw exponent. Lengths other than 4 and 8 are read as 16
					// bytes.
					switch ( length )
					{
						case 4:
							groupSize = 2;
							groupBits = 12;
							mantissaBits = 101;
							exponent = ( exponentCont << 6 
								| ( ( buffer[ start ] & 0x3 ) << 4 )
								| ((buffer[ start + 1 ] & 0xf0) >> 4) ) - mantissaBits;
							// (exponent 32 bits)
							break;
						case 8:
							groupSize = 5;
							groupBits = 14;
							mantissaBits = 398;
							exponent = ( exponentCont << 8 
								| ( ( buffer[ start ] & 0x3 ) << 6 )
								| ((buffer[ start + 1 ] & 0xfc) >> 2) )-mantissaBits;
							// (exponent 64 bits)
							break;
						case 16:
						default:
							groupSize = 11;
							groupBits = 18;
							mantissaBits = 6176;
							exponent = ( exponentCont << 12 
								| ( ( buffer[ start ] & 0x3 ) << 10 )
								| ( (buffer[ start + 1 ] & 0xff ) << 2 )
								| ( (buffer[ start + 2 ] & 0xc0 ) >> 6 ) ) - mantissaBits;
							// (exponent 128 bits)
							break;
					}
					// Process the remaining 10-bit groups
					sb.Append( (char)( ( msdVal & 0xF ) + 48 ) );
					for ( int i = 0; i< groupSize; i++ )
					{
						// Each group straddles bytes pos and pos + 1, with boundary (1..8) of its
						// bits in byte pos. For groupBits 14: pos 1, boundary 2, mask 0x3, so the
						// group is (b[1] & 3) << 8 | b[2], relative to start.
						int pos = groupBits / 8;
						int byteleft = pos + 1;
						int boundary = ( byteleft * 8 - groupBits );
						int byte1Shft = 10 - boundary;
						int byte1Mask = ~(-256 >> ( 8 - boundary ));
						int byte1Pos = byte1Shft;
						int byte2Pos = 8 - byte1Shft;
						tmpVal = ( ( buffer[ pos + start] & byte1Mask ) << byte1Pos
							| ( ( (int)buffer[ byteleft + start] & 0xff ) ) >> byte2Pos );
						sb.Append( Labels[ tmpVal ] );
						groupBits += 10;
					}

					retTmpVal = sb.ToString();
					// When all digits are zero the result is "0", with no sign or exponent
					// applied.
					retTmpVal = retTmpVal.TrimStart( '0' );
					if ( 0 == retTmpVal.Length )
						return "0";

					// A positive exponent appends that many zeros, without group separators.
					if ( exponent < 0 )
					{
						// Pads so at least one digit stays left of the separator: digits "5" with
						// exponent -3 become "0005", then "0.005".
						if ( -exponent >= retTmpVal.Length )
							retTmpVal = new String( '0', -exponent - retTmpVal.Length + 1 ) + retTmpVal;
						retTmpVal = retTmpVal.Insert( retTmpVal.Length - -exponent, strDecimalSeparator );
					}
					else if ( exponent > 0 )
						retTmpVal = retTmpVal + new String( '0', exponent );

					// Prepend the sign
					if ( sign )
						retTmpVal = strNegativeSymbol + retTmpVal;

					// Final formatted value
					retVal = retTmpVal;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Converter for DECFLOAT data of any length
		/// </summary>
		/// <param name="buffer">buffer with DECFLOAT data</param>
		/// <param name="start">position to start within buffer</param>
		/// <param name="length">length of data</param>
		/// <returns>Double</returns>
		internal static double DecodeDecFloatGeneric( byte[] buffer, int start, int length )
		{
			double retVal = 0;

			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				case 31:
					// Not a Number constant...
					return double.NaN;
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return double.PositiveInfinity;
					return double.NegativeInfinity;
				default:
					int exponentCont = ByteTableW[ combi ];
					int msdVal = Codes[ combi ];
					int groupSize;
					int groupBits;
					int mantissaBits;
					int exponent;

					// Create the bounds, mask and numbers...
					switch ( length )
					{
						case 4:
							groupSize = 2;
							groupBits = 12;
							mantissaBits = 101;
							exponent = ( exponentCont << 6 
								| ( ( buffer[ start ] & 0x3 ) << 4 )
								| ((buffer[ start + 1 ] & 0xf0) >> 4) ) - mantissaBits;
							// (exponent 32 bits)
							break;
						case 8:
							groupSize = 5;
							groupBits = 14;
							mantissaBits = 398;
							exponent = ( exponentCont << 8 
								| ( ( buffer[ start ] & 0x3 ) << 6 )
								| ((buffer[ start + 1 ] & 0xfc) >> 2) )-mantissaBits;
							// (exponent 64 bits)
							break;
						case 16:
						default:
							groupSize = 11;
							groupBits = 18;
							mantissaBits = 6176;
							exponent = ( exponentCont << 12 
								| ( ( buffer[ start ] & 0x3 ) << 10 )
								| ( (buffer[ start + 1 ] & 0xff ) << 2 )
								| ( (buffer[ start + 2 ] & 0xc0 ) >> 6 ) ) - mantissaBits;
							// (exponent 128 bits)
							break;
					}
					// Check the bounds against Double limits
					if ( exponent < -324 )
					{
						// Below -324 the result is the smallest double (double.Epsilon) with the
						// sign, not zero. Above 308 it is infinity. These limits also keep the
						// table indexes below in range.
						if ( !sign )
							return double.Epsilon;
						else
							return -double.Epsilon;
					}
					else if ( exponent > 308 )
					{
						if ( !sign )
							return double.PositiveInfinity;
						else
							return double.NegativeInfinity;
					}

					// Start the scaling-up, general algorithm for double
					ulong scale = (ulong)msdVal;
					int tmpVal = 0;
					// Each 10-bit group contributes three digits through UIntTableAb, hence the
					// multiply by 1000.
					for ( int i = 0; i< groupSize; i++ )
					{
						int pos = groupBits / 8;
						int byteleft = pos + 1;
						int boundary = ( byteleft * 8 - groupBits );
						int byte1Shft = 10 - boundary;
						int byte1Mask = ~(-256 >> ( 8 - boundary ));
						int byte1Pos = byte1Shft;
						int byte2Pos = 8 - byte1Shft;
						tmpVal = ( ( buffer[ pos + start] & byte1Mask ) << byte1Pos
							| ( ( (int)buffer[ byteleft + start] & 0xff ) ) >> byte2Pos );
						if ( scale > ( ulong.MaxValue - 999 ) / 1000 )
						{
							// Remaining groups only raise the exponent
							exponent += 3 * ( groupSize - i );
							break;
						}
						scale *= 1000;
						scale += UIntTableAb[ tmpVal ];
						groupBits += 10;
					}
					if ( exponent > 308 )
						return sign ? double.NegativeInfinity : double.PositiveInfinity;

					// Scale is now ready to be combined with the exponent 
					switch ( exponent )
					{
						case 0:
							if ( !sign )
								retVal = scale;
							else
								retVal = -(double)scale;
							break;
						default:
							// DoubleTableU is indexed 324 + exponent for exponents -324..-1, and
							// DoubleTableV is indexed exponent - 1 for 1..308. They therefore need
							// 324 and 308 entries.
							if ( exponent < 0 )
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableU[ 324 + exponent ] );
								else
									retVal = -(double)( scale * DoubleTableU[ 324 + exponent ] );
							}
							else
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableV[ exponent - 1 ] );
								else
									retVal = -(double)( scale * DoubleTableV[ exponent - 1 ] );
							}
							break;
					}
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Standard converter for DECFLOAT data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <param name="length">length of data</param>
		/// <returns>Double</returns>
		internal static double DecodeDecFloat( byte[] buffer, int start, int length )
		{
			// Any length other than 8, including 4, is decoded as 128-bit.
			if ( 8 == length )
				return DecodeDecFloat64( buffer, start );
			else
				return DecodeDecFloat128( buffer, start ); 
		}

		/// <summary>
		/// Converter for DECFLOAT 64-bit data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <returns>Double</returns>
		internal static double DecodeDecFloat64( byte[] buffer, int start )
		{
			double retVal = 0;

			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				case 31:
					// Not a Number constant...
					return double.NaN;
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return double.PositiveInfinity;
					return double.NegativeInfinity;
				default:
					// The fields match the generic decoder's 8-byte case, and 0x18e below is 398,
					// its subtracted value.
					int exponentCont = ByteTableW[ combi ];
					int msdVal = Codes[ combi ];
				
					// Combine the exponent continuation with the exponent bits
					int exponent = ( exponentCont << 8 
						| ( ( buffer[ start ] & 0x3 ) << 6 )
						| ( ( buffer[ start + 1 ] & 0xfc ) >> 2 ) ) - 0x18e;

					// Check the bounds against Double limits
					if ( exponent < -324 )
					{
						if ( !sign )
							return double.Epsilon;
						else
							return -double.Epsilon;
					}
					else if ( exponent > 308 )
					{
						if ( !sign )
							return double.PositiveInfinity;
						else
							return double.NegativeInfinity;
					}

					// Start the scaling-up, Dec64 will always contain a 16 
					// digit number or less, so we know there's no overflow...
					// Start with msdVal scaling...
					ulong scale = (ulong) msdVal;

					// Process the remaining 10-bit groups, three digits each
					int tmpVal = ( buffer[ start + 1 ] & 0x3 ) << 8 | 
						( buffer[ start + 2 ] & 0xff );
					// Group positions are fixed here: the five groups start at bits 14, 24, 34, 44
					// and 54 of the value.
					scale = scale * 10 + ByteTableY[ tmpVal ];
					scale = scale * 10 + ByteTableZ[ tmpVal ];
					scale = scale * 10 + ByteTableAa[ tmpVal ];
					tmpVal = ( ( buffer[ start + 3 ] & 0xff ) << 2 ) | 
						( ( buffer[ start + 4 ] & 0xc0 ) >> 6 );
					scale = scale * 10 + ByteTableY[ tmpVal ];
					scale = scale * 10 + ByteTableZ[ tmpVal ];
					scale = scale * 10 + ByteTableAa[ tmpVal ];
					tmpVal = ( ( buffer[ start + 4 ] & 0x3f ) << 4 ) | 
						( ( buffer[ start + 5 ] & 0xf0 ) >> 4 );
					scale = scale * 10 + ByteTableY[ tmpVal ];
					scale = scale * 10 + ByteTableZ[ tmpVal ];
					scale = scale * 10 + ByteTableAa[ tmpVal ];
					tmpVal = ( ( buffer[ start + 5 ] & 0xf ) << 6 ) | 
						( ( buffer[ start + 6 ] & 0xfc ) >> 2 );
					scale = scale * 10 + ByteTableY[ tmpVal ];
					scale = scale * 10 + ByteTableZ[ tmpVal ];
					scale = scale * 10 + ByteTableAa[ tmpVal ];
					tmpVal = ( ( buffer[ start + 6 ] & 0x3 ) << 8 ) | 
						( buffer[ start + 7 ] & 0xff );
					scale = scale * 10 + ByteTableY[ tmpVal ];
					scale = scale * 10 + ByteTableZ[ tmpVal ];
					scale = scale * 10 + ByteTableAa[ tmpVal ];

					// Scale is now ready to be combined with the exponent 
					switch ( exponent )
					{
						case 0:
							if ( !sign )
								retVal = scale;
							else
								retVal = -(double)scale;
							break;
						default:
							if ( exponent < 0 )
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableU[ 324 + exponent ] );
								else
									retVal = -(double)( scale * DoubleTableU[ 324 + exponent ] );
							}
							else
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableV[ exponent - 1 ] );
								else
									retVal = -(double)( scale * DoubleTableV[ exponent - 1 ] );
							}
							break;
					}
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Converter for DECFLOAT 128-bit data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <returns>Double</returns>
		internal static double DecodeDecFloat128( byte[] buffer, int start )
		{
			double retVal = 0;

			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				case 31:
					// Not a Number constant...
					return double.NaN;
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return double.PositiveInfinity;
					return double.NegativeInfinity;
				default:
					int exponentCont = ByteTableW[ combi ];
					int msdVal = Codes[ combi ];
				
					// Combine the exponent continuation with the exponent bits
					int exponent = ( exponentCont << 12 
						| ( ( buffer[ start ] & 0x3 ) << 10 )
						| ( (buffer[ start + 1 ] & 0xff ) << 2 )
						| ( (buffer[ start + 2 ] & 0xc0 ) >> 6 ) ) - 0x1820;

					// Check the bounds against Double limits
					if ( exponent < -324 )
					{
						if ( !sign )
							return double.Epsilon;
						else
							return -double.Epsilon;
					}
					else if ( exponent > 308 )
					{
						if ( !sign )
							return double.PositiveInfinity;
						else
							return double.NegativeInfinity;
					}

					// Start the scaling-up, digits beyond the UInt64 range
					// only raise the exponent
					ulong digit = 0;
					ulong scale = (ulong) msdVal;
					int tmpVal;
					int bitOffs;
					for ( int i = 0; i< 33; i++ )
					{
						bitOffs = i / 3;
						// bitOffs selects the group (0..10). The six int tables give its two byte
						// offsets, masks and shifts.
						tmpVal = ( ( buffer[ IntTableM[ bitOffs ] + start ] & IntTableK[ bitOffs ] ) << IndexLengths[ bitOffs ] | ( buffer[ IntTableN[ bitOffs ] + start ] & Flags[ bitOffs ] ) >> IntTableJ[ bitOffs ] );
						// A group's three digits come from ByteTableY, ByteTableZ and ByteTableAa
						// in that order, most significant first.
						switch ( i % 3 )
						{
							case 0:
								digit = ByteTableY[ tmpVal ];
								break;
							case 1:
								digit = ByteTableZ[ tmpVal ];
								break;
							default:
								digit = ByteTableAa[ tmpVal ];
								break;
						}

						// 1844674407370955161 is ulong.MaxValue / 10 rounded down, and
						// ulong.MaxValue ends in 5, so this test stops exactly before scale * 10 +
						// digit would exceed 64 bits.
						if ( scale > 1844674407370955161UL 
							|| ( scale == 1844674407370955161UL && digit > 5 ) )
						{
							// The current digit and the 32 - i after it are dropped without
							// rounding, and each one raises the exponent by one (stopping at i =
							// 20 adds 13). That is why the bounds are tested again after the loop.
							exponent += 33 - i;
							break;
						}
						scale = scale * 10 + digit;
					}

					// Check again for the bounds against Double limits
					if ( exponent < -324 )
					{
						if ( !sign )
							return double.Epsilon;
						else
							return -double.Epsilon;
					}
					else if ( exponent > 308 )
					{
						if ( !sign )
							return double.PositiveInfinity;
						else
							return double.NegativeInfinity;
					}
					// Scale is now ready to be combined with the exponent 
					switch ( exponent )
					{
						case 0:
							if ( !sign )
								retVal = scale;
							else
								retVal = -(double)scale;
							break;
						default:
							if ( exponent < 0 )
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableU[ 324 + exponent ] );
								else
									retVal = -(double)( scale * DoubleTableU[ 324 + exponent ] );
							}
							else
							{
								if ( !sign )
									retVal = (double)( scale * DoubleTableV[ exponent - 1 ] );
								else
									retVal = -(double)( scale * DoubleTableV[ exponent - 1 ] );
							}
							break;
					}
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Converter for DECFLOAT 128-bits data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <returns>Decimal</returns>
		internal static decimal DecodeDecimal128( byte[] buffer, int start )
		{
			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				// NaN has no decimal form and becomes 0. Infinity becomes decimal.MaxValue or
				// MinValue: a 96-bit coefficient of all ones at scale 0.
				case 31:
					// Not a Number constant...
					return new decimal( 0 );
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return new decimal( -1, -1, -1, false, 0 );
					return new decimal( -1, -1, -1, true, 0 );
				default:
					// Combine the exponent continuation with the exponent bits
					int exponent = ( ByteTableW[ combi ] << 12 
						| ( ( buffer[ start ] & 0x3 ) << 10 )
						| ( (buffer[ start + 1 ] & 0xff ) << 2 )
						| ( (buffer[ start + 2 ] & 0xc0 ) >> 6 ) ) - 0x1820;

					// Check the exponent bounds
					if ( exponent < -28 )
					{
						// decimal holds a scale of 0..28 and no positive exponent. Smaller
						// exponents give 0, and positive ones saturate instead of multiplying the
						// digits out.
						return new decimal( 0 );
					}
					else if ( exponent > 0 )
					{
						if ( !sign )
							return new decimal( -1, -1, -1, false, 0 );
						return new decimal( -1, -1, -1, true, 0 );
					}

					// Accumulate the digits in four 24-bit limbs, a1 being
					// the most significant one; c tells how many upper
					// limbs are still unused
					int c = 3;
					uint z;
					uint a1 = 0, a2 = 0, a3 = 0;
					uint a4 = (uint) Codes[ combi ];
					int u1;
					int a = 0;
					int bitOffs;
					for( int i = 0; i< 33; i++ ) 
					{
						bitOffs = i / 3;
						u1 = ( ( buffer[ IntTableM[ bitOffs ] + start ] & IntTableK[ bitOffs ] ) << IndexLengths[ bitOffs ] | ( buffer[ IntTableN[ bitOffs ] + start ] & Flags[ bitOffs ] ) >> IntTableJ[ bitOffs ] );

						switch ( i  % 3 )
						{
							case 0:
								a = ByteTableY[ u1 ];
								break;
							case 1:
								a = ByteTableZ[ u1 ];
								break;
							default:
								a = ByteTableAa[ u1 ];
								break;
						}

						// Each limb stays below 2^24, so limb * 10 + carry stays below 2^28 and
						// fits a uint. The bits above 24 are the carry into the next limb.
						a4 = ( a4 * 10 + (uint) a );
						z = ( a4 >> 24 );
						a4 = ( a4 & 0xFFFFFF );
						// While c marks a limb as unused, a zero carry cannot reach it, so the
						// upper limbs are skipped for this digit.
						if( 3 == c )
						{
							if( 0 == z )
								continue;
							c = 2;
						}

						a3 = ( a3 * 10 + z );
						z = ( a3 >> 24 );
						a3 = ( a3 & 0xFFFFFF );
						if( 2 == c )
						{
							if( 0 == z )
								continue;
							c = 1;
						}

						a2 = ( a2 * 10 + z );
						z = ( a2 >> 24 );
						a2 = ( a2 & 0xFFFFFF );
						if( 1 == c )
						{
							if( 0 == z )
								continue;
							c = 0;
						}

						a1 = ( a1 * 10 + z );
						// A carry out of a1 means the coefficient needs more than 96 bits, beyond
						// decimal, so the result saturates.
						if( 0 != ( a1 >> 24 ) )
						{
							// Overflow
							if ( !sign )
								return new decimal( -1, -1, -1, false, 0 );
							return new decimal( -1, -1, -1, true, 0 );
						}
					}

					uint lo = 0;
					uint mid = 0;
					uint hi = 0;

					// Packs 4 x 24 bits into lo/mid/hi: a4 is bits 0..23, a3 24..47, a2 48..71, a1
					// 72..95. For example, a3 = 1 and a4 = 5 give lo = 0x01000005.
					if( 0 == c ) hi = ( a1 << 8 );
					if( 2 > c )
					{
						hi |= ( a2 >> 16 );
						mid = ( a2 << 16 );
					}
					if( 3 > c )
					{
						mid |= ( a3 >> 8 );
						lo = ( a3 << 24 );
					}
					lo |= a4;

					// The scale is -exponent, which is 0..28 after the checks above.
					return new decimal( (int) lo, (int) mid, 
						(int) hi, sign, (byte) ( 0 - exponent ) );
			}
		}

		/// <summary>
		/// Converter for DECFLOAT 64-bits data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <returns>Decimal</returns>
		internal static decimal DecodeDecimal64( byte[] buffer, int start )
		{
			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				case 31:
					// Not a Number constant...
					return new decimal( 0 );
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return new decimal( -1, -1, -1, false, 0 );
					return new decimal( -1, -1, -1, true, 0 );
				default:
					// Combine the exponent continuation with the exponent bits
					int exponent = ( ByteTableW[ combi ] << 8 
						| ( ( buffer[ start ] & 0x3 ) << 6 )
						| ( ( buffer[ start + 1 ] & 0xfc ) >> 2 ) ) - 0x18e;

					// Check the exponent bounds
					if ( exponent < -28 )
					{
						return new decimal( 0 );
					}
					else if ( exponent > 0 )
					{
						if ( !sign )
							return new decimal( -1, -1, -1, false, 0 );
						return new decimal( -1, -1, -1, true, 0 );
					}

					// Accumulate the digits in four 24-bit limbs, a1 being
					// the most significant one; c tells how many upper
					// limbs are still unused
					int c = 3;
					uint z;
					uint a1 = 0, a2 = 0, a3 = 0;
					uint a4 = (uint) Codes[ combi ];
					int tmpVal = 0;

					// Process the five 10-bit groups
					for ( int group = 0; group < 5; group++ )
					{
						switch ( group )
						{
							case 0:
								tmpVal = ( ( buffer[ start + 1 ] & 0x3 ) << 8 | ( buffer[ start + 2 ] & 0xff ));
								break;
							case 1:
								tmpVal = ( ( buffer[ start + 3 ] & 0xff ) << 2 | ( buffer[ start + 4 ] & 0xc0 ) >> 6);
								break;
							case 2:
								tmpVal = ( ( buffer[ start + 4 ] & 0x3f ) << 4 | ( buffer[ start + 5 ] & 0xf0 ) >> 4);
								break;
							case 3:
								tmpVal = ( ( buffer[ start + 5 ] & 0xf ) << 6 | ( buffer[ start + 6 ] & 0xfc ) >> 2);
								break;
							case 4:
								tmpVal = ( ( buffer[ start + 6 ] & 0x3 ) << 8 | ( buffer[ start + 7 ] & 0xff ));
								break;
						}

						for ( int digit = 0; digit < 3; digit++ )
						{
							switch ( digit )
							{
								case 0:
									a4 = a4 * 10 + ByteTableY[ tmpVal ];
									break;
								case 1:
									a4 = a4 * 10 + ByteTableZ[ tmpVal ];
									break;
								default:
									a4 = a4 * 10 + ByteTableAa[ tmpVal ];
									break;
							}

							z = ( a4 >> 24 );
							a4 = ( a4 & 0xFFFFFF );
							if( 3 == c )
							{
								if( 0 == z )
									continue;
								c = 2;
							}

							a3 = ( a3 * 10 + z );
							z = ( a3 >> 24 );
							a3 = ( a3 & 0xFFFFFF );
							if( 2 == c )
							{
								if( 0 == z )
									continue;
								c = 1;
							}

							a2 = ( a2 * 10 + z );
							z = ( a2 >> 24 );
							a2 = ( a2 & 0xFFFFFF );
							if( 1 == c )
							{
								if( 0 == z )
									continue;
								c = 0;
							}

							// Sixteen digits stay below 10^16 < 2^54, so the carry never reaches
							// a1 in this decoder.
							a1 = ( a1 * 10 + z );
						}
					}

					uint lo = 0;
					uint mid = 0;
					uint hi = 0;

					if( 0 == c ) hi = ( a1 << 8 );
					if( 2 > c )
					{
						hi |= ( a2 >> 16 );
						mid = ( a2 << 16 );
					}
					if( 3 > c )
					{
						mid |= ( a3 >> 8 );
						lo = ( a3 << 24 );
					}
					lo |= a4;

					return new decimal( (int) lo, (int) mid, (int) hi, sign, (byte) ( 0 - exponent ) );
			}
		}

		/// <summary>
		/// Standard converter for DECFLOAT data
		/// </summary>
		/// <param name="buffer">buffer with data</param>
		/// <param name="start">position to start within buffer</param>
		/// <param name="length">length of data</param>
		/// <returns>Decimal</returns>
		internal static decimal DecodeDecimal( byte[] buffer, int start, int length )
		{
			// Any length other than 8, including 4, is decoded as 128-bit.
			if ( 8 == length )
				return DecodeDecimal64( buffer, start );
			else
				return DecodeDecimal128( buffer, start ); 
		}

		/// <summary>
		/// Encodes a number's text ("-12.5", "1.5E-3", "NaN", "Infinity") as a 16-byte DECFLOAT
		/// (IEEE 754 decimal128, densely packed decimal), the form DecodeDecimal128 reads: the
		/// sign, the combination field (exponent's top two bits and the first digit), the
		/// exponent continuation (bias 6176) and eleven declets of three digits each. A
		/// coefficient of more than 34 digits is rounded half up to 34.
		/// </summary>
		internal static byte[] EncodeDecimalFloat( string text )
		{
			text = text.Trim();
			bool negative = text.StartsWith( "-" );
			if ( negative || text.StartsWith( "+" ) )
				text = text.Substring( 1 );
			byte[] result = new byte[ 16 ];
			if ( text.Equals( "NaN", StringComparison.OrdinalIgnoreCase ) )
			{
				result[ 0 ] = 0x7C;
				return result;
			}
			if ( text.StartsWith( "Inf", StringComparison.OrdinalIgnoreCase ) )
			{
				result[ 0 ] = (byte)( negative ? 0xF8 : 0x78 );
				return result;
			}
			int exponent = 0;
			int e = text.IndexOfAny( new char[] { 'e', 'E' } );
			if ( e >= 0 )
			{
				exponent = int.Parse( text.Substring( e + 1 ), System.Globalization.CultureInfo.InvariantCulture );
				text = text.Substring( 0, e );
			}
			int point = text.IndexOf( '.' );
			if ( point >= 0 )
			{
				exponent -= text.Length - point - 1;
				text = text.Remove( point, 1 );
			}
			string digits = text.TrimStart( '0' );
			if ( digits.Length > 34 )
			{
				bool roundUp = digits[ 34 ] >= '5';
				exponent += digits.Length - 34;
				digits = digits.Substring( 0, 34 );
				if ( roundUp )
				{
					System.Numerics.BigInteger rounded = System.Numerics.BigInteger.Parse( digits ) + 1;
					digits = rounded.ToString();
					if ( digits.Length > 34 )
					{
						digits = digits.Substring( 0, 34 );
						exponent++;
					}
				}
			}
			digits = digits.PadLeft( 34, '0' );
			int biased = exponent + 6176;
			int first = digits[ 0 ] - '0';
			int high = biased >> 12;
			int combination = ( first < 8 ) ? ( ( high << 3 ) | first ) : ( 0x18 | ( high << 1 ) | ( first & 1 ) );
			// The 128 bits are built from the last declet upwards, ten bits at a time.
			System.Numerics.BigInteger bits = ( negative ? 1 : 0 );
			bits = ( bits << 5 ) | combination;
			bits = ( bits << 12 ) | ( biased & 0xFFF );
			for ( int i = 1; i < 34; i += 3 )
			{
				bits = ( bits << 10 ) | EncodeDeclet( digits[ i ] - '0', digits[ i + 1 ] - '0', digits[ i + 2 ] - '0' );
			}
			byte[] little = bits.ToByteArray();
			for ( int i = 0; i < 16 && i < little.Length; i++ )
				result[ 15 - i ] = little[ i ];
			return result;
		}

		/// <summary> Three decimal digits as one densely packed declet (ten bits). </summary>
		private static int EncodeDeclet( int d1, int d2, int d3 )
		{
			int a = d1 >> 3, b = ( d1 >> 2 ) & 1, c = ( d1 >> 1 ) & 1, d = d1 & 1;
			int e = d2 >> 3, f = ( d2 >> 2 ) & 1, g = ( d2 >> 1 ) & 1, h = d2 & 1;
			int i = d3 >> 3, j = ( d3 >> 2 ) & 1, k = ( d3 >> 1 ) & 1, m = d3 & 1;
			int[] p;
			switch ( ( a << 2 ) | ( e << 1 ) | i )
			{
				case 0: p = new int[] { b, c, d, f, g, h, 0, j, k, m }; break;
				case 1: p = new int[] { b, c, d, f, g, h, 1, 0, 0, m }; break;
				case 2: p = new int[] { b, c, d, j, k, h, 1, 0, 1, m }; break;
				case 4: p = new int[] { j, k, d, f, g, h, 1, 1, 0, m }; break;
				case 6: p = new int[] { j, k, d, 0, 0, h, 1, 1, 1, m }; break;
				case 5: p = new int[] { f, g, d, 0, 1, h, 1, 1, 1, m }; break;
				case 3: p = new int[] { b, c, d, 1, 0, h, 1, 1, 1, m }; break;
				default: p = new int[] { 0, 0, d, 1, 1, h, 1, 1, 1, m }; break;
			}
			int declet = 0;
			for ( int n = 0; n < 10; n++ )
				declet = ( declet << 1 ) | p[ n ];
			return declet;
		}

		/// <summary>
		/// Munges DECFLOAT encoded data of any length into a Decimal struct
		/// representing the value
		/// </summary>
		/// <param name="buffer">buffer with DECFLOAT data</param>
		/// <param name="start">position to start within buffer</param>
		/// <param name="length">length of data</param>
		/// <returns>Decimal</returns>
		internal static Decimal DecodeDecimalGeneric( byte[] buffer, int start, int length )
		{
			// First, we extract the sign and the combination bits
			bool sign = (0x80 == 
				(buffer[ start ] & 0x80));
			int combi = ( buffer[ start ] & 0x7C ) >> 2;
			switch ( combi )
			{
				case 31:
					// Not a Number constant...
					return new decimal( 0 );
				case 30:
					// +infinity or -infinity
					if ( !sign )
						return new decimal( -1, -1, -1, false, 0 );
					return new decimal( -1, -1, -1, true, 0 );
				default:
					int exponentCont = ByteTableW[ combi ];
					int msdVal = Codes[ combi ];
					int groupSize;
					int groupBits;
					int mantissaBits;
					int exponent;

					// Create the bounds, mask and numbers...
					switch ( length )
					{
						case 4:
							groupSize = 2;
							groupBits = 12;
							mantissaBits = 101;
							exponent = ( exponentCont << 6 
								| ( ( buffer[ start ] & 0x3 ) << 4 )
								| ((buffer[ start + 1 ] & 0xf0) >> 4) ) - mantissaBits;
							break;
						case 8:
							groupSize = 5;
							groupBits = 14;
							mantissaBits = 398;
							exponent = ( exponentCont << 8 
								| ( ( buffer[ start ] & 0x3 ) << 6 )
								| ((buffer[ start + 1 ] & 0xfc) >> 2) )-mantissaBits;
							break;
						case 16:
						default:
							groupSize = 11;
							groupBits = 18;
							mantissaBits = 6176;
							exponent = ( exponentCont << 12 
								| ( ( buffer[ start ] & 0x3 ) << 10 )
								| ( (buffer[ start + 1 ] & 0xff ) << 2 )
								| ( (buffer[ start + 2 ] & 0xc0 ) >> 6 ) ) - mantissaBits;
							break;
					}

					// Check the exponent bounds
					if ( exponent < -28 )
					{
						return new decimal( 0 );
					}
					else if ( exponent > 0 )
					{
						if ( !sign )
							return new decimal( -1, -1, -1, false, 0 );
						return new decimal( -1, -1, -1, true, 0 );
					}

					// Accumulate the digits in four 24-bit limbs, a1 being
					// the most significant one; c tells how many upper
					// limbs are still unused
					int c = 3;
					uint z;
					uint a1 = 0, a2 = 0, a3 = 0;
					uint a4 = (uint) msdVal;
					int tmpVal;
					// Same group extraction as the string decoder, feeding the same four-limb
					// accumulation.
					for ( int i = 0; i < groupSize; i++ )
					{
						int pos = groupBits / 8;
						int byteleft = pos + 1;
						int boundary = ( byteleft * 8 - groupBits );
						int byte1Shft = 10 - boundary;
						int byte1Mask = ~(-256 >> ( 8 - boundary ));
						int byte1Pos = byte1Shft;
						int byte2Pos = 8 - byte1Shft;
						tmpVal = ( ( buffer[ pos + start] & byte1Mask ) << byte1Pos
							| ( ( (int)buffer[ byteleft + start] & 0xff ) ) >> byte2Pos );

						for ( int digit = 0; digit < 3; digit++ )
						{
							switch ( digit )
							{
								case 0:
									a4 = a4 * 10 + ByteTableY[ tmpVal ];
									break;
								case 1:
									a4 = a4 * 10 + ByteTableZ[ tmpVal ];
									break;
								default:
									a4 = a4 * 10 + ByteTableAa[ tmpVal ];
									break;
							}

							z = ( a4 >> 24 );
							a4 = ( a4 & 0xFFFFFF );
							if( 3 == c )
							{
								if( 0 == z )
									continue;
								c = 2;
							}

							a3 = ( a3 * 10 + z );
							z = ( a3 >> 24 );
							a3 = ( a3 & 0xFFFFFF );
							if( 2 == c )
							{
								if( 0 == z )
									continue;
								c = 1;
							}

							a2 = ( a2 * 10 + z );
							z = ( a2 >> 24 );
							a2 = ( a2 & 0xFFFFFF );
							if( 1 == c )
							{
								if( 0 == z )
									continue;
								c = 0;
							}

							a1 = ( a1 * 10 + z );
							if( 0 != ( a1 >> 24 ) )
							{
								// Overflow
								if ( !sign )
									return new decimal( -1, -1, -1, false, 0 );
								return new decimal( -1, -1, -1, true, 0 );
							}
						}
						groupBits += 10;
					}

					uint lo = 0;
					uint mid = 0;
					uint hi = 0;

					if( 0 == c ) hi = ( a1 << 8 );
					if( 2 > c )
					{
						hi |= ( a2 >> 16 );
						mid = ( a2 << 16 );
					}
					if( 3 > c )
					{
						mid |= ( a3 >> 8 );
						lo = ( a3 << 24 );
					}
					lo |= a4;

					return new decimal( (int) lo, (int) mid, (int) hi,
						sign, (byte) ( 0 - exponent ) );
			}
		}

		/// <summary>
		/// Multiplies a value by a tabulated power of ten and rounds the
		/// 128-bit product to the nearest double
		/// </summary>
		/// <param name="first">value to be multiplied</param>
		/// <param name="index">index of the power of ten</param>
		/// <returns>Double</returns>
		private static double MultiplyAndRoundToDouble( long first, int index )
		{
			long h;
			long total;
			long odm = LongTableP[ index ];
			long binExponent = LongTableQ[ index ];

			// Unsigned 64x64 multiplication, built from 32-bit partial products
			total = (first & 0x00000000FFFFFFFF) * (odm & 0x00000000FFFFFFFF);
			h = ((first >> 32) & 0x00000000FFFFFFFF) * ((odm >> 32) & 0x00000000FFFFFFFF);

			// Cross products are split. Their high 32 bits go straight into h, and their low 32
			// bits are shifted up and added to total with carry.
			long x1 = ((first >> 32) & 0x00000000FFFFFFFF) * (odm & 0x00000000FFFFFFFF);
			h += (x1 >> 32) & 0x00000000FFFFFFFF;
			long x2 = (x1 << 32);

			// long has no unsigned carry, so the carry out of total + x2 is read from the top
			// bits: both operands set, or exactly one set and the sum's top bit clear.
			if (total < 0) 
			{ 
				total += x2; 
				if (x2 < 0) { h = h + 1; }
				else if (total >= 0) { h = h + 1; }
			} else {
				total += x2;
				if (x2 < 0 && total >= 0) { h = h + 1; } 
			}

			x1 = (first & 0x00000000FFFFFFFF) * ((odm >> 32) & 0x00000000FFFFFFFF);
			h += (x1 >> 32) & 0x00000000FFFFFFFF;
			x2 = (x1 << 32);

			if (total < 0) 
			{ 
				total += x2; 
				if (x2 < 0) { h = h + 1; }
				else if (total >= 0) { h = h + 1; }
			} else {
				total += x2;
				if (x2 < 0 && total >= 0) { h = h + 1; } 
			}

			// Normalize the product so that the leading bit sits at bit 52
			int shift;
			int lowIdx, highIdx, midIdx;
			if (h == 0)
			{
				if (total >= 0)
				{
					h = total;
				}
				else
				{
					// With h zero, total becomes the high part. If its top bit is set it is halved
					// first so h stays non-negative, and the exponent is raised to match.
					h = (total >> 1) & long.MaxValue;
					binExponent++;
				}

				lowIdx = 0;
				highIdx = LongTableR.Length - 1;
				do
				{
					// Binary search for the last LongTableR entry not above h. highIdx is then
					// used as the position of h's leading bit.
					midIdx = (lowIdx + highIdx) / 2;
					if (h < LongTableR[midIdx])
						highIdx = midIdx - 1;
					else
						lowIdx = midIdx + 1;
				} while (lowIdx <= highIdx);

				if (highIdx < 52)
				{
					shift = 52 - highIdx;
					h <<= shift;
					// The extra 64 accounts for the value having moved from the low word into h.
					binExponent -= shift + 64;
				}
				else
				{
					shift = highIdx - 52;
					// Bits shifted out of h are kept at the top of total, so the rounding step
					// still sees the first discarded bit.
					total = h << (64 - shift);
					h >>= shift;
					binExponent += shift - 64;
				}
			}
			else if (h < 0x0010000000000000L || h >= 0x0020000000000000L)
			{
				lowIdx = 0;
				highIdx = LongTableR.Length - 1;
				do
				{
					midIdx = (lowIdx + highIdx) / 2;
					if (h < LongTableR[midIdx])
						highIdx = midIdx - 1;
					else
						lowIdx = midIdx + 1;
				} while (lowIdx <= highIdx);

				if (highIdx < 52)
				{
					shift = 52 - highIdx;
					if (total >= 0)
						h = (h << shift) | ((total >> (64 - shift)) & long.MaxValue);
					else
						h = (h << shift) | (((total >> 1) & long.MaxValue) >> (63 - shift));
					total <<= shift;
					binExponent -= shift;
				}
				else
				{
					shift = highIdx - 52;
					total = h << (64 - shift);
					h >>= shift;
					binExponent += shift;
				}
			}

			// Assemble the IEEE bits, rounding on the highest discarded bit
			x1 = (h & 0x000FFFFFFFFFFFFFL) | 0x4330000000000000L;
			// Rounds half up on the first discarded bit. A carry out of the fraction moves into
			// x1's exponent field, which 0x4330000000000000 sets to 1075.
			if (total < 0)
				x1++;
			x2 = x1 + ((binExponent + 2L) << 52);
			// A negative or zero exponent field means the result is below the normal range, so it
			// is rebuilt from h as a subnormal. A shift beyond 52 bits leaves nothing, and 0 is
			// returned.
			if (x2 < 0 || (x2 & 0x7FF0000000000000L) == 0)
			{
				// Denormalized result
				binExponent += 2L + ((x1 & 0x7FF0000000000000L) >> 52);
				x2 = h;
				if (binExponent <= 0)
					shift = (int)(-binExponent);
				else
					shift = 0;
				if (shift > 52)
					return 0;
				if (shift > 0)
					x2 >>= shift;
				if ((x2 & 1L) == 0)
					x2 >>= 1;
				else
					x2 = (x2 >> 1) + 1L;
			}

			ValueUnion bits = default(ValueUnion);
			bits.Double = 0;
			bits.Long = x2;
			return bits.Double;
		}
	}
}
