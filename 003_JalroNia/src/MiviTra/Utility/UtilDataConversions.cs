using System;
using System.Text;

namespace MiviTra.Utility
{
	internal class UtilDataConversions
	{
		internal const string footprint = "$Revision:   1.8  $";

		/// <summary>
		/// Upper-case hex digits indexed by nibble value, 0 to 15.
		/// </summary>
		static readonly char [] Digits = {
											'0' , '1' , '2' , '3' , '4' , '5' ,
											'6' , '7' , '8' , '9' , 'A' , 'B' ,
											'C' , 'D' , 'E' , 'F'
										};
		/// <summary>
		/// Format a byte into a hexadecimal string representation
		/// </summary>
		/// <param name="b">byte to be converted</param>
		/// <returns>string containing formatted byte</returns>
		internal static string byteToHex(byte b)
		{
			char [] array;
			array = new char[]{
								  Digits[(b >> 4) & 0x0F],
								  Digits[b & 0x0F]
							  };
			return new string(array);
		}

		/// <summary>
		/// Format bytes into a ASCII text
		/// </summary>
		/// <param name="bytes">array to be converted</param>
		/// <returns>string containing decoded string characters</returns>
		internal static string ASCIIBytesToString (byte [] bytes, int len)
		{
			// UTF8Encoding decodes to Unicode string
			// ASCIIEncoding decodes to ASCII
			ASCIIEncoding rawAscii = new ASCIIEncoding();
			return rawAscii.GetString(bytes, 0, len);
		}

		/// <summary>
		/// Convert characters to a hex string
		/// </summary>
		/// <param name="bytes">bytes to convert</param>
		/// <param name="len">count of bytes to convert</param>
		/// <returns>hex string</returns>
		internal static string bytesToString (byte[] bytes, int len)
		{
			StringBuilder stringBuilder = new StringBuilder(len*2);
			for (int i = 0; i < len; i++)
			{
				stringBuilder.Append(Digits[(bytes[i] >> 4) & 0x0F]);
				stringBuilder.Append(Digits[bytes[i] & 0x0F]);
			}
			return stringBuilder.ToString();
		}
	}	
}
