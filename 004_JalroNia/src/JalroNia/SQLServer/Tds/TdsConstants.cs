namespace JalroNia.SQLServer.Tds {
  internal class TdsConstants {
    
    /// <summary>
    /// Revision tag string kept as data; nothing in this class reads it.
    /// </summary>
    internal const string ConstantsRevision = "$Revision:   1.10.4.0  $";
    /// <summary>
    /// Largest value an unsigned 16-bit field can hold (2^16 - 1).
    /// </summary>
    internal const int MaxUInt16Value = 65535;
    /// <summary>
    /// Kept as long so comparisons against 64-bit lengths need no cast.
    /// </summary>
    internal const long NegativeOneLong = -1L;
    internal const long NegativeTwoLong = -2L;
    internal const int Constant5 = 8;
    internal const int Constant6 = 1;
    internal const int Constant7 = 2;
    internal const int Constant8 = 3;
    internal const int Constant9 = 4;
    internal const int Constant10 = 6;
    internal const int Constant11 = 7;
    internal const int Constant12 = 10;
    internal const int Constant13 = 13;
    internal const int Constant14 = 14;
    internal const int Constant15 = 16;
    internal const int Constant16 = 17;
    internal const int Constant17 = 18;
    internal const int Constant18 = 0;
    internal const int Constant19 = 1;
    internal const int Constant20 = 2;
    /// <summary>
    /// Same value as the constant above it; the two are separate names, so changing one does not
    /// change the other.
    /// </summary>
    internal const int Constant21 = 2;
    internal const int Constant22 = 4;
    internal const byte Constant23 = 0x00;
    internal const byte Constant24 = 0x88;
    internal const byte Constant25 = 0xd3;
    internal const byte Constant26 = 0xa5;
    internal const byte Constant27 = 0x81;
    internal const byte Constant28 = 0xfd;
    internal const byte Constant29 = 0xfe;
    internal const byte Constant30 = 0xff;
    internal const byte Constant31 = 0xe3;
    internal const byte Constant32 = 0xaa;
    internal const byte Constant33 = 0xad;
    internal const byte Constant34 = 0xab;
    internal const byte Constant35 = 0x78;
    internal const byte Constant36 = 0xa9;
    internal const byte Constant37 = 0xac;
    internal const byte Constant38 = 0x79;
    internal const byte Constant39 = 0xd1;
    internal const byte Constant40 = 0xa4;
    internal const byte Constant41 = 0xed;
    /// <summary>
    /// Consecutive codes from 0x01 to 0x13, with 0x0e absent from the sequence.
    /// </summary>
    internal const int Constant42 = 0x01;
    internal const int Constant43 = 0x02;
    internal const int Constant44 = 0x03;
    internal const int Constant45 = 0x04;
    internal const int Constant46 = 0x05;
    internal const int Constant47 = 0x06;
    internal const int Constant48 = 0x07;
    internal const int Constant49 = 0x08;
    internal const int Constant50 = 0x09;
    internal const int Constant51 = 0x0a;
    internal const int Constant52 = 0x0b;
    internal const int Constant53 = 0x0c;
    internal const int Constant54 = 0x0d;
    internal const int Constant55 = 0x0f;
    internal const int Constant56 = 0x10;
    internal const int Constant57 = 0x11;
    internal const int Constant58 = 0x12;
    internal const int Constant59 = 0x13;
    internal const int Constant60 = 1;
    internal const int Constant61 = 2;
    internal const int Constant62 = 0xc;
    internal const int Constant63 = 0x10;
    internal const int Constant64 = 0x20;
    internal const int Constant65 = 0x00c0;
    internal const int Constant66 = 0;
    internal const int Constant67 = 4;
    internal const int Constant68 = 8;
    internal const byte Constant69 = 0xad;
    internal const byte Constant70 = 0xaf;
    internal const byte Constant71 = 0x7f;
    internal const byte Constant72 = 0xa5;
    internal const byte Constant73 = 0xa7;
    internal const byte Constant74 = 0x2d;
    internal const byte Constant75 = 0x32;
    internal const byte Constant76 = 0x68;
    internal const byte Constant77 = 0x2f;
    internal const byte Constant78 = 0x3d;
    internal const byte Constant79 = 0x6f;
    internal const byte Constant80 = 0x37;
    internal const byte Constant81 = 0x6a;
    internal const byte Constant82 = 0x3e;
    internal const byte Constant83 = 0x6d;
    internal const byte Constant84 = 0x22;
    internal const byte Constant85 = 0x30;
    internal const byte Constant86 = 0x34;
    internal const byte Constant87 = 0x38;
    internal const byte Constant88 = 0x7f;
    internal const byte Constant89 = 0x26;
    internal const byte Constant90 = 0x3c;
    internal const byte Constant91 = 0x6e;
    internal const byte Constant92 = 0x3f;
    internal const byte Constant93 = 0x6c;
    internal const byte Constant94 = 0xef;
    internal const byte Constant95 = 0x63;
    internal const byte Constant96 = 0xe7;
    internal const byte Constant97 = 0x3a;
    internal const byte Constant98 = 0x3b;
    internal const byte Constant99 = 0x7a;
    internal const byte Constant100 = 0x62;
    internal const byte Constant101 = 0x23;
    internal const byte Constant102 = 0x24;
    internal const byte Constant103 = 0x25;
    /// <summary>
    /// Single-bit masks from 0x01 to 0x80, so they can be ORed together into one byte.
    /// </summary>
    internal const byte Constant104 = 0x27;
    internal const byte Constant105 = 0xf1;
    internal const byte Constant106 = 0xf0;
    internal const byte Constant107 = 0x1f;
    internal const byte Constant108 = 0x50;
    internal const int Constant109 = 0x01;
    internal const int Constant110 = 0x02;
    internal const int Constant111 = 0x01;
    internal const int Constant112 = 0x02;
    internal const int Constant113 = 0x04;
    internal const int Constant114 = 0x08;
    internal const int Constant115 = 0x10;
    internal const int Constant116 = 0x20;
    internal const int Constant117 = 0x40;
    internal const int Constant118 = 0x80;
    internal const int Constant119 = 0x01;
    internal const int Constant120 = 0x02;
    internal const int Constant121 = 0x04;
    internal const int Constant122 = 0x08;
    internal const int Constant123 = 0x10;
    /// <summary>
    /// Bit masks start at 0x1000, leaving the low 12 bits for other flags in the same word.
    /// </summary>
    internal const int Constant124 = 0x1000;
    internal const int Constant125 = 0x2000;
    internal const int Constant126 = 0x4000;
    internal const int Constant127 = 0x8000;
    internal const int Constant128 = 0x10000;
    internal const int Constant129 = 0x20000;
    internal const int Constant130 = 0x40000;
    internal const int Constant131 = 0x80000;
    internal const int Constant132 = 0x100000;
    internal const int Constant133 = 0x01;
    internal const int Constant134 = 0x02;
    internal const int Constant135 = 0x04;
    internal const int Constant136 = 0x08;
    internal const int Constant137 = 0x2000;
    internal const int Constant138 = 0x4000;
    internal const int Constant139 = 0x10000;
    internal const int Constant140 = 0x20000;
    internal const int Constant141 = 0x40000;
    internal const int Constant142 = 0x1;
    internal const int Constant143 = 0x2;
    internal const int Constant144 = 0x3;
    internal const int Constant145 = 0x1;
    internal const int Constant146 = 0x2;
    internal const int Constant147 = 0x4;
    internal const int Constant148 = 0x8;
    internal const int Constant149 = 0x10;
    internal const int Constant150 = 0x20;
    internal const int Constant151 = 0x40;
    /// <summary>
    /// Eleven single-bit masks spanning bits 0 to 10 of a 16-bit field.
    /// </summary>
    internal const int Constant152 = 0x0001;
    internal const int Constant153 = 0x0002;
    internal const int Constant154 = 0x0004;
    internal const int Constant155 = 0x0008;
    internal const int Constant156 = 0x0010;
    internal const int Constant157 = 0x0020;
    internal const int Constant158 = 0x0040;
    internal const int Constant159 = 0x0080;
    internal const int Constant160 = 0x0100;
    internal const int Constant161 = 0x0200;
    internal const int Constant162 = 0x0400;
    internal const int Constant163 = 0x4;
    internal const int Constant164 = 0x8;
    internal const int Constant165 = 0x10;
    internal const int Constant166 = 0x20;
    internal const int Constant167 = 0;
    /// <summary>
    /// These masks are single bits except 0x000C, which covers two bits (0x0004 | 0x0008).
    /// </summary>
    internal const int Constant168 = 0x01;
    internal const int Constant169 = 0x02;
    internal const int Constant170 = 128;
    internal const int Constant171 = 0x00ff;
    internal const int Constant172 = 0x0001;
    internal const int Constant173 = 0x0002;
    internal const int Constant174 = 0x0004;
    internal const int Constant175 = 0x000C;
    internal const int Constant176 = 0x0010;
    internal const int Constant177 = 0x0020;
    internal const int Constant178 = 0x423A;
    internal const int Constant179 = 198;
    internal const int Constant180 = 199;
    internal const int Constant181 = 222;
    internal const int Constant182 = 223;
    internal const int Constant183 = 224;
    internal const int Constant184 = 33;
    internal const int Constant185 = 193;
    internal const int Constant186 = 216;
    internal const int Constant187 = 125;
    internal const int Constant188 = 126;
    internal const int Constant189 = 0;
    internal const int Constant190 = 1;
    internal const int Constant191 = 2;
    internal const int Constant192 = 3;
    internal const int Constant193 = 4;
    internal const int Constant194 = 0x01;
    /// <summary>
    /// Values 0 to 3 stored as bytes so they can be written directly as one protocol byte.
    /// </summary>
    internal const byte Constant195 = 0x00;
    internal const byte Constant196 = 0x01;// 1
    internal const byte Constant197 = 0x02;// 2
    internal const byte Constant198 = 0x03;
    internal const int Constant199 = 0x01;
    internal const int Constant200 = 0x02;
    internal const int Constant201 = 0x03;
    internal const int Constant202 = 1;

    
    internal const int Constant203 = 2;
    internal const int Constant204 = 3;
    internal const int Constant205 = 4;
    internal const int Constant206 = 5;
    internal const int Constant207 = 6;
    internal const int Constant208 = 7;
    internal const int Constant209 = 8;
    internal const int Constant210 = 9;
    internal const int Constant211 = 10;
    internal const int Constant212 = 11;
    internal const int Constant213 = 12;
    internal const int Constant214 = 13;
    internal const int Constant215 = 14;
    internal const int Constant216 = 15;
    /// <summary>
    /// These names are matched by position, so reordering or inserting entries changes which name
    /// an index selects. The list holds 15 entries, indexes 0 to 14.
    /// </summary>
    internal static string[] CursorProcedureNames = new string[]{
                                          "sp_cursor",
                                          "sp_cursoropen",
                                          "sp_cursorprepare",
                                          "sp_cursorexecute",
                                          "sp_cursorprepexec",
                                          "sp_cursorunprepare",
                                          "sp_cursorfetch",
                                          "sp_cursoroption",
                                          "sp_cursorclose",
                                          "sp_executesql",
                                          "sp_prepare",
                                          "sp_execute",
                                          "sp_prepexec",
                                          "sp_prepexecrpc",
                                          "sp_unprepare"};
  }
}
