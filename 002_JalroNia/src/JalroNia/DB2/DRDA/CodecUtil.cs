using JalroNia.DB2;
using System;
using System.Collections;
namespace JalroNia.DB2.DRDA {
    internal partial class CodecUtil : DrdaConstants {
        internal const string RevisionTag = "$Revision:   1.35.4.0  $";
        private const int LevelTwo = 2;
        private const int LevelOne = 1;
        private const int LevelZero = 0;
        /// <summary>
        /// Non-generic Hashtable: keys and values are object, so callers must cast what they get
        /// back, and a missing key reads as null rather than throwing.
        /// </summary>
        private static Hashtable CodePointNames;
        private static Hashtable TypeByName;
        /// <summary>
        /// Only this table is internal. Every other table here is private to CodecUtil.
        /// </summary>
        internal static DescriptorType[] Descriptors;
        /// <summary>
        /// These arrays have no initializers, so each stays null until it is assigned.
        /// </summary>
        private static char[] Separators;
        private static int[] IndexLengths;
        private static int[] IntTableJ;
        private static int[] IntTableK;
        private static int[] Flags;
        private static int[] IntTableM;
        private static int[] IntTableN;
        private static int[] IntTableO;
        private static long[] LongTableP;
        private static long[] LongTableQ;
        private static long[] LongTableR;
        private static long[] Counters;
        private static long[] Identifiers;
        private static double[] DoubleTableU;
        private static double[] DoubleTableV;
        private static byte[] ByteTableW;
        private static int[] Codes;
        private static byte[] ByteTableY;
        private static byte[] ByteTableZ;
        private static byte[] ByteTableAa;
        private static uint[] UIntTableAb;
        private static string[] Labels;
        internal CodecUtil() {
        }

        /// <summary>
        /// An FD:OCA null indicator: a byte with the high bit set (a negative value) marks the
        /// value as null and no data follows; zero or a positive value means data follows.
        /// </summary>
        internal static bool IsNullIndicator(byte indicator) {
            return (indicator & 0x80) != 0;
        }

        /// <summary>
        /// The bits of a 4-byte IBM hexadecimal float (as an MVS server sends a REAL) turned into
        /// the bits of the IEEE float of the same value, by DRDAUtil's conversion.
        /// </summary>
        internal static int FromIbmFloat(int bits) {
            byte[] hfp = { (byte)(bits >> 24), (byte)(bits >> 16), (byte)(bits >> 8), (byte)bits };
            return BitConverter.ToInt32(BitConverter.GetBytes(DRDAUtil.ibm2IeeeSingleFloat(hfp)), 0);
        }

        /// <summary> The same for an 8-byte IBM hexadecimal float (a DOUBLE). </summary>
        internal static long FromIbmFloat(long bits) {
            byte[] hfp = new byte[8];
            for (int i = 0; i < 8; i++) {
                hfp[i] = (byte)(bits >> (56 - 8 * i));
            }
            return BitConverter.DoubleToInt64Bits(DRDAUtil.ibm2IeeeDoubleFloat(hfp));
        }
    }
}
