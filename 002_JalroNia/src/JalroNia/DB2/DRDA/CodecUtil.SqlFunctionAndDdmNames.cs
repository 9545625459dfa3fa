/*
 * Turns numeric protocol codes into readable text for messages and logs. One lookup maps an ISO
 * SQL function code to a statement name, and the other maps a DDM code point to its short
 * mnemonic. Both are static switch lookups with no shared state, so they need no setup and can be
 * called in any order. Neither throws for an unlisted value: each falls back to a hexadecimal
 * rendering of its input, so a caller always gets a non-null string. The class derives from
 * DrdaConstants, but these two methods use nothing from that base.
 */
namespace JalroNia.DB2.DRDA
{
	internal partial class CodecUtil : DrdaConstants
	{

		/// <summary>
		/// Returns a statement name by exact match on the function code. There is no range check
		/// before the switch, so any int is accepted, including zero and negatives. Several codes
		/// share one name, so the returned text cannot be mapped back to a unique code, and callers
		/// that branch on it should compare codes rather than strings.
		/// </summary>
		internal static string GetIsoSqlFunctionName(int functionCode)
		{
			switch (functionCode)
			{
			// Labels run upward from 1 but skip values such as 5, 12, 14 and 28. A skipped code is
			// not treated as an error here; it simply takes the default branch below.
			case 1:
				return "ALLOCATE CURSOR";
			case 2:
				return "ALLOCATE DESCRIPTOR";
			case 3:
				return "ALTER DOMAIN";
			case 4:
				return "ALTER TABLE";
			case 6:
				return "CREATE ASSERTION";
			case 7:
				return "CALL";
			case 8:
				return "CREATE CHARACTER SET";
			case 9:
				return "CLOSE CURSOR";
			case 10:
				return "CREATE COLLATION";
			case 11:
				return "COMMIT WORK";
			case 13:
				return "CONNECT";
			case 15:
				return "DEALLOCATE DESCRIPTOR";
			case 16:
				return "DEALLOCATE PREPARE";
			case 17:
				return "ALTER ROUTINE";
			case 18:
				return "DELETE CURSOR";
			// Returns the same text as code 21, so the name alone cannot tell these two codes
			// apart.
			case 19:
				return "DELETE WHERE";
			case 20:
				return "DESCRIBE";
			case 21:
				return "SELECT";
			case 22:
				return "DISCONNECT";
			case 23:
				return "CREATE DOMAIN";
			case 24:
				return "DROP ASSERTION";
			case 25:
				// Repeats the name returned for 38, just as 55 below repeats the name for 42.
				return "DROP CHARACTER SET";
			case 26:
				return "DROP COLLATION";
			case 27:
				return "DROP DOMAIN";
			case 29:
				return "DROP ROLE";
			case 30:
				return "DROP ROUTINE";
			case 31:
				return "DROP SCHEMA";
			case 32:
				return "DROP TABLE";
			case 33:
				return "DROP TRANSLATION";
			case 34:
				return "DROP TRIGGER";
			case 35:
				return "DROP TYPE";
			case 36:
				return "DROP VIEW";
			case 37:
				return "DYNAMIC CLOSE";
			case 38:
				return "DYNAMIC DELETE CURSOR";
			case 39:
				return "DYNAMIC FETCH";
			case 40:
				return "DYNAMIC OPEN";
			case 41:
				return "SELECT";
			case 42:
				return "DYNAMIC UPDATE CURSOR";
			case 43:
				return "EXECUTE IMMEDIATE";
			case 44:
				return "EXECUTE";
			case 45:
				return "FETCH";
			case 47:
				return "GET DESCRIPTOR";
			case 48:
				return "GRANT";
			case 49:
				return "GRANT ROLE";
			case 50:
				return "INSERT";
			case 53:
				return "OPEN";
			case 54:
				return "DYNAMIC DELETE CURSOR";
			case 55:
				return "DYNAMIC UPDATE CURSOR";
			case 56:
				return "PREPARE";
			case 57:
				return "RELEASE SAVEPOINT";
			case 58:
				return "RETURN";
			case 59:
				return "REVOKE";
			case 60:
				return "ALTER TYPE";
			case 66:
				return "SET CATALOG";
			case 69:
				return "SET CURRENT_PATH";
			case 70:
				return "SET DESCRIPTOR";
			case 72:
				return "SET NAMES";
			case 74:
				return "SET SCHEMA";
			// Labels jump from 74 to 85, and later to 98, 101 and 115 to 118. Any code above 118
			// falls through to the default.
			case 85:
				return "SELECT CURSOR";
			case 98:
				return "FREE LOCATOR";
			case 99:
				return "HOLD LOCATOR";
			case 101:
				return "DECLARE CURSOR";
			case 115:
				return "DROP ORDERING";
			case 116:
				return "DROP TRANSFORM";
			case 118:
				return "SET TRANSFORM GROUP";
			// Unlisted codes end here with a fixed prefix and the code in hex. X4 pads to at least
			// four digits but never truncates. For example, 5 gives "Unknown ISO SQL function
			// code: 0x0005" and 70000 gives "...0x11170". Because the argument is an int, -1 is
			// printed in two's complement as "0xFFFFFFFF".
			default:
				return "Unknown ISO SQL function code: 0x" + functionCode.ToString("X4");
			}
		}

		/// <summary>
		/// Returns the mnemonic for a DDM code point by exact match. The case labels are written in
		/// decimal, while the fallback prints hexadecimal, so convert a hex code point before
		/// looking it up here. For example, 0x106D is 4205, which returns ACCSEC. Every listed
		/// mnemonic is made only of upper-case letters, so a result that starts with "0x" always
		/// marks an unlisted code.
		/// </summary>
		internal static string GetDdmCodePointName(short codePoint)
		{
			// The parameter is a short, so a caller holding an int code point must narrow it
			// first. Values up to 32767 keep their number, and every listed label lies between 12
			// and 9305, so no listed name needs a negative argument.
			switch (codePoint)
			{
			// The order of the cases carries no meaning. C# rejects repeated labels, so each value
			// matches at most one branch, and a new entry can be added anywhere in the switch.
			case 62:
				return "ACCDMG";
			case 4205:
				return "ACCSEC";
			case 5292:
				return "ACCSECRD";
			case 5123:
				return "AGENT";
			case 4658:
				return "AGNPRMRM";
			case 6147:
				return "BGNATMCHN";
			case 4509:
				return "CCSIDDBC";
			case 4510:
				return "CCSIDMBC";
			case 5324:
				return "CCSIDMGR";
			case 4508:
				return "CCSIDSBC";
			case 4636:
				return "CMDATHRM";
			case 4692:
				return "CMDCHKRM";
			case 4683:
				return "CMDCMPRM";
			case 4688:
				return "CMDNSPRM";
			case 5128:
				return "CMNMGR";
			case 5236:
				return "CMNTCPIP";
			case 4208:
				return "CNNTKN";
			// Entries are not sorted by number; here 12 sits among four-digit values. When
			// checking whether a code is listed, search the whole switch rather than scanning up
			// to where it would fall.
			case 12:
				return "CODPNT";
			case 4507:
				return "DEPERRCD";
			case 6148:
				return "ENDATMCHN";
			case 4161:
				return "EXCSAT";
			case 5187:
				return "EXCSATRD";
			case 5228:
				return "EXTDTA";
			case 4446:
				return "EXTNAM";
			case 16:
				return "FDODSC";
			case 5242:
				return "FDODTA";
			case 5243:
				return "FDOEXT";
			case 5248:
				return "FDOOBJ";
			case 5245:
				return "FDOOFF";
			case 4486:
				return "FORGET";
			case 4584:
				return "IPADDR";
			case 4484:
				return "LOGNAME";
			case 4485:
				return "LOGTSTMP";
			case 5206:
				return "MANAGER";
			case 4632:
				return "MGRDEPRM";
			case 5186:
				return "MGRLVL";
			case 5124:
				return "MGRLVLLS";
			case 5235:
				return "MGRLVLN";
			case 4624:
				return "MGRLVLRM";
			case 5202:
				return "MGRNAM";
			case 4574:
				return "NEWPASSWORD";
			case 4691:
				return "OBJNSPRM";
			case 4513:
				return "PASSWORD";
			case 4506:
				return "PKGDFTCC";
			case 4415:
				return "PRCCNVCD";
			case 4677:
				return "PRCCNVRM";
			case 4398:
				return "PRDID";
			case 4689:
				return "PRMNSPRM";
			case 4511:
				return "RLSCONV";
			case 5176:
				return "RQSCRR";
			case 4659:
				return "RSCLMTRM";
			case 4397:
				return "RSCNAM";
			case 4383:
				return "RSCTYP";
			case 4391:
				return "RSNCOD";
			case 5313:
				return "RSYNCMGR";
			case 4586:
				return "RSYNCTYP";
			case 4206:
				return "SECCHK";
			case 4516:
				return "SECCHKCD";
			case 4633:
				return "SECCHKRM";
			case 4514:
				return "SECMEC";
			case 5184:
				return "SECMGR";
			case 4502:
				return "SECMGRNM";
			case 4572:
				return "SECTKN";
			case 6149:
				return "SDPKT";
			case 4445:
				return "SPVNAM";
			case 4423:
				return "SRVCLSNM";
			case 4435:
				return "SRVDGN";
			case 4461:
				return "SRVNAM";
			case 4442:
				return "SRVRLSLV";
			case 5129:
				return "STGLMT";
			case 5180:
				return "SUPERVISOR";
			case 4532:
				return "SVCERRNO";
			case 4425:
				return "SVRCOD";
			case 4680:
				return "SYNCCRD";
			case 4181:
				return "SYNCCTL";
			case 4207:
				return "SYNCLOG";
			case 5312:
				return "SYNCPTMGR";
			case 4717:
				return "SYNCRRD";
			case 4201:
				return "SYNCRSY";
			case 4487:
				return "SYNCTYPE";
			case 4426:
				return "SYNERRCD";
			case 4684:
				return "SYNTAXRM";
			case 4573:
				return "TCPHOST";
			case 4703:
				return "TRGNSPRM";
			case 41:
				return "TYPDEF";
			case 47:
				return "TYPDEFNAM";
			case 53:
				return "TYPDEFOVR";
			case 48:
				return "TYPFMLNM";
			case 4522:
				return "UOWID";
			case 4524:
				return "UOWSTATE";
			case 4512:
				return "USRID";
			case 4690:
				return "VALNSPRM";
			case 4420:
				return "VRSNAM";
			case 6145:
				return "XID";
			case 6146:
				return "XIDSHR";
			// From here on, most labels are in the 8000 and 9000 range, but values such as 6409,
			// 7170 and 6400 are mixed in. Each case is still an independent exact match, so this
			// grouping does not affect the result.
			case 8717:
				return "ABNUOWRM";
			case 8193:
				return "ACCRDB";
			case 8705:
				return "ACCRDBRM";
			case 8545:
				return "ARMCORR";
			case 8537:
				return "ATMIND";
			case 8194:
				return "BGNBND";
			case 8712:
				return "BGNBNDRM";
			case 8475:
				return "BNDCHKEXS";
			case 9249:
				return "BNDCHKONL";
			case 8477:
				return "BNDCRTCTL";
			case 9251:
				return "BNDERRALW";
			case 8496:
				return "BNDEXPOPT";
			case 9245:
				return "BNDEXSOPT";
			case 9244:
				return "BNDEXSRQR";
			case 9250:
				return "BNDNERALW";
			case 9221:
				return "BNDOPT";
			case 8516:
				return "BNDOPTNM";
			case 8517:
				return "BNDOPTVL";
			case 8196:
				return "BNDSQLSTT";
			case 8486:
				return "BNDSTTASM";
			case 8540:
				return "BUFINSIND";
			case 8197:
				return "CLSQRY";
			case 8455:
				return "CMDSRCID";
			case 8733:
				return "CMDVLTRM";
			case 8741:
				return "CMMRQSRM";
			case 8515:
				return "CMMTYP";
			case 8198:
				return "CNTQRY";
			case 8501:
				return "CRRTKN";
			case 9267:
				return "CSTBITS";
			case 9269:
				return "CSTMBCS";
			case 9268:
				return "CSTSBCS";
			case 9266:
				return "CSTSYSDFT";
			case 9277:
				return "DECDELCMA";
			case 9276:
				return "DECDELPRD";
			case 8454:
				return "DECPRC";
			case 9216:
				return "DFTDATFMT";
			case 9246:
				return "DFTPKG";
			case 8488:
				return "DFTRDBCOL";
			case 9217:
				return "DFTTIMFMT";
			case 8495:
				return "DGRIOPRL";
			case 8544:
				return "DIAGLVL";
			case 9218:
				return "DMYBLKDATFMT";
			case 9219:
				return "DMYCMADATFMT";
			case 9220:
				return "DMYHPNDATFMT";
			case 9222:
				return "DMYPRDDATFMT";
			case 9225:
				return "DMYSLHDATFMT";
			case 8199:
				return "DRPPKG";
			case 8449:
				return "DSCERRCD";
			case 8714:
				return "DSCINVRM";
			case 8210:
				return "DSCRDBTBL";
			case 8200:
				return "DSCSQLSTT";
			case 8718:
				return "DTAMCHRM";
			case 8459:
				return "DUPQRYOK";
			case 6409:
				return "ENCALG";
			case 6410:
				return "ENCKEYLEN";
			case 8201:
				return "ENDBND";
			case 6402:
				return "ENDCHNTYP";
			case 8715:
				return "ENDQRYRM";
			case 8716:
				return "ENDUOWRM";
			case 6401:
				return "ETIME";
			case 9259:
				return "EURDATFMT";
			case 9264:
				return "EURTIMFMT";
			case 8202:
				return "EXCSQLIMM";
			case 8212:
				return "EXCSQLSET";
			case 8203:
				return "EXCSQLSTT";
			case 9275:
				return "EXPALL";
			case 9274:
				return "EXPNON";
			case 9305:
				return "EXPREOPT";
			case 9226:
				return "EXPYES";
			case 8472:
				return "FDODSCOFF";
			case 8473:
				return "FDODTAOFF";
			case 8491:
				return "FDOPRMOFF";
			case 8490:
				return "FDOTRPOFF";
			case 9240:
				return "FIXROWPRC";
			case 9232:
				return "FRCFIXROW";
			case 9228:
				return "HMSBLKTIMFMT";
			case 9229:
				return "HMSCLNTIMFMT";
			case 9238:
				return "HMSCMATIMFMT";
			case 9256:
				return "HMSPRDTIMFMT";
			case 8195:
				return "INTRDBRQS";
			case 8720:
				return "INTTKNRM";
			case 9257:
				return "ISODATFMT";
			case 9283:
				return "ISOLVLALL";
			case 9281:
				return "ISOLVLCHG";
			case 9282:
				return "ISOLVLCS";
			case 9285:
				return "ISOLVLNC";
			case 9284:
				return "ISOLVLRR";
			case 9262:
				return "ISOTIMFMT";
			case 9260:
				return "JISDATFMT";
			case 9265:
				return "JISTIMFMT";
			case 9261:
				return "JULBLKDATFMT";
			case 9279:
				return "JULCMADATFMT";
			case 9280:
				return "JULHPNDATFMT";
			case 9286:
				return "JULPRDDATFMT";
			case 9287:
				return "JULSLHDATFMT";
			case 7170:
				return "KERSECPPL";
			case 9239:
				return "LMTBLKPRC";
			case 9288:
				return "LOCDATFMT";
			case 9289:
				return "LOCTIMFMT";
			case 8513:
				return "MAXBLKEXT";
			case 8512:
				return "MAXRSLCNT";
			case 8487:
				return "MAXSCTNBR";
			case 9290:
				return "MDYBLKDATFMT";
			case 9291:
				return "MDYCMADATFMT";
			case 9297:
				return "MDYHPNDATFMT";
			case 9298:
				return "MDYPRDDATFMT";
			case 9299:
				return "MDYSLHDATFMT";
			case 7171:
				return "MGRLVLOVR";
			case 6400:
				return "MONITOR";
			case 7168:
				return "MONITORRD";
			case 8506:
				return "NBRROW";
			case 8722:
				return "OPNQFLRM";
			case 8204:
				return "OPNQRY";
			case 8709:
				return "OPNQRYRM";
			case 8465:
				return "OUTEXP";
			case 9237:
				return "OUTOVR";
			case 8519:
				return "OUTOVROPT";
			case 9253:
				return "PPKGATHKP";
			case 8478:
				return "PKGATHOPT";
			case 8511:
				return "PKGATHRUL";
			case 9252:
				return "PKGATHRVK";
			case 8710:
				return "PKGBNARM";
			case 8713:
				return "PKGBPARM";
			case 8461:
				return "PKGCNSTKN";
			case 8485:
				return "PKGDFTCST";
			case 8457:
				return "PKGID";
			case 8484:
				return "PKGISOLVL";
			case 8458:
				return "PKGNAM";
			case 8467:
				return "PKGNAMCSN";
			case 8466:
				return "PKGNAMCT";
			case 8497:
				return "PKGOWNID";
			case 9247:
				return "PKGRPLALW";
			case 9248:
				return "PKGRPLNA";
			case 8476:
				return "PPKGRPLOPT";
			case 8493:
				return "PKGRPLVRS";
			case 8460:
				return "PKGSN";
			case 8505:
				return "PKGSNLST";
			case 7172:
				return "PKTOBJ";
			case 6415:
				return "PLGINCNT";
			case 6413:
				return "PLGINID";
			case 6416:
				return "PLGINLSE";
			case 6430:
				return "PLGINLST";
			case 6428:
				return "PLGINNM";
			case 6417:
				return "PLGINPPL";
			case 8504:
				return "PRCNAM";
			case 8452:
				return "PRDDTA";
			case 6405:
				return "PRPHRCLST";
			case 8205:
				return "PRPSQLSTT";
			case 8551:
				return "PRPSTTKP";
			case 8521:
				return "QRYATTSCR";
			case 8522:
				return "QRYATTSET";
			case 8535:
				return "QRYATTSNS";
			case 8528:
				return "QRYATTUPD";
			case 8498:
				return "QRYBLKCTL";
			case 8543:
				return "QRYBLKFCT";
			case 8532:
				return "QRYBLKRST";
			case 8468:
				return "QRYBLKSZ";
			case 8499:
				return "QRYBLKTYP";
			case 8541:
				return "QRYCLSIMP";
			case 8542:
				return "QRYCLSRLS";
			case 9242:
				return "QRYDSC";
			case 9243:
				return "QRYDTA";
			case 8539:
				return "QRYINSID";
			case 8706:
				return "QRYNOPRM";
			case 8719:
				return "QRYPOPRM";
			case 8450:
				return "QRYPRCTYP";
			case 8509:
				return "QRYROWNBR";
			case 8534:
				return "QRYROWSET";
			case 8531:
				return "QRYROWSNS";
			case 8533:
				return "QRYRTNDTA";
			case 8530:
				return "QRYSCRORN";
			case 9231:
				return "RDB";
			case 8463:
				return "RDBACCCL";
			case 8711:
				return "RDBACCRM";
			case 8730:
				return "RDBAFLRM";
			case 8474:
				return "RDBALWUPD";
			case 8707:
				return "RDBATHRM";
			case 8206:
				return "RDBCMM";
			case 8453:
				return "RDBCMTOK";
			case 8456:
				return "RDBCOLID";
			case 8451:
				return "RDBINTTKN";
			case 8708:
				return "RDBNACRM";
			case 8464:
				return "RDBNAM";
			case 8721:
				return "RDBNFNRM";
			case 8207:
				return "RDBRLLBCK";
			case 9272:
				return "RDBRLSCMM";
			case 9273:
				return "RDBRLSCNV";
			case 8489:
				return "RDBRLSOPT";
			case 8728:
				return "RDBUPDRM";
			case 8208:
				return "REBIND";
			case 6408:
				return "RESPKTSZ";
			case 8514:
				return "RSLSETFLG";
			case 8729:
				return "RSLSETRM";
			case 8520:
				return "RTNEXTDTA";
			case 8462:
				return "RTNSETSTT";
			case 8470:
				return "RTNSQLDA";
			case 6411:
				return "SECTKNOVR";
			case 9223:
				return "SQLAM";
			case 9296:
				return "SQLATTR";
			case 9224:
				return "SQLCARD";
			case 9227:
				return "SQLCINRD";
			case 8479:
				return "SQLCSRHLD";
			case 9233:
				return "SQLDARD";
			case 9234:
				return "SQLDTA";
			case 9235:
				return "SQLDTARD";
			case 8723:
				return "SQLERRRM";
			case 9278:
				return "SQLOBJNAM";
			case 9230:
				return "SQLRSLRD";
			case 9236:
				return "SQLSTT";
			case 8471:
				return "SQLSTTNBR";
			case 9241:
				return "SQLSTTVRB";
			case 9292:
				return "SRVLCNT";
			case 9293:
				return "SRVLSRV";
			case 9294:
				return "SRVLST";
			case 9295:
				return "SRVPRTY";
			case 9254:
				return "STRDELAP";
			case 9255:
				return "STRDELDQ";
			case 9271:
				return "STTASMEUI";
			case 8482:
				return "STTDATFMT";
			case 8481:
				return "STTDECDEL";
			case 9270:
				return "STTSCCCLS";
			case 8480:
				return "STTSTRDEL";
			case 8483:
				return "STTTIMFMT";
			case 6418:
				return "TCPPORTHOST";
			case 6407:
				return "TIMEOUT";
			case 8518:
				return "TYPSQLDA";
			case 8469:
				return "UOWDSP";
			case 9258:
				return "USADATFMT";
			case 9263:
				return "USATIMFMT";
			case 6403:
				return "XAFLAGS";
			case 7169:
				return "XAMGR";
			case 6404:
				return "XARETVAL";
			case 6406:
				return "XIDCNT";
			case 9300:
				return "YMDBLKDATFMT";
			case 9301:
				return "YMDCMADATFMT";
			case 9302:
				return "YMDHPNDATFMT";
			case 9303:
				return "YMDPRDDATFMT";
			case 9304:
				return "YMDSLHDATFMT";
			// Unlisted values end here, including 0, and unlike the function-code lookup the text
			// has no "Unknown" prefix. For example, 4204 gives "0x106C". Because the argument is a
			// short, X4 always yields exactly four digits, and a negative value shows its 16-bit
			// pattern, so (short)-1 gives "0xFFFF". A code point above 32767 that is cast to short
			// keeps its digits: 0xC000 becomes -16384 and still prints as "0xC000".
			default:
				return "0x" + codePoint.ToString("X4");
			}
		}
	}
}
