/*
 * Turns numeric DRDA/DDM code points and XA result codes into readable English text for messages
 * and diagnostics. CodePointName maps a 16-bit code point to a fixed phrase and falls back to
 * "Unknown Code Point" for any value it does not list. DescribeCodePoint combines that phrase with
 * the name from GetDdmCodePointName, so one call yields both forms of the same code.
 * DescribeXaReturnCode does the same kind of lookup for ResultCode values and falls back to a
 * marked "unknown" string. None of these methods reads or writes shared state, and they can be
 * called in any order.
 */
namespace JalroNia.DB2.DRDA
{
	using System;
	using System.Diagnostics;

	internal partial class CodecUtil : DrdaConstants
	{

		/// <summary>
		/// Returns a fixed English name for the code point in bf by matching its exact value
		/// against a constant switch. No range or bit test is applied. For example, 0x2001 returns
		/// "Access Relational Database", 0x1041 returns "Exchange Server Attributes", and 0x0001
		/// matches no case and returns "Unknown Code Point". Because bf is a short, inputs of
		/// 0x8000 and above arrive as negative numbers. Every case label here lies between 0x000C
		/// and 0x2459, so such inputs always reach the fallback.
		/// </summary>
		internal static String CodePointName(short bf)
		{
			// The cases are not in numeric order, and their position has no effect on which one
			// matches. C# requires each case label to be a distinct constant, so adding a value
			// that is already listed fails to compile instead of shadowing the earlier entry. To
			// find or add an entry, search by the hex value rather than by where related names
			// sit.
			switch (bf)
			{
				// The small values below 0x0100 (0x000C, 0x0010, 0x0029, 0x002F, 0x0030, 0x0035
				// and 0x003E) are scattered through this first block instead of being grouped.
				// When checking whether a low code point is already listed, look through the whole
				// block.
				case 0x003E: return "Access Damage Severity Code";
				case 0x106D: return "Access Security";
				case 0x14AC: return "Access Security Reply Data";
				// Most cases from here down to the two 0x18xx entries after "Version Name" use
				// values from 0x1041 to 0x14CC. Names of the same kind, such as managers, reply
				// messages and error codes, are mixed together rather than sorted.
				case 0x1403: return "Agent";
				case 0x1232: return "Permanent Agent Error";
				case 0x1803: return "Begin Atomic Chain";
				case 0x119D: return "CCSID for Double-Byte Characters";
				case 0x119E: return "CCSID for Mixed-Byte Characters";
				case 0x14CC: return "CCSID Manager";
				case 0x119C: return "CCSID for Single-Byte Characters";
				case 0x121C: return "Not Authorized to Command";
				case 0x1254: return "Command Check";
				case 0x124B: return "Command Processing Completed";
				case 0x1250: return "Command Not Supported";
				case 0x1408: return "Communications Manager";
				case 0x1474: return "Tcp/Ip Communication Manager";
				case 0x1070: return "Connection Token";
				case 0x000C: return "CodePoint";
				case 0x119B: return "Manager Dependency Error Code";
				// 0x1803 (Begin Atomic Chain) and 0x1804 (End Atomic Chain) are far apart in the
				// list although their values are adjacent. 0x1805 (Send Packet) appears further
				// down as well.
				case 0x1804: return "End Atomic Chain";
				case 0x1041: return "Exchange Server Attributes";
				case 0x1443: return "Exchange Server Attributes Reply Data";
				case 0x146C: return "Externalized FD:OCA Data";
				case 0x115E: return "External Name";
				case 0x0010: return "FD:OCA Descriptor";
				case 0x147A: return "FD:OCA Data";
				case 0x147B: return "FD:OCA Extent Data";
				case 0x1480: return "FD:OCA Object";
				case 0x147D: return "FD:OCA Offset Data";
				case 0x1186: return "Forget Unit of Work";
				case 0x11E8: return "TCP/IP Address";
				case 0x1184: return "Log Name";
				case 0x1185: return "Log Timestamp";
				case 0x1456: return "Resource Manager";
				case 0x1218: return "Manager Dependency Error";
				case 0x1442: return "Manager Level";
				case 0x1404: return "Manager Level List";
				case 0x1473: return "Manager Level Number";
				case 0x1210: return "Manager Level Conflict";
				case 0x1452: return "Manager Name";
				case 0x11DE: return "New Password";
				case 0x1253: return "Object Not Supported";
				case 0x11A1: return "Password";
				case 0x119A: return "Package Default CCSID's for a Column";
				case 0x113F: return "Conversation Protocol Error Code";
				case 0x1245: return "Conversational Protocol Error";
				case 0x112E: return "Product-Specific Identifier";
				case 0x1251: return "Parameter Not Supported";
				case 0x119F: return "Release Conversation";
				case 0x1438: return "Request Correlation Identifier";
				case 0x1233: return "Resource Limits Reached";
				case 0x112D: return "Resource Name Information";
				case 0x111F: return "Resource Type Information";
				case 0x1127: return "Reason Code Information";
				case 0x14C1: return "Resynchronization Manager";
				case 0x11EA: return "Resync Type";
				case 0x106E: return "Security Check";
				case 0x11A4: return "Security Check Code";
				case 0x1219: return "Security Check Reply Message";
				case 0x11A2: return "Security Mechanism";
				case 0x1440: return "Security Manager";
				case 0x1196: return "Security Manager Name";
				case 0x11DC: return "Security Token";
				case 0x1805: return "Send Packet";
				case 0x115D: return "Supervisor Name";
				case 0x1147: return "Server Class Name";
				case 0x1153: return "Server Diagnostic Information";
				case 0x116D: return "Server Name";
				case 0x115A: return "Server Product Release Level";
				case 0x1409: return "Storage Limit Reached";
				case 0x143C: return "Supervisor";
				case 0x11B4: return "Security Service Error Number";
				case 0x1149: return "Severity Code";
				case 0x1248: return "Sync Point Control Reply";
				case 0x1055: return "Sync Point Control Request";
				case 0x106F: return "Sync Point Log";
				case 0x14C0: return "Sync Point Manager";
				case 0x126D: return "Sync Point Resync Reply";
				case 0x1069: return "Sync Point Resync Command";
				case 0x1187: return "Sync Point Operation Type";
				case 0x114A: return "Syntax Error Code";
				case 0x124C: return "Data Stream Syntax Error";
				case 0x11DD: return "TCP//IP Domain Qualified Host Name";
				case 0x125F: return "Target Not Supported";
				// The data-type definition entries 0x0029, 0x002F, 0x0035 and 0x0030 sit together
				// here but out of numeric order. This is one more reason to match by value rather
				// than by position.
				case 0x0029: return "Data Type to Data Representation Definition";
				case 0x002F: return "Data Type Definition Name";
				case 0x0035: return "Typedef Overrides";
				case 0x0030: return "Data Type Family Name";
				case 0x11AA: return "Unit of Work Identifier";
				case 0x11AC: return "Unit of Work State";
				case 0x11A0: return "User ID";
				case 0x1252: return "Parameter Value Not Supported";
				case 0x1144: return "Version Name";
				case 0x1801: return "Global Transaction Identifier";
				case 0x1802: return "Share Recoverable Resources";
				// From here on, most values are in the 0x20xx–0x24xx range. Interleaved with them
				// are 0x19xx entries (encryption, timing, XA and security plug-in codes) and
				// 0x1Cxx entries (Kerberos, monitor, manager-level override, packet and XA manager
				// codes).
				case 0x220D: return "Abnormal End Unit of Work Condition";
				case 0x2001: return "Access Relational Database";
				case 0x2201: return "Access Relational Database Reply Message";
				case 0x2161: return "ARM Correlator";
				case 0x2159: return "Atomicity Indicator";
				case 0x2002: return "Begin Binding a Package";
				case 0x2208: return "Begin Binding Error";
				case 0x211B: return "Bind Existence Checking";
				case 0x2421: return "Bind Check Only";
				case 0x211D: return "Bind Package Creation Control";
				case 0x2423: return "Bind Errors Allowed";
				case 0x2130: return "Bind Explain Option";
				case 0x241D: return "Bind Object Existence Optional";
				case 0x241C: return "Bind Object Existence Required";
				case 0x2422: return "Bind No Errors Allowed";
				case 0x2405: return "Bind Option";
				case 0x2144: return "Bind Option Name";
				case 0x2145: return "Bind Option Value";
				case 0x2004: return "Bind SQL Statement to a Package";
				case 0x2126: return "Bind SQL Statement Assumptions";
				case 0x215C: return "Buffered Insert Indicator";
				case 0x2005: return "Close Query";
				case 0x2107: return "Command Source Identifier";
				case 0x221D: return "Command Violation";
				case 0x2225: return "Commitment Request";
				case 0x2143: return "Commitment Request Type";
				case 0x2006: return "Continue Query";
				case 0x2135: return "Correlation Token";
				// The character subtype values 0x2432–0x2435 form a contiguous run. Only their
				// listed order differs from numeric order.
				case 0x2433: return "Character Subtype Bits";
				case 0x2435: return "Character Subtype MBCS";
				case 0x2434: return "Character Subtype SBCS";
				case 0x2432: return "Character Subtype System Default";
				case 0x243D: return "Decimal Delimiter Is Comma";
				case 0x243C: return "Decimal Delimiter Is Period";
				case 0x2106: return "Decimal Precision";
				case 0x2400: return "Default Date Format";
				case 0x241E: return "Package Default";
				case 0x2128: return "Default RDB Collection Identifier";
				case 0x2401: return "Default Time Format";
				case 0x212F: return "Degree of I/O Parallelism";
				case 0x2160: return "SQL Error Diagnostic Level";
				// The DMY date format names use 0x2402, 0x2403, 0x2404, 0x2406 and 0x2409. The
				// gaps (0x2405, 0x2407, 0x2408) belong to unrelated entries elsewhere in the
				// switch, such as "Bind Option", "SQL Application Manager" and "SQLCA Reply Data".
				case 0x2402: return "DMY with Blank Separator Date Format";
				case 0x2403: return "DMY with Comma Separator Date Format";
				case 0x2404: return "DMY with Hyphen Separator Date Format";
				case 0x2406: return "DMY with Period Separator Date Format";
				case 0x2409: return "DMY with Slash Separator Date Format";
				case 0x2007: return "Drop RDB Package";
				case 0x2101: return "Description Error Code";
				case 0x220A: return "Invalid Description";
				case 0x2012: return "Describe RDB Table";
				case 0x2008: return "Describe SQL Statement";
				case 0x220E: return "Data Descriptor Mismatch";
				case 0x210B: return "Duplicate Query Allowed";
				// 0x1909 and 0x190A are placed among 0x20xx entries. Their returned names are
				// still exact matches for those values, because only the label matters.
				case 0x1909: return "Encryption Algorithm";
				case 0x190A: return "Encryption Key Length";
				case 0x2009: return "End Binding a Package to an RDB";
				case 0x1902: return "End Atomic Chain Type";
				case 0x220B: return "End of Query Reply Message";
				case 0x220C: return "End Unit of Work Reply Message";
				case 0x1901: return "Elapsed Time";
				case 0x242B: return "European Date Format";
				case 0x2430: return "European Time Format";
				case 0x200A: return "Execute Immediate SQL Statement";
				case 0x2014: return "Execute SQL Set";
				case 0x200B: return "Execute SQL Statement";
				// The four explain-option values (0x243B, 0x243A, 0x2459, 0x240A) are not
				// contiguous. 0x2459 is the largest value in the whole switch.
				case 0x243B: return "Explain All Explainable SQL Statements";
				case 0x243A: return "Explain No SQL Statements";
				case 0x2459: return "Explain All Explainable SQL Statements During Optimization";
				case 0x240A: return "Explain All Explainable Static SQL Statements";
				case 0x2118: return "FD:OCA Descriptor Offset";
				case 0x2119: return "FD:OCA Data Offset";
				case 0x212B: return "FD:OCA Triplet Parameter Offset";
				case 0x212A: return "FD:OCA Triplet Offset";
				case 0x2418: return "Fixed Row Query Protocol";
				case 0x2410: return "Force Fixed Row Query Protocol";
				// The time format entries with HMS separators use 0x240C, 0x240D, 0x2416 and
				// 0x2428. Other time formats (ISO, JIS, USA, European, Local) are listed
				// separately further down.
				case 0x240C: return "HMS with Blank Separator Time Format";
				case 0x240D: return "HMS with Colon Separator Time Format";
				case 0x2416: return "HMS with Comma Separator Time Format";
				case 0x2428: return "HMS with Period Separator Time Format";
				case 0x2003: return "Interrupt RDB Request";
				case 0x2210: return "Interrupt Token Invalid";
				case 0x2429: return "ISO Date Format";
				// Isolation levels occupy the contiguous range 0x2441–0x2445 but are listed out of
				// order. For example, 0x2443 (All) comes before 0x2441 (Change).
				case 0x2443: return "Isolation Level All";
				case 0x2441: return "Isolation Level Change";
				case 0x2442: return "Isolation Level Cursor Stability";
				case 0x2445: return "Isolation Level No Commit";
				case 0x2444: return "Isolation Level Repeatable Read";
				case 0x242E: return "ISO Time Format";
				case 0x242C: return "JIS Date Format)";
				case 0x2431: return "JIS Time Format";
				// Julian date formats take 0x242D and 0x243F–0x2447 except 0x2441–0x2445, which
				// are the isolation levels just above.
				case 0x242D: return "Julian with Blank Separator Date Format";
				case 0x243F: return "Julian with Comma Separator Date Format";
				case 0x2440: return "Julian with Hyphen Separator Date Format";
				case 0x2446: return "Julian with Period Separator Date Format";
				case 0x2447: return "Julian with Slash Separator Date Format";
				case 0x1C02: return "Kerberos Security Principal";
				case 0x2417: return "Limited Block Protocol";
				case 0x2448: return "Local Date Format";
				case 0x2449: return "Local Time Format";
				case 0x2141: return "Maximum Number of Extra Blocks";
				case 0x2140: return "Maximum Result Set Count";
				case 0x2127: return "Maximum Section Number";
				// MDY date formats use 0x244A, 0x244B and 0x2451–0x2453. The 0x244C–0x2450 values
				// in between name server list and statement attribute entries.
				case 0x244A: return "MDY with Blank Separator Date Format";
				case 0x244B: return "MDY with Comma Separator Date Format";
				case 0x2451: return "MDY with Hyphen Separator Date Format";
				case 0x2452: return "MDY with Period Separator Date Format";
				case 0x2453: return "MDY with Slash Separator Date Format";
				case 0x1C03: return "Manager Level Overrides";
				case 0x1900: return "Monitor Events";
				case 0x1C00: return "Monitor Reply Data";
				case 0x213A: return "Number of Fetch or Input Rows";
				case 0x2212: return "Open Query Failure";
				case 0x200C: return "Open Query";
				case 0x2205: return "Open Query Complete";
				case 0x2111: return "Output Expected";
				case 0x2415: return "Output Override Descriptor";
				case 0x2147: return "Output Override Option";
				case 0x2425: return "Package Authorizations Keep";
				case 0x211E: return "Package Authorization Option";
				case 0x213F: return "Package Authorization Rules";
				case 0x2424: return "Package Authorizations Revoked";
				case 0x2206: return "RDB Package Binding Not Active";
				case 0x2209: return "RDB Package Binding Process Active";
				case 0x210D: return "RDB Package Consistency Token";
				case 0x2125: return "Package Default Character Subtype";
				case 0x2109: return "RDB Package Identifier";
				case 0x2124: return "Package Isolation Level";
				case 0x210A: return "Package Name";
				// 0x2113 and 0x2139 are the two package-name-with-section-number entries. The
				// second is the list form of the first.
				case 0x2113: return "Package Name, Consistency Token and Section Nr";
				case 0x2112: return "Package Name and Consistency Token";
				case 0x2131: return "Package Owner Identifier";
				case 0x241F: return "Package Replacement Allowed";
				case 0x2420: return "Package Replacement Not Allowed";
				case 0x211C: return "Package Replacement Option";
				case 0x212D: return "Replaced Package Version Name";
				case 0x210C: return "Package Section Number";
				case 0x2139: return "Package Name, Consistency Token and Section Nr List";
				case 0x1C04: return "Packet Object";
				case 0x190F: return "Security Plug-in List Count";
				case 0x190D: return "Security Plug-in-specific Identifier";
				case 0x1910: return "Security Plug-in List Entry";
				case 0x191E: return "Security Plug-in List";
				case 0x191C: return "Security Plug-in Name";
				case 0x1911: return "Security Plug-in Principal Name";
				case 0x2138: return "Procedure Name";
				case 0x2104: return "Product-Specific Data";
				// 0x1905 names a list of prepared and heuristically completed XIDs. It is related
				// to the XA entries near the end of this switch (0x1903, 0x1904, 0x1906, 0x1C01).
				case 0x1905: return "List of prepared and heuristically completed XIDs";
				case 0x200D: return "Prepare SQL Statement";
				case 0x2167: return "Prepared Statement Keep";
				case 0x2149: return "Query Attribute for Scrollability";
				case 0x214A: return "Query Attribute for Rowset";
				case 0x2157: return "Query Attribute for Sensitivity";
				case 0x2150: return "Query Attribute for Updatability";
				case 0x2132: return "Query Block Protocol Control";
				case 0x215F: return "Query Blocking Factor";
				case 0x2154: return "Query Block Reset";
				case 0x2114: return "Query Block Size";
				case 0x2133: return "Query Block Type";
				case 0x215D: return "Query Close Implicit";
				case 0x215E: return "Query Close Lock Release";
				case 0x241A: return "Query Answer Set Description";
				case 0x241B: return "Query Answer Set Data";
				case 0x215B: return "Query Instance Identifier";
				case 0x2202: return "Query Not Open";
				case 0x220F: return "Query Previously Opened";
				case 0x2102: return "Query Protocol Type";
				case 0x213D: return "Query Row Number";
				case 0x2156: return "Query Rowset Size";
				case 0x2153: return "Query Row Sensitivity";
				case 0x2155: return "Query Returns Data";
				case 0x2152: return "Query Scroll Orientation";
				case 0x240F: return "Relational Database";
				case 0x210F: return "RDB Access Manager Class";
				case 0x2207: return "RDB Currently Accessed";
				case 0x221A: return "RDB Access Failed";
				case 0x211A: return "RDB Allows Updates";
				case 0x2203: return "Not Authorized to RDB";
				case 0x200E: return "RDB Commit Unit of Work";
				case 0x2105: return "RDB Commit Allowed";
				case 0x2108: return "RDB Collection Identifier";
				case 0x2103: return "RDB Interrupt Token";
				case 0x2204: return "RDB Not Accessed";
				case 0x2110: return "Relational Database Name";
				case 0x2211: return "Relational Database Not Found Reply Message";
				case 0x200F: return "RDB Rollback Unit of Work";
				case 0x2438: return "RDB Release at Commit";
				case 0x2439: return "RDB Release at Conversation Deallocation";
				case 0x2129: return "RDB Release Option";
				case 0x2218: return "RDB Update Reply Message";
				case 0x2010: return "Rebind an Existing RDB Package";
				case 0x1908: return "Response Packet Size";
				case 0x2142: return "Result Set Flags";
				case 0x2219: return "RDB Result Set Reply Message";
				case 0x2148: return "Return of EXTDTA Option";
				case 0x210E: return "Return SET Statement";
				case 0x2116: return "Return SQLDA";
				case 0x190B: return "Security Token Override";
				case 0x2407: return "SQL Application Manager";
				case 0x2450: return "SQL Statement Attributes";
				case 0x2408: return "SQLCA Reply Data";
				case 0x240B: return "SQL Result Set Column Information Reply Data";
				case 0x211F: return "Hold Cursor Position";
				case 0x2411: return "SQLDA Reply Data";
				case 0x2412: return "SQL Program Variable Data";
				case 0x2413: return "SQL Data Reply Data";
				case 0x2213: return "SQL Error Condition";
				case 0x243E: return "SQL Object Name";
				case 0x240E: return "SQL Result Set Reply Data";
				case 0x2414: return "SQL Statement";
				case 0x2117: return "SQL Statement Number";
				case 0x2419: return "SQL Statement Variable Descriptions";
				case 0x244C: return "Server List Count";
				case 0x244D: return "Server List Entry";
				case 0x244E: return "Server List";
				case 0x244F: return "Server Priority";
				case 0x2426: return "String Delimiter Apostrophe";
				case 0x2427: return "String Delimiter Double Quote";
				case 0x2437: return "Statement Assupmtions Executable Unique Section Input";
				case 0x2122: return "Statement Date Format";
				case 0x2121: return "Statement Decimal Delimiter";
				case 0x2436: return "Statement Successfully Classified";
				case 0x2120: return "Statement String Delimiter";
				case 0x2123: return "Statement Time Format";
				case 0x1912: return "TCP//IP Port Number and Domain Qualified Host Name";
				case 0x1907: return "Time Out";
				case 0x2146: return "Type of SQL Descriptor Area";
				case 0x2115: return "Unit of Work Disposition";
				case 0x242A: return "USA Date Format";
				case 0x242F: return "USA Time Format";
				// The XA entries 0x1903, 0x1C01, 0x1904 and 0x1906 are listed together here, apart
				// from 0x1905 above.
				case 0x1903: return "XA Flags";
				case 0x1C01: return "XA Manager";
				case 0x1904: return "XA Return Value";
				case 0x1906: return "XID List Count";
				// YMD date formats use the contiguous range 0x2454–0x2458, which directly follows
				// "SQL Statement Attributes" at 0x2450 and the MDY entries.
				case 0x2454: return "YMD with Blank Separator Date Format";
				case 0x2455: return "YMD with Comma Separator Date Format";
				case 0x2456: return "YMD with Hyphen Separator Date Format";
				case 0x2457: return "YMD with Period Separator Date Format";
				case 0x2458: return "YMD with Slash Separator Date Format";
			}
			// Reached for every value not listed above, including all negative shorts. Callers get
			// a readable string instead of an exception or null, so unknown code points never stop
			// a log or error message from being built.
			return "Unknown Code Point";
		}
		/// <summary>
		/// Builds a label of the form "name (other name)". The first part is from CodePointName,
		/// and the part in parentheses is whatever GetDdmCodePointName returns for the same bf. For
		/// 0x2001 the result is "Access Relational Database (" followed by
		/// GetDdmCodePointName(0x2001) and a closing parenthesis.
		/// </summary>
		internal static string DescribeCodePoint(short bf)
		{
			// The two lookups are independent. An unknown value still yields "Unknown Code Point"
			// in the first part, whatever the second lookup returns.
			return CodePointName(bf) + " (" + GetDdmCodePointName(bf) + ")";
		}
		/// <summary>
		/// Maps a ResultCode to a one-sentence English description by exact match on the enum
		/// member. The cases are independent, so their order has no effect. C# rejects two case
		/// labels with the same constant value, so if two ResultCode members ever shared a numeric
		/// value, this switch would stop compiling.
		/// </summary>
		internal static string DescribeXaReturnCode(ResultCode bf)
		{
			// Under the XA naming convention, the XA_ members describe outcomes and warnings
			// (heuristic completion, rollback, retry, read-only, two-phase), and the XAER_ members
			// describe errors. The switch treats both groups the same way.
			switch (bf)
			{
				// The four heuristic cases come first. Each describes a branch that was already
				// completed in some way, by commit, rollback or a mix of the two.
				case ResultCode.XA_HEURCOM: return "The transaction branch has been heuristically committed.";
				case ResultCode.XA_HEURHAZ: return "The transaction branch may have been heuristically completed.";
				case ResultCode.XA_HEURMIX: return "The transaction branch has been heuristically committed and rolled back.";
				case ResultCode.XA_HEURRB: return "The transaction branch has been heuristically rolled back.";
				case ResultCode.XA_NODISSOCIATE: return "Resources associated with this transaction branch cannot be suspended, therefore no dissociation occurred.";
				case ResultCode.XA_NOMIGRATE: return "Resumption must occur where suspension occurred.";
				case ResultCode.XA_OK: return "Normal execution.";
				// The XA_RB cases all describe a branch that has been rolled back. They differ
				// only in the stated cause: communication failure, deadlock, integrity violation,
				// an unspecified reason, or a timeout.
				case ResultCode.XA_RBCOMMFAIL: return "Rollback caused by a communication failure.";
				case ResultCode.XA_RBDEADLOCK: return "Rollback caused by a deadlock detection.";
				case ResultCode.XA_RBINTEGRITY: return "Rollback caused by an integrity violation.";
				case ResultCode.XA_RBROLLBACK: return "The Resource Manager rolled back the transaction for an unspecified reason.";
				case ResultCode.XA_RBTIMEOUT: return "The work represented by this transaction branch took too long, rollback performed.";
				case ResultCode.XA_RDONLY: return "The transaction branch was read-only and has been committed.";
				// XA_RETRY means the call had no effect and may be issued again. XA_RETRY_COMMFAIL
				// is the variant for a commit that a communication failure stopped.
				case ResultCode.XA_RETRY: return "The function returned with no effect and may be re-issued.";
				case ResultCode.XA_RETRY_COMMFAIL: return "XA_Commit could not be completed due to a communication failure.";
				case ResultCode.XA_TWOPHASE: return "Use two-phase commit.";
				// The XAER cases report errors about the XID, the arguments, the calling context
				// or the Resource Manager itself, rather than about the outcome of the transaction
				// branch.
				case ResultCode.XAER_NOTA: return "The specified XID is not known to the Resource Manager.";
				case ResultCode.XAER_DUPID: return "The specified XID already exists within the Resource Manager.";
				case ResultCode.XAER_INVAL: return "Invalid arguments were specified.";
				case ResultCode.XAER_OUTSIDE: return "Resource Manager is doing work outside any global transaction.";
				case ResultCode.XAER_PROTO: return "Function was invoked in an improper context.";
				case ResultCode.XAER_RMERR: return "A Resource Manager error occurred in the transaction branch.";
				case ResultCode.XAER_RMFAIL: return "An error occurred that makes the Resource Manager unavailable.";
			}
			// Returned for any ResultCode not matched above, including values cast from integers
			// that match no listed member. The marker text makes such codes easy to spot in logs
			// instead of showing an empty description.
			return "??? Unknown XA returncode ???";
		}
	}
}
