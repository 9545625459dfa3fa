/*
 * Holds the fixed values this client layer works with: product identification text, coded
 * character set numbers, buffer and block sizes, numbered name, type and column limits, header
 * bytes, code points, option flags, error codes and SQL text templates. Nothing here runs; every
 * member is read by other code. The SQL templates carry {0} and {1} composite-format placeholders
 * to be filled before use, plus ? or :H markers for bound values. Members declared const are
 * copied into each caller at compile time, while the static fields further down are read at run
 * time. Many members share a value, so a number alone cannot say which name it came from.
 */
namespace JalroNia.DB2.DRDA {
    /// <summary>
    /// Has no instance members; every member is const or static, so it is reached through the type
    /// name and an instance adds nothing.
    /// </summary>
    internal class DrdaConstants {
		internal const string DdtVendorPrefix = "DDT";
		/// <summary>
		/// Version, name and release are kept as strings, so the leading zero in "03020" survives;
		/// converting the value to a number would drop it.
		/// </summary>
		internal const string ProductVersion = "03020";
		internal const string ProductName = "DDA";
		internal const string ProductRelease = "320";
		/// <summary>
		/// Upper-case identifiers held as text; a comparison against them only matches input in the
		/// same case unless that comparison ignores case.
		/// </summary>
		internal const string DefaultPackageCollection = "NULLID";
		internal const string RunPackageName = "RUN";
		/// <summary>
		/// DefaultBufferSize, FetchBufferSize and CharBufferSize all equal 200 but are separate
		/// names, so one can change without moving the others.
		/// </summary>
		internal const int DefaultBufferSize = 200;
		/// <summary>
		/// 64 is 0x40, a single bit, so it can be combined with other flags by OR and tested by AND
		/// without disturbing the other bits of the byte.
		/// </summary>
		internal const byte AutoCommitIndicator = 64;
		/// <summary>
		/// Coded character set identifiers held as int. Ccsid1252Name below carries the same number
		/// as Ccsid1252 in text form for places that need a string.
		/// </summary>
		internal const int CcsidUtf8 = 1208;
		internal const int CcsidUtf16 = 1200;
		internal const int Ccsid500 = 500;
		internal const int Ccsid37 = 37;
		internal const int Ccsid1252 = 1252;
		internal const int Ccsid5348 = 5348;
		/// <summary>
		/// Must stay equal to Ccsid1252 written as decimal text, because the two carry one value in
		/// two forms.
		/// </summary>
		internal const string Ccsid1252Name = "1252";
		/// <summary>
		/// Distinct values 1 and 2, so a single int can record which of the two ways of producing a
		/// unit-of-work identifier applies.
		/// </summary>
		internal const int ServerGeneratedUowId = 1;
		internal const int ClientGeneratedUowId = 2;
		/// <summary>
		/// 32768 is one more than short.MaxValue (32767), so a length this large does not fit a
		/// signed 16-bit field; MaxQueryBlockSize and MaxBlockSize below stay at 32767 and do fit.
		/// </summary>
		internal const int CallBufferSize = 32768;
		internal const int FetchBufferSize = 200;
		/// <summary>
		/// Port number held as int; 446 lies inside the 0 to 65535 range of a TCP port.
		/// </summary>
		internal const int DrdaPort = 446;
		internal const int BufferSize2048 = 2048;
		internal const int BufferSize32 = 32;
		/// <summary>
		/// 32767 equals short.MaxValue, the largest length a signed 16-bit field can hold.
		/// </summary>
		internal const int MaxQueryBlockSize = 32767;
		internal const int PrepareBufferSize = 320;
		internal const int MaxBlockSize = 32767;
		/// <summary>
		/// 131068 is 4 × 32767, four times MaxBlockSize.
		/// </summary>
		internal const int MaxExtdtaSize = 131068;
		internal const int MaxLobDataSize = 10485440;
		/// <summary>
		/// 16384 is 2^14, exactly half of CallBufferSize.
		/// </summary>
		internal const int DefaultMaxBlockSize = 16384;
		/// <summary>
		/// Product identifier strings. Several share a leading part: every QDB2/ entry begins with
		/// ProductIdDb2 and the QTDSQL entries share "QTDSQL". A prefix test against "QDB2"
		/// therefore also matches "QDB2/NT" or "QDB2/LINUX390", so exact and prefix lookups give
		/// different answers, and in a chain of prefix tests the longer identifiers have to be
		/// tested first.
		/// </summary>
		internal const string ProductIdZos = "2D528";
		internal const string ProductIdZosV2 = "2D529";
		internal const string ProductIdQtdsql370 = "QTDSQL370";
		internal const string ProductIdQtdsql400 = "QTDSQL400";
		internal const string ProductIdQtdsqlX86 = "QTDSQLX86";
		internal const string ProductIdQtdsqlAsc = "QTDSQLASC";
		internal const string ProductIdQtdsqlVax = "QTDSQLVAX";
		internal const string ProductIdQtdsqlJvm = "QTDSQLJVM";
		internal const string ProductIdDb2Nt = "QDB2/NT";
		internal const string ProductIdDb2Linux = "QDB2/LINUX";
		internal const string ProductIdDb2Linux390 = "QDB2/LINUX390";
		internal const string ProductIdDb2Aix = "QDB2/6000";
		internal const string ProductIdDb2Sun = "QDB2/SUN";
		internal const string ProductIdDb2Hpux = "QDB2/HPUX";
		internal const string ProductIdDb2 = "QDB2";
		internal const string ProductIdQas = "QAS";
		/// <summary>
		/// Lower-case "true" and "false"; an exact ordinal comparison with these fails for "True"
		/// and "False", the text that bool.ToString returns.
		/// </summary>
		internal const string TrueText = "true";
		internal const string FalseText = "false";
		internal const string PublicGroup = "PUBLIC";
		internal const string NameSeparator = ".";
		/// <summary>
		/// The number 31 kept as text so it can be placed into generated strings without
		/// conversion.
		/// </summary>
		internal const string NameLengthText = "31";
		internal const string Apostrophe = "'";
		internal const string CursorStability = "CS";
		/// <summary>
		/// IsoFormat and IsoFormatUs hold the same text, so code branching on which of the two it
		/// received cannot tell them apart by value.
		/// </summary>
		internal const string IsoFormat = "ISO";
		internal const string IsoFormatUs = "ISO";
		internal const string SysDQualifier = "SYSD";
		internal const string FormatCodeNe = "NE";
		internal const string DefaultKeyword = "DEFAULT";
		internal const string ServiceName = "JALRONIA";
		internal const string OneText = "1";
		internal const int CharBufferSize = 200;
		internal const int CcsidStringLength = 68;
		internal const string ModuleName = "DTNT4DB2";
		/// <summary>
		/// SingleSqlard, MultipleSqlard and ExtendedSqlard take the distinct values 1, 2 and 3.
		/// </summary>
		internal const int SingleSqlard = 1;
		internal const int MultipleSqlard = 2;
		internal const int ExtendedSqlard = 3;
		/// <summary>
		/// Name length limits. MaxUserIdLength and many numbered entries equal 18, others 128, 64,
		/// 30 or 8. Because the entries are numbered rather than named for their use, a change must
		/// go to the exact entry a caller reads, not to every entry that happens to share the
		/// value.
		/// </summary>
		internal const int MaxUserIdLength = 18;
		internal const int NameLength01 = 18;
		internal const int NameLength02 = 128;
		internal const int NameLength03 = 64;
		internal const int NameLength04 = 18;
		internal const int NameLength05 = 18;
		internal const int NameLength06 = 128;
		internal const int NameLength07 = 18;
		internal const int NameLength08 = 30;
		internal const int NameLength09 = 18;
		internal const int NameLength10 = 18;
		internal const int NameLength11 = 64;
		internal const int NameLength12 = 18;
		internal const int NameLength13 = 128;
		internal const int NameLength14 = 18;
		internal const int NameLength15 = 18;
		internal const int NameLength16 = 18;
		internal const int NameLength17 = 128;
		internal const int NameLength18 = 18;
		internal const int NameLength19 = 128;
		internal const int NameLength20 = 18;
		internal const int NameLength21 = 18;
		internal const int NameLength22 = 18;
		internal const int NameLength23 = 18;
		internal const int NameLength24 = 128;
		internal const int NameLength25 = 8;
		internal const int NameLength26 = 30;
		internal const int NameLength27 = 8;
		internal const int NameLength28 = 8;
		internal const int NameLength29 = 8;
		internal const int NameLength30 = 8;
		internal const int NameLength31 = 8;
		internal const int NameLength32 = 128;
		internal const int NameLength33 = 8;
		internal const int NameLength34 = 30;
		internal const int NameLength35 = 8;
		internal const int NameLength36 = 8;
		internal const int NameLength37 = 18;
		internal const int NameLength38 = 8;
		internal const int NameLength39 = 18;
		/// <summary>
		/// Numbered length and size limits. Many repeat one another: TypeLimit003, 009 and 015 are
		/// all 255, and TypeLimit004, 030 and 036 are all 32704. As with the name lengths, edit the
		/// specific entry rather than every match of a value. TypeLimit095 and TypeLimit105 are 0,
		/// so any size tested against them only passes when it is empty.
		/// </summary>
		internal const int TypeLimit001 = 16;
		internal const int TypeLimit002 = 64;
		internal const int TypeLimit003 = 255;
		/// <summary>
		/// 32704 is 63 less than 32767; TypeLimit006, TypeLimit033 and TypeLimit039 (16352) are
		/// each exactly half of it.
		/// </summary>
		internal const int TypeLimit004 = 32704;
		internal const int TypeLimit005 = 127;
		internal const int TypeLimit006 = 16352;
		internal const int TypeLimit007 = 32765;
		internal const int TypeLimit008 = 254;
		internal const int TypeLimit009 = 255;
		internal const int TypeLimit010 = 750;
		internal const int TypeLimit011 = 64;
		internal const int TypeLimit012 = 225;
		internal const int TypeLimit013 = 15;
		internal const int TypeLimit014 = 254;
		internal const int TypeLimit015 = 255;
		internal const int TypeLimit016 = 254;
		internal const int TypeLimit017 = 32765;
		internal const int TypeLimit018 = 127;
		internal const int TypeLimit019 = 127;
		internal const int TypeLimit020 = 16382;
		internal const int TypeLimit021 = 10;
		internal const int TypeLimit022 = 8;
		internal const int TypeLimit023 = 26;
		internal const int TypeLimit024 = 31;
		internal const int TypeLimit025 = 4;
		internal const int TypeLimit026 = 8;
		internal const int TypeLimit027 = 8;
		internal const int TypeLimit028 = 4;
		internal const int TypeLimit029 = 2;
		internal const int TypeLimit030 = 32704;
		internal const int TypeLimit031 = 32672;
		internal const int TypeLimit032 = 32739;
		internal const int TypeLimit033 = 16352;
		internal const int TypeLimit034 = 16383;
		internal const int TypeLimit035 = 8500;
		internal const int TypeLimit036 = 32704;
		internal const int TypeLimit037 = 32700;
		internal const int TypeLimit038 = 32740;
		internal const int TypeLimit039 = 16352;
		internal const int TypeLimit040 = 16350;
		internal const int TypeLimit041 = 16370;
		/// <summary>
		/// 2147483647 is int.MaxValue, so adding any positive amount to these limits in int
		/// arithmetic overflows, wrapping to a negative number in an unchecked context and throwing
		/// in a checked one.
		/// </summary>
		internal const int TypeLimit042 = 2147483647;
		internal const int TypeLimit043 = 2147483647;
		/// <summary>
		/// 15728640 is 15 × 1048576; TypeLimit050 below is exactly half of it.
		/// </summary>
		internal const int TypeLimit044 = 15728640;
		internal const int TypeLimit045 = 2147483647;
		internal const int TypeLimit046 = 2147483647;
		internal const int TypeLimit047 = 15728640;
		/// <summary>
		/// 1073741823 is 2^30 − 1, which is int.MaxValue / 2 under integer division.
		/// </summary>
		internal const int TypeLimit048 = 1073741823;
		internal const int TypeLimit049 = 1073741823;
		internal const int TypeLimit050 = 7864320;
		internal const int TypeLimit051 = 40;
		internal const int TypeLimit052 = 32767;
		internal const int TypeLimit053 = 32767;
		internal const int TypeLimit054 = 32767;
		internal const int TypeLimit055 = 16383;
		internal const int TypeLimit056 = 32767;
		internal const int TypeLimit057 = 32767;
		internal const int TypeLimit058 = 32767;
		internal const int TypeLimit059 = 16383;
		internal const int TypeLimit060 = 32767;
		internal const int TypeLimit061 = 32767;
		internal const int TypeLimit062 = 32767;
		internal const int TypeLimit063 = 16383;
		internal const int TypeLimit064 = 32767;
		internal const int TypeLimit065 = 32767;
		internal const int TypeLimit066 = 32767;
		internal const int TypeLimit067 = 255;
		internal const int TypeLimit068 = 255;
		internal const int TypeLimit069 = 255;
		internal const int TypeLimit070 = 32767;
		internal const int TypeLimit071 = 32767;
		internal const int TypeLimit072 = 8;
		internal const int TypeLimit073 = 4;
		internal const int TypeLimit074 = 31;
		internal const int TypeLimit075 = 31;
		internal const int TypeLimit076 = 31;
		internal const int TypeLimit077 = 4;
		internal const int TypeLimit078 = 4;
		internal const int TypeLimit079 = 4;
		internal const int TypeLimit080 = 4;
		internal const int TypeLimit081 = 40;
		internal const int TypeLimit082 = 8;
		internal const int TypeLimit083 = 4;
		internal const int TypeLimit084 = 2;
		internal const int TypeLimit085 = 1;
		internal const int TypeLimit086 = 10;
		internal const int TypeLimit087 = 8;
		internal const int TypeLimit088 = 26;
		internal const int TypeLimit089 = 6;
		internal const int TypeLimit090 = 16;
		internal const int TypeLimit091 = 64;
		internal const int TypeLimit092 = 750;
		internal const int TypeLimit093 = 254;
		internal const int TypeLimit094 = 18;
		internal const int TypeLimit095 = 0;
		internal const int TypeLimit096 = 15;
		internal const int TypeLimit097 = 16;
		internal const int TypeLimit098 = 17;
		internal const int TypeLimit099 = 16;
		internal const int TypeLimit100 = 16;
		internal const int TypeLimit101 = 500;
		internal const int TypeLimit102 = 1024;
		internal const int TypeLimit103 = 30;
		internal const int TypeLimit104 = 128;
		internal const int TypeLimit105 = 0;
		internal const int TypeLimit106 = 26;
		internal const int TypeLimit107 = 27;
		internal const int TypeLimit108 = 8;
		internal const int TypeLimit109 = 4;
		/// <summary>
		/// 65535 is ushort.MaxValue, the largest unsigned 16-bit value; it cannot be stored in a
		/// short.
		/// </summary>
		internal const int TypeLimit110 = 65535;
		internal const int TypeLimit111 = 32767;
		internal const int TypeLimit112 = 6;
		/// <summary>
		/// Header byte values. 208 is 0xD0 (128 + 64 + 16) and 240 is 0xF0 (128 + 64 + 32 + 16), so
		/// each covers several of the single-bit values 128, 64, 32 and 16 declared beside them.
		/// HeaderByte06 is 0, and HeaderByte08 to HeaderByte13 are 1 to 5 and 15.
		/// </summary>
		internal const byte HeaderByte01 = 208;
		internal const byte HeaderByte02 = 128;
		internal const byte HeaderByte03 = 64;
		internal const byte HeaderByte04 = 32;
		internal const byte HeaderByte05 = 16;
		internal const byte HeaderByte06 = 0;
		internal const byte HeaderByte07 = 240;
		internal const byte HeaderByte08 = 1;
		internal const byte HeaderByte09 = 2;
		internal const byte HeaderByte10 = 3;
		internal const byte HeaderByte11 = 4;
		internal const byte HeaderByte12 = 5;
		internal const byte HeaderByte13 = 15;
		/// <summary>
		/// Declared short so they can be assigned to 16-bit fields without a cast; HeaderValue08,
		/// 12 and 13 all equal 255, and HeaderValue14 and 15 both equal 3.
		/// </summary>
		internal const short HeaderValue01 = 112;
		internal const short HeaderValue02 = 113;
		internal const short HeaderValue03 = 117;
		internal const short HeaderValue04 = 118;
		internal const short HeaderValue05 = 120;
		internal const short HeaderValue06 = 127;
		internal const short HeaderValue07 = 126;
		internal const short HeaderValue08 = 255;
		internal const short HeaderValue09 = 128;
		/// <summary>
		/// 32767 is short.MaxValue; HeaderValue11, one more, is declared int because 32768 cannot
		/// be a short constant and the compiler rejects it.
		/// </summary>
		internal const short HeaderValue10 = 32767;
		internal const int HeaderValue11 = 32768;
		internal const short HeaderValue12 = 255;
		internal const short HeaderValue13 = 255;
		internal const short HeaderValue14 = 3;
		internal const short HeaderValue15 = 3;
		internal const short HeaderValue16 = 4;
		/// <summary>
		/// Single bits 0x80, 0x40, 0x20 and 0x10 of a byte. OR-ing some of them keeps each testable
		/// on its own by AND: 128 | 32 gives 160, and 160 &amp; 64 gives 0.
		/// </summary>
		internal const byte StatusBit01 = 128;
		internal const byte StatusBit02 = 64;
		internal const byte StatusBit03 = 32;
		internal const byte StatusBit04 = 16;
		/// <summary>
		/// ColumnLimit01 is 65535, ushort.MaxValue; ColumnLimit08 is 0. Several later entries
		/// repeat sizes 8, 4, 26 and 10 that also appear among the TypeLimit constants.
		/// </summary>
		internal const int ColumnLimit01 = 65535;
		internal const int ColumnLimit02 = 254;
		internal const int ColumnLimit03 = 32700;
		internal const int ColumnLimit04 = 32704;
		internal const int ColumnLimit05 = 32672;
		internal const int ColumnLimit06 = 8;
		internal const int ColumnLimit07 = 4;
		internal const int ColumnLimit08 = 0;
		internal const int ColumnLimit09 = 8;
		internal const int ColumnLimit10 = 4;
		internal const int ColumnLimit11 = 2;
		internal const int ColumnLimit12 = 10;
		internal const int ColumnLimit13 = 8;
		internal const int ColumnLimit14 = 26;
		internal const int ColumnLimit15 = 6;
		/// <summary>
		/// Code point values, declared short to match 16-bit fields. Each name is only its decimal
		/// value, so the names say nothing about meaning. All are positive and below
		/// short.MaxValue. A few pairs share one value: CodePoint8543B with CodePoint8543,
		/// CodePoint6410B with CodePoint6410, and CodePoint6409B with CodePoint6409. A switch
		/// cannot use both names of a pair as case labels, and a value-to-name lookup cannot tell
		/// the two names apart.
		/// </summary>
		internal const short CodePoint62 = 62;
		internal const short CodePoint8545 = 8545;
		internal const short CodePoint8537 = 8537;
		internal const short CodePoint8475 = 8475;
		internal const short CodePoint9249 = 9249;
		internal const short CodePoint8477 = 8477;
		internal const short CodePoint9251 = 9251;
		internal const short CodePoint8496 = 8496;
		internal const short CodePoint9245 = 9245;
		internal const short CodePoint9244 = 9244;
		internal const short CodePoint9250 = 9250;
		internal const short CodePoint9221 = 9221;
		internal const short CodePoint8516 = 8516;
		internal const short CodePoint8517 = 8517;
		internal const short CodePoint8486 = 8486;
		internal const short CodePoint8540 = 8540;
		internal const short CodePoint4509 = 4509;
		internal const short CodePoint4510 = 4510;
		internal const short CodePoint4508 = 4508;
		internal const short CodePoint8455 = 8455;
		internal const short CodePoint8515 = 8515;
		internal const short CodePoint4208 = 4208;
		internal const short CodePoint12 = 12;
		internal const short CodePoint8501 = 8501;
		internal const short CodePoint9267 = 9267;
		internal const short CodePoint9269 = 9269;
		internal const short CodePoint9268 = 9268;
		internal const short CodePoint9266 = 9266;
		internal const short CodePoint9277 = 9277;
		internal const short CodePoint9276 = 9276;
		internal const short CodePoint8454 = 8454;
		internal const short CodePoint4507 = 4507;
		internal const short CodePoint9216 = 9216;
		internal const short CodePoint9217 = 9217;
		internal const short CodePoint9246 = 9246;
		internal const short CodePoint8488 = 8488;
		internal const short CodePoint8495 = 8495;
		internal const short CodePoint8544 = 8544;
		internal const short CodePoint9218 = 9218;
		internal const short CodePoint9219 = 9219;
		internal const short CodePoint9220 = 9220;
		internal const short CodePoint9222 = 9222;
		internal const short CodePoint9225 = 9225;
		internal const short CodePoint8449 = 8449;
		internal const short CodePoint4444 = 4444;
		internal const short CodePoint8459 = 8459;
		internal const short CodePoint6409 = 6409;
		internal const short CodePoint6410 = 6410;
		internal const short CodePoint6402 = 6402;
		internal const short CodePoint6401 = 6401;
		internal const short CodePoint9259 = 9259;
		internal const short CodePoint9264 = 9264;
		internal const short CodePoint9275 = 9275;
		internal const short CodePoint9274 = 9274;
		internal const short CodePoint9305 = 9305;
		internal const short CodePoint9226 = 9226;
		internal const short CodePoint4446 = 4446;
		internal const short CodePoint8472 = 8472;
		internal const short CodePoint8473 = 8473;
		internal const short CodePoint5243 = 5243;
		internal const short CodePoint5248 = 5248;
		internal const short CodePoint5245 = 5245;
		internal const short CodePoint8491 = 8491;
		internal const short CodePoint8490 = 8490;
		internal const short CodePoint9240 = 9240;
		internal const short CodePoint4486 = 4486;
		internal const short CodePoint9232 = 9232;
		internal const short CodePoint9228 = 9228;
		internal const short CodePoint9229 = 9229;
		internal const short CodePoint9238 = 9238;
		internal const short CodePoint9256 = 9256;
		internal const short CodePoint4584 = 4584;
		internal const short CodePoint4585 = 4585;
		internal const short CodePoint9257 = 9257;
		internal const short CodePoint9283 = 9283;
		internal const short CodePoint9281 = 9281;
		internal const short CodePoint9282 = 9282;
		internal const short CodePoint9285 = 9285;
		internal const short CodePoint9284 = 9284;
		internal const short CodePoint9262 = 9262;
		internal const short CodePoint9260 = 9260;
		internal const short CodePoint9265 = 9265;
		internal const short CodePoint9261 = 9261;
		internal const short CodePoint9279 = 9279;
		internal const short CodePoint9280 = 9280;
		internal const short CodePoint9286 = 9286;
		internal const short CodePoint9287 = 9287;
		internal const short CodePoint7170 = 7170;
		internal const short CodePoint9239 = 9239;
		internal const short CodePoint9288 = 9288;
		internal const short CodePoint9289 = 9289;
		internal const short CodePoint4484 = 4484;
		internal const short CodePoint4485 = 4485;
		internal const short CodePoint5206 = 5206;
		internal const short CodePoint8513 = 8513;
		internal const short CodePoint8512 = 8512;
		internal const short CodePoint8487 = 8487;
		internal const short CodePoint9290 = 9290;
		internal const short CodePoint9291 = 9291;
		internal const short CodePoint9297 = 9297;
		internal const short CodePoint9298 = 9298;
		internal const short CodePoint9299 = 9299;
		internal const short CodePoint5186 = 5186;
		internal const short CodePoint5124 = 5124;
		internal const short CodePoint5235 = 5235;
		internal const short CodePoint7171 = 7171;
		internal const short CodePoint5202 = 5202;
		internal const short CodePoint6400 = 6400;
		internal const short CodePoint8506 = 8506;
		internal const short CodePoint4574 = 4574;
		internal const short CodePoint8465 = 8465;
		internal const short CodePoint9237 = 9237;
		internal const short CodePoint8519 = 8519;
		internal const short CodePoint4513 = 4513;
		internal const short CodePoint9253 = 9253;
		internal const short CodePoint8478 = 8478;
		internal const short CodePoint8511 = 8511;
		internal const short CodePoint9252 = 9252;
		internal const short CodePoint8461 = 8461;
		internal const short CodePoint4506 = 4506;
		internal const short CodePoint8485 = 8485;
		internal const short CodePoint8457 = 8457;
		internal const short CodePoint8484 = 8484;
		internal const short CodePoint8458 = 8458;
		internal const short CodePoint8467 = 8467;
		internal const short CodePoint8466 = 8466;
		internal const short CodePoint8497 = 8497;
		internal const short CodePoint9247 = 9247;
		internal const short CodePoint9248 = 9248;
		internal const short CodePoint8476 = 8476;
		internal const short CodePoint8493 = 8493;
		internal const short CodePoint8460 = 8460;
		internal const short CodePoint8505 = 8505;
		internal const short CodePoint7172 = 7172;
		internal const short CodePoint6415 = 6415;
		internal const short CodePoint6413 = 6413;
		internal const short CodePoint6416 = 6416;
		internal const short CodePoint6430 = 6430;
		internal const short CodePoint6428 = 6428;
		internal const short CodePoint6417 = 6417;
		internal const short CodePoint4415 = 4415;
		internal const short CodePoint8504 = 8504;
		internal const short CodePoint8452 = 8452;
		internal const short CodePoint4398 = 4398;
		internal const short CodePoint6405 = 6405;
		internal const short CodePoint8551 = 8551;
		internal const short CodePoint8521 = 8521;
		internal const short CodePoint8522 = 8522;
		internal const short CodePoint8535 = 8535;
		internal const short CodePoint8528 = 8528;
		internal const short CodePoint8498 = 8498;
		internal const short CodePoint8543 = 8543;
		internal const short CodePoint8532 = 8532;
		internal const short CodePoint8468 = 8468;
		internal const short CodePoint8499 = 8499;
		internal const short CodePoint8541 = 8541;
		internal const short CodePoint8542 = 8542;
		internal const short CodePoint9242 = 9242;
		internal const short CodePoint9243 = 9243;
		internal const short CodePoint8539 = 8539;
		internal const short CodePoint8543B = 8543;
		internal const short CodePoint8450 = 8450;
		internal const short CodePoint8508 = 8508;
		internal const short CodePoint8510 = 8510;
		internal const short CodePoint8509 = 8509;
		internal const short CodePoint8534 = 8534;
		internal const short CodePoint8531 = 8531;
		internal const short CodePoint8533 = 8533;
		internal const short CodePoint8530 = 8530;
		internal const short CodePoint8463 = 8463;
		internal const short CodePoint8474 = 8474;
		internal const short CodePoint8453 = 8453;
		internal const short CodePoint8456 = 8456;
		internal const short CodePoint8451 = 8451;
		internal const short CodePoint8464 = 8464;
		internal const short CodePoint9272 = 9272;
		internal const short CodePoint9273 = 9273;
		internal const short CodePoint8489 = 8489;
		internal const short CodePoint6408 = 6408;
		internal const short CodePoint4511 = 4511;
		internal const short CodePoint5176 = 5176;
		internal const short CodePoint4397 = 4397;
		internal const short CodePoint4383 = 4383;
		internal const short CodePoint8514 = 8514;
		internal const short CodePoint4391 = 4391;
		internal const short CodePoint4586 = 4586;
		internal const short CodePoint8520 = 8520;
		internal const short CodePoint1 = 1;
		internal const short CodePoint2 = 2;
		internal const short CodePoint8462 = 8462;
		internal const short CodePoint8470 = 8470;
		internal const short CodePoint4516 = 4516;
		internal const short CodePoint6410B = 6410;
		internal const short CodePoint6409B = 6409;
		internal const short CodePoint4514 = 4514;
		internal const short CodePoint4502 = 4502;
		internal const short CodePoint4572 = 4572;
		internal const short CodePoint6411 = 6411;
		internal const short CodePoint4445 = 4445;
		internal const short CodePoint9296 = 9296;
		internal const short CodePoint8479 = 8479;
		internal const short CodePoint9278 = 9278;
		internal const short CodePoint8471 = 8471;
		internal const short CodePoint4423 = 4423;
		internal const short CodePoint4435 = 4435;
		internal const short CodePoint9292 = 9292;
		internal const short CodePoint9293 = 9293;
		internal const short CodePoint9294 = 9294;
		internal const short CodePoint4461 = 4461;
		internal const short CodePoint9295 = 9295;
		internal const short CodePoint4442 = 4442;
		internal const short CodePoint5129 = 5129;
		internal const short CodePoint9254 = 9254;
		internal const short CodePoint9255 = 9255;
		internal const short CodePoint9271 = 9271;
		internal const short CodePoint8482 = 8482;
		internal const short CodePoint8481 = 8481;
		internal const short CodePoint9270 = 9270;
		internal const short CodePoint8480 = 8480;
		internal const short CodePoint8483 = 8483;
		internal const short CodePoint4532 = 4532;
		internal const short CodePoint4425 = 4425;
		internal const short CodePoint4487 = 4487;
		internal const short CodePoint4426 = 4426;
		internal const short CodePoint4573 = 4573;
		internal const short CodePoint6418 = 6418;
		internal const short CodePoint6407 = 6407;
		internal const short CodePoint8507 = 8507;
		internal const short CodePoint41 = 41;
		internal const short CodePoint8538 = 8538;
		internal const short CodePoint47 = 47;
		internal const short CodePoint53 = 53;
		internal const short CodePoint48 = 48;
		internal const short CodePoint8518 = 8518;
		internal const short CodePoint8469 = 8469;
		internal const short CodePoint4522 = 4522;
		internal const short CodePoint4524 = 4524;
		internal const short CodePoint9258 = 9258;
		internal const short CodePoint9263 = 9263;
		internal const short CodePoint4512 = 4512;
		internal const short CodePoint4420 = 4420;
		internal const short CodePoint6403 = 6403;
		/// <summary>
		/// Option flags. From OptionFlag02 on, each value is a power of two, 2^17 (131072) up to
		/// 2^31, so flags can be ORed into one mask and tested separately; OptionFlag01 is 0 and
		/// sets no bit. OptionFlag09 repeats OptionFlag08 and OptionFlag15 repeats OptionFlag14, so
		/// within each pair both names set and test the same bit.
		/// </summary>
		internal const int OptionFlag01 = 0;
		internal const int OptionFlag02 = 131072;
		internal const int OptionFlag03 = 262144;
		internal const int OptionFlag04 = 524288;
		internal const int OptionFlag05 = 1048576;
		internal const int OptionFlag06 = 2097152;
		internal const int OptionFlag07 = 4194304;
		internal const int OptionFlag08 = 8388608;
		internal const int OptionFlag09 = 8388608;
		internal const int OptionFlag10 = 16777216;
		internal const int OptionFlag11 = 33554432;
		internal const int OptionFlag12 = 67108864;
		internal const int OptionFlag13 = 134217728;
		internal const int OptionFlag14 = 268435456;
		internal const int OptionFlag15 = 268435456;
		internal const int OptionFlag16 = 536870912;
		internal const int OptionFlag17 = 1073741824;
		/// <summary>
		/// 2^31 is one past int.MaxValue, so this flag is declared uint. Combining it with an int
		/// flag promotes both operands to long: OptionFlag17 | OptionFlag18 is a long equal to
		/// 3221225472.
		/// </summary>
		internal const uint OptionFlag18 = 2147483648u;
		internal const short CodePoint6145 = 6145;
		internal const short CodePoint6406 = 6406;
		internal const short CodePoint6146 = 6146;
		internal const short CodePoint6404 = 6404;
		internal const short CodePoint9300 = 9300;
		internal const short CodePoint9301 = 9301;
		internal const short CodePoint9302 = 9302;
		internal const short CodePoint9303 = 9303;
		internal const short CodePoint9304 = 9304;
		internal const short CodePoint5123 = 5123;
		internal const short CodePoint5324 = 5324;
		internal const short CodePoint5188 = 5188;
		internal const short CodePoint5128 = 5128;
		internal const short CodePoint5244 = 5244;
		internal const short CodePoint5236 = 5236;
		internal const short CodePoint9231 = 9231;
		internal const short CodePoint5313 = 5313;
		internal const short CodePoint5184 = 5184;
		internal const short CodePoint5192 = 5192;
		internal const short CodePoint9223 = 9223;
		internal const short CodePoint5180 = 5180;
		internal const short CodePoint5312 = 5312;
		internal const short CodePoint7169 = 7169;
		internal const short CodePoint8193 = 8193;
		internal const short CodePoint4205 = 4205;
		internal const short CodePoint6147 = 6147;
		internal const short CodePoint8194 = 8194;
		internal const short CodePoint8196 = 8196;
		internal const short CodePoint8197 = 8197;
		internal const short CodePoint8198 = 8198;
		internal const short CodePoint8199 = 8199;
		internal const short CodePoint8200 = 8200;
		internal const short CodePoint8210 = 8210;
		internal const short CodePoint6148 = 6148;
		internal const short CodePoint8201 = 8201;
		internal const short CodePoint4161 = 4161;
		internal const short CodePoint8202 = 8202;
		internal const short CodePoint8212 = 8212;
		internal const short CodePoint8203 = 8203;
		internal const short CodePoint8195 = 8195;
		internal const short CodePoint8204 = 8204;
		internal const short CodePoint8205 = 8205;
		internal const short CodePoint8206 = 8206;
		internal const short CodePoint8207 = 8207;
		internal const short CodePoint8208 = 8208;
		internal const short CodePoint4206 = 4206;
		internal const short CodePoint6149 = 6149;
		internal const short CodePoint4181 = 4181;
		internal const short CodePoint4201 = 4201;
		internal const short CodePoint5292 = 5292;
		internal const short CodePoint5187 = 5187;
		internal const short CodePoint5228 = 5228;
		internal const short CodePoint16 = 16;
		internal const short CodePoint5242 = 5242;
		internal const short CodePoint7168 = 7168;
		internal const short CodePoint9224 = 9224;
		internal const short CodePoint9227 = 9227;
		internal const short CodePoint9233 = 9233;
		internal const short CodePoint9234 = 9234;
		internal const short CodePoint9235 = 9235;
		internal const short CodePoint9230 = 9230;
		internal const short CodePoint9236 = 9236;
		internal const short CodePoint9241 = 9241;
		internal const short CodePoint4680 = 4680;
		internal const short CodePoint4207 = 4207;
		internal const short CodePoint4717 = 4717;
		internal const short CodePoint8717 = 8717;
		internal const short CodePoint8705 = 8705;
		internal const short CodePoint4658 = 4658;
		internal const short CodePoint8712 = 8712;
		internal const short CodePoint4636 = 4636;
		internal const short CodePoint4692 = 4692;
		internal const short CodePoint4683 = 4683;
		internal const short CodePoint4688 = 4688;
		internal const short CodePoint8733 = 8733;
		internal const short CodePoint8741 = 8741;
		internal const short CodePoint8714 = 8714;
		internal const short CodePoint8718 = 8718;
		internal const short CodePoint8715 = 8715;
		internal const short CodePoint8716 = 8716;
		internal const short CodePoint8720 = 8720;
		internal const short CodePoint4632 = 4632;
		internal const short CodePoint4624 = 4624;
		internal const short CodePoint4691 = 4691;
		internal const short CodePoint8722 = 8722;
		internal const short CodePoint8709 = 8709;
		internal const short CodePoint8710 = 8710;
		internal const short CodePoint8713 = 8713;
		internal const short CodePoint4677 = 4677;
		internal const short CodePoint4689 = 4689;
		internal const short CodePoint8706 = 8706;
		internal const short CodePoint8719 = 8719;
		internal const short CodePoint8711 = 8711;
		internal const short CodePoint8730 = 8730;
		internal const short CodePoint8707 = 8707;
		internal const short CodePoint8708 = 8708;
		internal const short CodePoint8721 = 8721;
		internal const short CodePoint8728 = 8728;
		internal const short CodePoint4659 = 4659;
		internal const short CodePoint8729 = 8729;
		internal const short CodePoint4633 = 4633;
		internal const short CodePoint8723 = 8723;
		internal const short CodePoint4684 = 4684;
		internal const short CodePoint4703 = 4703;
		internal const short CodePoint4690 = 4690;
		/// <summary>
		/// FieldLimit01 and FieldLimit02 are both 32 and FieldLimit03 is 255, the largest value an
		/// unsigned byte holds.
		/// </summary>
		internal const int FieldLimit01 = 32;
		internal const int FieldLimit02 = 32;
		internal const int FieldLimit03 = 255;
		internal const short CodePoint4179 = 4179;
		internal const short CodePoint4536 = 4536;
		internal const short CodePoint4540 = 4540;
		internal const short CodePoint4611 = 4611;
		internal const short CodePoint6419 = 6419;
		internal const short CodePoint8523 = 8523;
		internal const short CodePoint8502 = 8502;
		internal const short CodePoint8503 = 8503;
		/// <summary>
		/// From here on the members are static fields rather than const, so they are read at run
		/// time instead of being copied into callers. None is readonly, so any code in the assembly
		/// could assign a new value that every later reader would then see.
		/// </summary>
		internal static int ErrorCodeNotFound = -426;
		internal static int ErrorCodeNotSupported = -427;
		/// <summary>
		/// Single-character arrays in the char[] form taken by string.Trim, TrimStart, TrimEnd and
		/// Split. Each array is one shared instance, so writing to an element changes it for every
		/// user.
		/// </summary>
		internal static char[] QuoteChars = new char[] {'\"'};
		internal static char[] SingleQuoteChars = new char[] {'\''};
		/// <summary>
		/// Version kept as the text "200", unlike the numeric constants around it.
		/// </summary>
		internal static string DefaultVersion = "200";
		/// <summary>
		/// CursorOption, EnvelopeOption and ServerLevel fields each hold the number in their own
		/// name, so reading one gives the same value as writing that number directly.
		/// </summary>
		internal static int CursorOption1 = 1;
		internal static int CursorOption2 = 2;
		internal static int CursorOption3 = 3;
		internal static int CursorOption4 = 4;
		internal static int CursorOption5 = 5;
		internal static int CursorOption6 = 6;
		internal static int CursorOption7 = 7;
		internal static int CursorOption8 = 8;
		internal static int CursorOption9 = 9;
		internal static int EnvelopeOption1 = 1;
		internal static int EnvelopeOption2 = 2;
		internal static int ServerLevel1 = 1;
		internal static int ServerLevel2 = 2;
		internal static int ServerLevel3 = 3;
		internal static int ServerLevel4 = 4;
		internal static int ServerLevel5 = 5;
		internal static int ServerLevel7 = 7;
		internal static int ServerLevel8 = 8;
		internal static int ServerLevel9 = 9;
		internal static int ServerLevel10 = 10;
		internal static int ServerLevel11 = 11;
		internal static int ServerLevel12 = 12;
		internal static int ServerLevel13 = 13;
		internal static int ServerLevel14 = 14;
		internal static int ServerLevel15 = 15;
		internal static int ServerLevel16 = 16;
		internal static int ServerLevel17 = 17;
		internal static int ServerLevel18 = 18;
		internal static int ServerLevel19 = 19;
		internal static int ServerLevel20 = 20;
		internal static int ServerLevel21 = 21;
		internal static int ServerLevel22 = 22;
		internal static int ServerLevel23 = 23;
		internal static int ServerLevel24 = 24;
		internal static int ServerLevel25 = 25;
		/// <summary>
		/// BehaviorOption is 1, the same as CursorOption1, EnvelopeOption1 and ServerLevel1, so a
		/// value alone cannot show which of these sets it came from.
		/// </summary>
		internal static int BehaviorOption = 1;
		/// <summary>
		/// Negative error codes, like ErrorCodeNotFound and ErrorCodeNotSupported above. A
		/// comparison against one needs the sign, for example -4020 rather than 4020.
		/// </summary>
		internal static int ErrorCode4000 = -4000;
		internal static int ErrorCode4020 = -4020;
		internal static int ErrorCode4021 = -4021;
		internal static int ErrorCode4050 = -4050;
		internal static int ErrorCode4051 = -4051;
		internal static int ErrorCode4053 = -4053;
		internal static int ErrorCode4060 = -4060;
		internal static int ErrorCode4061 = -4061;
		internal static int ErrorCode4070 = -4070;
		internal static int ErrorCode4071 = -4071;
		internal static int ErrorCode4072 = -4072;
		internal static int ErrorCode4073 = -4073;
		internal static int ErrorCode4074 = -4074;
		/// <summary>
		/// SQL type codes held as short. SqlTypeNull is 0 and the rest are distinct values from 257
		/// to 275, so each can be a switch label next to the others.
		/// </summary>
		internal static short SqlTypeNull = 0;
		internal static short SqlTypeCodeA = 275;
		internal static short SqlTypeCodeB = 261;
		internal static short SqlTypeCodeC = 263;
		internal static short SqlTypeCodeD = 267;
		internal static short SqlTypeCodeE = 257;
		internal static short SqlTypeCodeF = 268;
		internal static short SqlTypeCodeG = 260;
		internal static short SqlTypeCodeH = 270;
		internal static string DigestA = "4690fa1f7b9e1d4442c86c9114603fdecf071edcec5f626e21e256aed9ea34e4";
		internal static string DigestB = "c62112d73ee613f0947ab31f0f6846a1bff5b3a4ca0d60bc1e4c7a0d8c16b3e3";

		/// <summary>
		/// Primary key columns from the SYSCST and SYSKEYCST catalog tables. {0} is a placeholder
		/// for the qualifier of those tables. The two ? markers take the table schema and then the
		/// table name. Constraint rows are joined to key columns on both constraint name and schema
		/// and are limited to PRIMARY KEY constraints. ORDER BY 1, 2, 4 sorts by output positions:
		/// schema, table, then key position.
		/// </summary>
		internal const string PrimaryKeyColumnsQuery = "SELECT CST.TABLE_SCHEMA, CST.TABLE_NAME, KC.COLUMN_NAME, CAST(KC.ORDINAL_POSITION AS SMALLINT) FROM {0}.SYSCST CST, {0}.SYSKEYCST KC WHERE CST.CONSTRAINT_NAME = KC.CONSTRAINT_NAME AND CST.CONSTRAINT_SCHEMA = KC.CONSTRAINT_SCHEMA AND CST.TABLE_SCHEMA = ? AND CST.TABLE_NAME = ? AND CST.CONSTRAINT_TYPE = 'PRIMARY KEY' ORDER BY 1, 2, 4";
		/// <summary>
		/// Older form that reads SYSCOLUMNS alone. A column counts as a key column when KEYSEQ is 1
		/// or more, and KEYSEQ gives its place, so a two-column key returns rows with KEYSEQ 1 and
		/// 2. It uses the same {0} qualifier and the same two ? markers as the query above.
		/// </summary>
		internal const string PrimaryKeyColumnsQueryLegacy = "SELECT CO.TBCREATOR, CO.TBNAME, CO.NAME, CO.KEYSEQ FROM {0}.SYSCOLUMNS CO WHERE CO.KEYSEQ  >= 1 AND CO.TBCREATOR = ? AND CO.TBNAME= ? ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";
		/// <summary>
		/// Same filters and output as the SYSCOLUMNS query, with a left outer join to the type 'P'
		/// rows of SYSTABCONST on creator and table name. Because the join is outer and every
		/// selected column comes from CO, a table with no matching SYSTABCONST row still returns
		/// its key columns.
		/// </summary>
		internal const string PrimaryKeyColumnsOuterJoinQuery = "SELECT  CO.TBCREATOR, CO.TBNAME, CO.NAME, CO.KEYSEQ FROM {0}.SYSCOLUMNS CO LEFT OUTER JOIN TABLE(SELECT * FROM {0}.SYSTABCONST WHERE TYPE = 'P') K ON CO.TBCREATOR = K.TBCREATOR AND CO.TBNAME = K.TBNAME WHERE CO.KEYSEQ >= 1 AND CO.TBCREATOR = ? AND CO.TBNAME = ? ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";
		/// <summary>
		/// Key columns read through INDEXES and INDEXCOLUSE. Only indexes whose UNIQUERULE is 'P'
		/// are kept, and rows are ordered by COLSEQ. {0} and the two ? markers work as in the
		/// queries above.
		/// </summary>
		internal const string IndexColumnsQuery = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
		/// <summary>
		/// These queries select from SYSIBM.SYSDUMMY1, so one row comes back, and FOR FETCH ONLY
		/// makes the cursor read-only. This one returns the bound parameter cast to a BLOB of up to
		/// 2G.
		/// </summary>
		internal const string BlobCastQuery = "SELECT CAST(? AS BLOB(2G)) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";
		/// <summary>
		/// Three ? markers in order: the value, the 1-based start position and the length. A start
		/// of 5 and a length of 10 return bytes 5 through 14.
		/// </summary>
		internal const string BlobSubstrQuery = "SELECT SUBSTR(CAST(? AS BLOB(2G)),?,?) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";
		/// <summary>
		/// Returns one row holding the byte length of the parameter after it is cast to BLOB.
		/// </summary>
		internal const string BlobLengthQuery = "SELECT LENGTH(CAST(? AS BLOB(2G))) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";
		/// <summary>
		/// Same single-row cast as BlobCastQuery, for character data; the DBCLOB form below uses 1G
		/// where the other casts use 2G.
		/// </summary>
		internal const string ClobCastQuery = "SELECT CAST(? AS CLOB(2G)) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";
		internal const string DbclobCastQuery = "SELECT CAST(? AS DBCLOB(1G)) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";


		/// <summary>
		/// Both read CURRENT_PATH and differ only in the table named in FROM, QSYS2.QSQPTABL or
		/// SYSIBM.SYSDUMMY1.
		/// </summary>
		internal const string CurrentPathQsys2Query = "SELECT CURRENT_PATH FROM QSYS2.QSQPTABL FOR FETCH ONLY";
		internal const string CurrentPathQuery = "SELECT CURRENT_PATH FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";
		/// <summary>
		/// Counts matching procedures, so the result is one row whose value is 0 when none exists.
		/// {0} (schema) and {1} (specific name) sit inside single quotes, so the substituted text
		/// becomes part of a SQL string literal and any apostrophe in it has to be doubled first.
		/// Literal braces added to this text would need doubling to survive composite formatting.
		/// </summary>
		internal const string ProcedureExistsQuery = "SELECT COUNT(*) " + 
			"FROM SYSIBM.SYSROUTINES " + 
			"WHERE ROUTINETYPE = 'P' " + 
			"AND SCHEMA = '{0}' " + 
			"AND SPECIFICNAME = '{1}'";
		/// <summary>
		/// Same existence count against QSYS2.SYSPROCS, matching SPECIFIC_SCHEMA and SPECIFIC_NAME;
		/// the placeholders behave as in ProcedureExistsQuery.
		/// </summary>
		internal const string ProcedureExistsQsys2Query = "SELECT COUNT(*) " + 
			"FROM QSYS2.SYSPROCS " + 
			"WHERE SPECIFIC_SCHEMA = '{0}' AND SPECIFIC_NAME = '{1}'";

		/// <summary>
		/// Same existence count against SYSCAT.PROCEDURES, matching PROCSCHEMA and PROCNAME.
		/// </summary>
		internal const string ProcedureExistsCatalogQuery = "SELECT COUNT(*) " + 
			"FROM SYSCAT.PROCEDURES " + 
			"WHERE PROCSCHEMA = '{0}' AND PROCNAME = '{1}'";

		/// <summary>
		/// Describes each procedure parameter from SYSROUTINES joined to SYSPARMS, in ORDINAL
		/// order. TYPE_ID uses SOURCETYPEID unless it is 0, and DATATYPEID otherwise. NULLABLE is 1
		/// for parameter styles D, N and J, 0 for G and -1 for any other style. DIRECTION maps
		/// ROWTYPE P, O and B to I, O and IO, and anything else to empty text. Each CASE takes its
		/// first matching WHEN, so a TIMESTAMP parameter gets precision 26, scale 6 and size 26,
		/// and a DECIMAL with LENGTH 7 gets size 9.
		/// </summary>
		internal const string ProcedureParametersQuery = "SELECT "+
			"SPP.PARMNAME, "+
			"CASE WHEN SPP.SOURCETYPEID = 0 THEN SPP.DATATYPEID ELSE SPP.SOURCETYPEID END AS TYPE_ID, "+
			"CASE WHEN SP.PARAMETER_STYLE = 'D' THEN 1 WHEN SP.PARAMETER_STYLE = 'N' THEN 1 WHEN SP.PARAMETER_STYLE = 'J' THEN 1 WHEN SP.PARAMETER_STYLE = 'G' THEN 0 ELSE -1 END AS NULLABLE, "+
			"CASE WHEN SPP.ROWTYPE = 'P' THEN 'I' WHEN SPP.ROWTYPE = 'O' THEN 'O' WHEN SPP.ROWTYPE = 'B' THEN 'IO' ELSE '' END AS DIRECTION, "+
			"CAST ("+
			"CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 10 "+
			"WHEN SPP.TYPENAME = 'SMALLINT' THEN 5 "+
			"WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 21 "+
			"WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 53 "+
			"WHEN SPP.TYPENAME = 'REAL' THEN 21 "+
			"WHEN SPP.TYPENAME = 'DOUBLE' THEN 53 "+
			"WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 7 "+
			"WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 15 "+
			"WHEN SPP.TYPENAME = 'REAL' THEN 7 "+
			"WHEN SPP.TYPENAME = 'DOUBLE' THEN 15 "+
			"WHEN SPP.TYPENAME = 'DATE' THEN 10 "+
			"WHEN SPP.TYPENAME = 'TIME' THEN 8 "+
			"WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 "+
			"ELSE 0 "+
			"END AS SMALLINT) AS PRECISION, "+
			"CAST ("+
			"CASE WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.SCALE "+
			"WHEN SPP.TYPENAME = 'INTEGER' THEN 0 "+
			"WHEN SPP.TYPENAME = 'SMALLINT' THEN 0 "+
			"WHEN SPP.TYPENAME = 'TIME' THEN 0 "+
			"WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 6 "+
			"ELSE 0 "+
			"END AS SMALLINT) AS SCALE, "+
			"CAST ("+
			"CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 4 "+
			"WHEN SPP.TYPENAME = 'SMALLINT' THEN 2 "+
			"WHEN SPP.TYPENAME = 'CHAR' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'VARCHAR' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.LENGTH+2 "+
			"WHEN SPP.TYPENAME = 'GRAPHIC' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'VARG' THEN SPP.LENGTH*2 "+
			"WHEN SPP.TYPENAME = 'VARGAPHIC' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'LONG VARGRAPHIC' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'BLOB' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'CLOB' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'DBCLOB' THEN SPP.LENGTH "+
			"WHEN SPP.TYPENAME = 'DATE' THEN 10 "+
			"WHEN SPP.TYPENAME = 'TIME' THEN 8 "+
			"WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 "+
			"WHEN SPP.TYPENAME = 'ROWID' THEN SPP.LENGTH "+
			"ELSE SPP.LENGTH "+
			"END AS INTEGER) AS SIZE, "+
			"SPP.SUBTYPE AS CHARTYPE, SPP.TYPENAME AS TYPENAME "+
			"FROM SYSIBM.SYSROUTINES SP RIGHT JOIN SYSIBM.SYSPARMS SPP ON SP.ROUTINEID = SPP.ROUTINEID "+
			"WHERE SP.ROUTINETYPE = 'P' "+
			"AND SP.SCHEMA = '{0}' "+
			"AND SP.SPECIFICNAME = '{1}' "+
			"ORDER BY SPP.ORDINAL";

		/// <summary>
		/// Describes each parameter from QSYS2.SYSPARMS, in ORDINAL_POSITION order, under the
		/// aliases used by ProcedureParametersQuery. TYPE_ID maps DATA_TYPE text to a number, with
		/// 0 for any type not listed. PRECISION and SCALE fall back to 0 through VALUE when the
		/// catalog value is null. A DECIMAL of precision 7 gets size 7/2 + 1, which is 4 under
		/// integer division. A DECFLOAT gets size 8 at precision 16 and 16 otherwise. CHARTYPE is
		/// 'B' for character types whose CCSID is 0, 65535 or null, and a space otherwise.
		/// </summary>
		internal const string RoutineParametersQuery = "SELECT "+
			"SPP.PARAMETER_NAME, "+
			"CAST ("+
			"CASE WHEN SPP.DATA_TYPE = 'INTEGER' THEN 496 "+
			"WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 500 "+
			"WHEN SPP.DATA_TYPE = 'BIGINT' THEN 492 "+
			"WHEN SPP.DATA_TYPE = 'DECIMAL' THEN 484 "+
			"WHEN SPP.DATA_TYPE = 'NUMERIC' THEN 488 "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 480 "+
			"WHEN SPP.DATA_TYPE = 'REAL' THEN 480 "+
			"WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN 404 "+
			"WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 960 "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER' THEN 452 "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN 448 "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN 408 "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 964 "+
			"WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN 468 "+
			"WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN 464 "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN 412 "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 968 "+
			"WHEN SPP.DATA_TYPE = 'DATE' THEN 384 "+
			"WHEN SPP.DATA_TYPE = 'TIME' THEN 388 "+
			"WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 392 "+
			"WHEN SPP.DATA_TYPE = 'DATALINK' THEN 396 "+
			"WHEN SPP.DATA_TYPE = 'DECFLOAT' THEN 996 "+
			"ELSE 0 "+
			"END AS INTEGER) AS TYPE_ID, "+
			"CASE WHEN SPP.IS_NULLABLE = 'YES' THEN 1 ELSE 0 END AS NULLABLE, "+
			"CASE WHEN SPP.PARAMETER_MODE = 'INOUT' THEN 'IO' WHEN SPP.PARAMETER_MODE = 'OUT' THEN 'O' WHEN SPP.PARAMETER_MODE = 'IN' THEN 'I' ELSE '' END AS DIRECTION, "+
			"CAST (VALUE( SPP.NUMERIC_PRECISION, 0) AS SMALLINT) AS PRECISION, "+
			"CAST (VALUE( SPP.NUMERIC_SCALE, 0) AS SMALLINT) AS SCALE,  "+
			"CAST ("+
			"CASE WHEN SPP.DATA_TYPE = 'INTEGER' THEN 4 "+
			"WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 2 "+
			"WHEN SPP.DATA_TYPE = 'BIGINT' THEN 8 "+
			"WHEN SPP.DATA_TYPE = 'DECIMAL' THEN (SPP.NUMERIC_PRECISION/2) +1 "+
			"WHEN SPP.DATA_TYPE = 'NUMERIC' THEN SPP.NUMERIC_PRECISION "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 8 "+
			"WHEN SPP.DATA_TYPE = 'REAL' THEN 4 "+
			"WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 4 "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER' THEN SPP.CHARACTER_MAXIMUM_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN SPP.CHARACTER_MAXIMUM_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 4 "+
			"WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN SPP.CHARACTER_OCTET_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN SPP.CHARACTER_OCTET_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_OCTET_LENGTH "+
			"WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 4 "+
			"WHEN SPP.DATA_TYPE = 'DATE' THEN 10 "+
			"WHEN SPP.DATA_TYPE = 'TIME' THEN 8 "+
			"WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 26 "+
			"WHEN SPP.DATA_TYPE = 'DATALINK' THEN 254 "+
			"WHEN SPP.DATA_TYPE = 'DECFLOAT' THEN CASE WHEN SPP.NUMERIC_PRECISION = 16 THEN 8 ELSE 16 END "+
			"ELSE SPP.CHARACTER_OCTET_LENGTH "+
			"END AS INTEGER) AS SIZE, "+
			"CAST ("+
			"CASE WHEN SPP.DATA_TYPE = 'CHAR' AND SPP.CCSID = 0 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHAR' AND SPP.CCSID = 65535 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID = 0 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID = 65535 THEN 'B' "+
			
			"WHEN SPP.DATA_TYPE = 'VARCHAR' AND SPP.CCSID = 0 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'VARCHAR' AND SPP.CCSID = 65535 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID = 0 THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID = 65535 THEN 'B' "+

			"WHEN SPP.DATA_TYPE = 'CHAR' AND SPP.CCSID IS NULL THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID IS NULL THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'VARCHAR' AND SPP.CCSID IS NULL THEN 'B' "+
			"WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID IS NULL THEN 'B' "+
			"ELSE ' ' "+
			"END AS CHAR(1))AS CHARTYPE" +
			", SPP.DATA_TYPE AS TYPENAME "+
			"FROM QSYS2.SYSPARMS SPP "+
			"WHERE SPP.SPECIFIC_SCHEMA = '{0}' "+
			"AND SPP.SPECIFIC_NAME = '{1}' "+
			"ORDER BY SPP.ORDINAL_POSITION";
		/// <summary>
		/// Describes each parameter from SYSCAT.PROCPARMS, matched on PROCSCHEMA and PROCNAME, in
		/// ORDINAL order. Type names are compared by prefix with SUBSTR, so WHEN order matters.
		/// TIMESTAMP is tested before TIME because its first four characters are also TIME. INOUT
		/// is tested before the two-character IN check, which it would also pass. TYPE_ID takes
		/// SOURCETYPEID when present and TYPEID otherwise. Unlisted types get LENGTH as precision
		/// where ProcedureParametersQuery gives 0. CHARTYPE is 'B' for CHAR or VARCHAR with
		/// CODEPAGE 0.
		/// </summary>
		internal const string RoutineParametersLegacyQuery = "SELECT "+
			"SPP.PARMNAME, CAST(VALUE( SPP.SOURCETYPEID, SPP.TYPEID) AS INTEGER) AS TYPE_ID, "+
			"CASE WHEN SPP.NULLS = 'Y' THEN 1 ELSE 0 END AS NULLABLE, "+
			"CASE WHEN SPP.PARM_MODE = 'INOUT' THEN 'IO' WHEN SUBSTR(SPP.PARM_MODE,1,3) = 'OUT' THEN 'O' WHEN SUBSTR(SPP.PARM_MODE,1,2) = 'IN' THEN 'I' ELSE '' END AS DIRECTION, "+
			"CAST( "+
			"CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 10 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 5 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 19 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 21 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 53 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 21 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 53 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 7 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 15 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 7 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 15 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 "+
			"ELSE SPP.LENGTH "+
			"END AS SMALLINT) AS PRECISION, "+
			"CAST ("+
			"CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.SCALE "+
			"WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 0 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 0 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 0 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 6 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 0 "+
			"ELSE 0 "+
			"END AS SMALLINT) AS SCALE, "+
			"CAST ("+
			"CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 4 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 2 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 8 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'VARCHAR' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.LENGTH+2 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,7) = 'GRAPHIC' THEN SPP.LENGTH*2 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'VARG' THEN SPP.LENGTH*2 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,15) = 'LONG VARGRAPHIC' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'BLOB' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CLOB' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DBCLOB' THEN SPP.LENGTH "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 "+
			"WHEN SUBSTR(SPP.TYPENAME,1,5) = 'ROWID' THEN SPP.LENGTH "+
			"ELSE SPP.LENGTH "+
			"END AS INTEGER) AS SIZE, "+
			"CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' AND SPP.CODEPAGE = 0 THEN 'B' WHEN SUBSTR(SPP.TYPENAME,1,7) = 'VARCHAR' AND SPP.CODEPAGE = 0 THEN 'B' ELSE ' ' END AS CHAR(1))AS CHARTYPE" +
			", SPP.TYPENAME AS TYPENAME "+
			"FROM SYSCAT.PROCPARMS SPP "+
			"WHERE SPP.PROCSCHEMA = '{0}' "+
			"AND SPP.PROCNAME = '{1}' "+
			"ORDER BY SPP.ORDINAL";
		/// <summary>
		/// Statement text in which each :H marks where a host variable is bound; the CALL template
		/// has one and CallUsingDescriptorTemplate has two.
		/// </summary>
		internal const string CallStatementTemplate = "CALL :H";
		internal const string CallUsingDescriptorTemplate = "CALL :H USING DESCRIPTOR :H";
		/// <summary>
		/// ValuesIntoStatement, ValuesIntoStatement2 and ValuesIntoStatement3 hold identical text,
		/// as do the three ValuesLengthIntoStatement entries. Each has three :H markers: the value
		/// or its LENGTH first, then two after INTO.
		/// </summary>
		internal const string ValuesIntoStatement = "VALUES (:H) INTO :H :H";
		internal const string ValuesLengthIntoStatement = "VALUES LENGTH(:H) INTO :H :H";
		internal const string ValuesIntoStatement2 = "VALUES (:H) INTO :H :H";
		internal const string ValuesLengthIntoStatement2 = "VALUES LENGTH(:H) INTO :H :H";
		internal const string ValuesIntoStatement3 = "VALUES (:H) INTO :H :H";
		internal const string ValuesLengthIntoStatement3 = "VALUES LENGTH(:H) INTO :H :H";
	}
}
