/*
 * Groups named protocol code constants, plus one static byte table. Several constants share a
 * value under different names: Code2A, Code2B, Code2C, Code2D, Code2E and Code2F all equal 2. A
 * comparison therefore matches whichever of these names it uses, and a name does not make its
 * value unique. Code0, Code1B, Code1C, Code2C, Code2D, Code3B and Code5C are typed byte and need
 * no cast where a byte is expected. All the rest are int.
 */
using MiviTra.Common;
namespace JalroNia.Oracle.Wire
{
	internal sealed class ProtocolCodes
	{
		internal const string RevisionString = "$Revision:   1.21.1.0  $";
		internal const byte Code0 = 0;
		internal const int Code1A = 1;
		internal const int Code2A = 2;
		internal const int Code3A = 3;
		internal const int Code4A = 4;
		internal const int Code5A = 5;
		internal const int Code6A = 6;
		internal const int Code7A = 7;
		internal const int Code9A = 9;
		internal const int Code11A = 11;
		internal const int Code12A = 12;
		internal const int Code13A = 13;
		internal const int Code14A = 14;
		internal const int Code19A = 19;
		internal const int Code82A = 82;
		internal const int Code81A = 81;
		internal const int Code58A = 58;
		internal const int Code2B = 2;
		internal const int Code5B = 5;
		internal const int Code8A = 8;
		internal const int Code9B = 9;
		internal const int Code12B = 12;
		internal const int Code13B = 13;
		internal const int Code14B = 14;
		internal const int Code15A = 15;
		internal const int Code20A = 20;
		internal const int Code59A = 59;
		internal const int Code71A = 71;
		internal const int Code94A = 94;
		internal const int Code98A = 98;
		internal const int Code96A = 96;
		internal const int Code118A = 118;
		internal const int Code115A = 115;
		internal const int Code103A = 103;
		internal const int Code104A = 104;
		internal const int Code67A = 67;
		internal const int Code107A = 107;
		internal const int Code128A = 128;
		internal const int Code129A = 129;
		internal const int Code130A = 130;
		internal const byte Code1B = 1;
		internal const byte Code1C = 1;
		internal const byte Code2C = 2;
		internal const byte Code2D = 2;
		internal const byte Code3B = 3;
		internal const byte Code5C = 5;
		/// <summary>
		/// Code999A, Code998A, Code2007A and the 180–252 codes exceed what some byte fields can
		/// hold, so they suit only int comparisons. Only the 180–252 codes would still fit an
		/// unsigned byte.
		/// </summary>
		internal const int Code999A = 999;
		internal const int Code96B = 96;
		internal const int Code97A = 97;
		internal const int Code1D = 1;
		internal const int Code8B = 8;
		internal const int Code2E = 2;
		internal const int Code3C = 3;
		internal const int Code6B = 6;
		internal const int Code23A = 23;
		internal const int Code15B = 15;
		internal const int Code24A = 24;
		internal const int Code104B = 104;
		internal const int Code11B = 11;
		internal const int Code102A = 102;
		internal const int Code116A = 116;
		internal const int Code12C = 12;
		internal const int Code113A = 113;
		internal const int Code112A = 112;
		internal const int Code114A = 114;
		internal const int Code109A = 109;
		internal const int Code100A = 100;
		internal const int Code101A = 101;
		internal const int Code111A = 111;
		internal const int Code180A = 180;
		internal const int Code181A = 181;
		internal const int Code182A = 182;
		internal const int Code183A = 183;
		internal const int Code208A = 208;
		internal const int Code231A = 231;
		internal const int Code250A = 250;
		internal const int Code251A = 251;
		internal const int Code252A = 252;
		internal const int Code2007A = 2007;
		internal const int Code58B = 58;
		internal const int Code998A = 998;
		/// <summary>
		/// Code0B through Code17A form another int series that repeats values already defined
		/// above, such as 1, 2 and 12.
		/// </summary>
		internal const int Code0B = 0;
		internal const int Code1E = 1;
		internal const int Code2F = 2;
		internal const int Code3D = 3;
		internal const int Code6C = 6;
		internal const int Code7B = 7;
		internal const int Code8C = 8;
		internal const int Code9C = 9;
		internal const int Code10A = 10;
		internal const int Code11C = 11;
		internal const int Code12D = 12;
		internal const int Code15C = 15;
		internal const int Code16A = 16;
		internal const int Code17A = 17;
		/// <summary>
		/// The only member that is not a constant: a static array of ten entries, created once when
		/// the class is initialized and shared by every user.
		/// </summary>
		public static byte[] ColumnOrderTable = new byte[]
		{
			17,
			6,
			16,
			12,
			15,
			10,
			11,
			8,
			2,
			1
		};
	}
}
