/*
 * Wraps an opaque GSSAPI context handle from SecurityInterop: the constructor creates it,
 * ProcessToken passes tokens through it, and Dispose closes it. Each interop call is guarded in
 * the same way. An InvalidOperationException carrying GSS status values in its Data dictionary is
 * handed to RaiseIOE, which turns the major and minor codes into text and throws a GSS error built
 * from that text. When neither code maps to any text, the bare throw rethrows the original
 * exception unchanged. The major status is reduced to its routine-error field and looked up in one
 * table; the minor status is shifted down by a fixed base and looked up in a second table.
 */
using System;
using Os = System.OperatingSystem;
using JalroNia.Common;

namespace MiviTra.Common
{
	/// <summary>
	/// GSSAPI security context that maps GSS and Kerberos failures to readable messages.
	/// </summary>
	sealed class GssContext: IDisposable
	{
		// GSS major status routine error codes
		const int GssBadMech = 1;
		const int GssBadName = 2;
		const int GssBadNameType = 3;
		const int GssBadBindings = 4;
		const int GssBadStatus = 5;
		const int GssBadSig = 6;
		const int GssNoCred = 7;
		const int GssNoContext = 8;
		const int GssDefectiveToken = 9;
		const int GssDefectiveCredential = 10;
		const int GssCredentialsExpired = 11;
		const int GssContextExpired = 12;
		/// <summary>
		/// GssFailure (13) has no case in MapGSSMajorCode, so a major status whose routine-error
		/// field is 13 produces empty major text.
		/// </summary>
		const int GssFailure = 13;
		const int GssBadQop = 14;
		const int GssUnauthorized = 15;
		const int GssUnavailable = 16;
		const int GssDuplicateElement = 17;
		const int GssNameNotMn = 18;

		/// <summary>
		/// Opaque handle returned by CreateGss and passed back unchanged to GetGssToken and
		/// CloseGss; this class never inspects it, and Dispose skips CloseGss while it is null.
		/// </summary>
		object oCtx = null;

		/// <summary>
		/// Both strings go straight to CreateGss, which decides their format. If creation fails the
		/// constructor throws, so a caller never holds an instance without a handle from a
		/// completed CreateGss call.
		/// </summary>
		internal GssContext(string strOraSvc, string strAuthName)
		{
			try {
				oCtx = SecurityInterop.CreateGss(strOraSvc, strAuthName);
			}
			catch (InvalidOperationException e)
			{
				// RaiseIOE throws its own GSS error when a status code maps to text. Only when it
				// returns does this bare throw run, rethrowing the original exception with its
				// stack trace kept.
				RaiseIOE(e);
				throw;
			}
		}
		
		/// <summary>
		/// Returns exactly what GetGssToken produces for the input token b; how null or empty input
		/// is treated is decided there, not here.
		/// </summary>
		internal byte[] ProcessToken(byte[] b)
		{
			try {
				return SecurityInterop.GetGssToken(oCtx, b);
				}
			catch (InvalidOperationException e)
			{
				RaiseIOE(e);
				throw;
			}
		}

		/// <summary>
		/// oCtx is not cleared after CloseGss, so each call to Dispose passes the same handle to
		/// CloseGss again.
		/// </summary>
		public void Dispose()
		{
			if (oCtx != null)
			{
				try { SecurityInterop.CloseGss(oCtx); }
				catch (InvalidOperationException e)
				{
					// Failures from CloseGss escape Dispose, so a using block around this object
					// can throw on exit, either as a GSS error or as the original exception.
					RaiseIOE(e);
					throw;
				}
			}
		}

		/// <summary>
		/// Keeps bits 16 to 23 of the major status and drops the higher and lower bits. Example:
		/// 0x01070001 masks to 0x00070000, casts to 458752 and shifts to 7. The mask keeps the
		/// value below 2^24, so the cast to int cannot go negative.
		/// </summary>
		static int Maj(uint u) {
			uint uRet = u & 0xff0000;
			return (int)uRet >> 16;
			}

		/// <summary>
		/// Throws only when at least one code maps to text; otherwise it returns normally and the
		/// caller rethrows e itself.
		/// </summary>
		static void RaiseIOE(InvalidOperationException e)
		{
			string strMaj = string.Empty;
			// Exception.Data returns null for a missing key, which leaves the major text empty.
			object o1 = e.Data["JalroNia.GssMajorStatus"];
			if (o1 != null) {
				// The unboxing cast needs a boxed uint; a value of any other type stored under
				// this key makes it throw InvalidCastException in place of the GSS error.
				uint uiMaj = (uint)o1;
				strMaj = MapGSSMajorCode(uiMaj);
				}

			// The minor code is mapped separately from the major code, so a known minor code still
			// yields a message when the major code is absent or unmapped.
			string strMin = string.Empty;
			object o2 = e.Data["JalroNia.GssMinorStatus"];
			if (o2 != null) {
				uint uiMin = (uint)o2;
				strMin = MapKRB5MinorCode(uiMin);
				}

			// The message is the major text, one space, then the minor text. Either part may be
			// empty, so a minor-only match gives a leading space. The factory receives e as well
			// as the text.
			if (strMaj != string.Empty || strMin != string.Empty)
				throw ExceptionFactory.CreateGssError(strMaj + " " + strMin, e);
		}

		/// <summary>
		/// Looks up the routine-error number that Maj extracts. Values 0, 13 and anything above 18
		/// match no case and return empty. Example: 0x000D0000 gives 13, which returns empty.
		/// </summary>
		static string MapGSSMajorCode(uint uiMajor) {
			string strMaj = string.Empty;
			// The switch uses literal numbers, so the constants declared above have no effect on
			// which string is chosen.
			switch(Maj(uiMajor)) {
	case 1:  strMaj = CommonStrings.UT_GSS_BAD_MECH;  break;
	case 2:  strMaj = CommonStrings.UT_GSS_BAD_NAME;  break;
	case 3:  strMaj = CommonStrings.UT_GSS_BAD_NAMETYPE;  break;
	case 4:  strMaj = CommonStrings.UT_GSS_BAD_BINDINGS;  break;
	case 5:  strMaj = CommonStrings.UT_GSS_BAD_STATUS;  break;
	case 6:  strMaj = CommonStrings.UT_GSS_BAD_SIG;  break;
	case 7:  strMaj = CommonStrings.UT_GSS_NO_CRED;  break;
	case 8:  strMaj = CommonStrings.UT_GSS_NO_CONTEXT;  break;
	case 9:  strMaj = CommonStrings.UT_GSS_DEFECTIVE_TOKEN;  break;
	case 10:  strMaj = CommonStrings.UT_GSS_DEFECTIVE_CREDENTIAL;  break;
	case 11:  strMaj = CommonStrings.UT_GSS_CREDENTIALS_EXPIRED;  break;
	case 12:  strMaj = CommonStrings.UT_GSS_CONTEXT_EXPIRED;  break;
	case 14:  strMaj = CommonStrings.UT_GSS_BAD_QOP;  break;
	case 15:  strMaj = CommonStrings.UT_GSS_UNAUTHORIZED;  break;
	case 16:  strMaj = CommonStrings.UT_GSS_UNAVAILABLE;  break;
	case 17:  strMaj = CommonStrings.UT_GSS_DUPLICATE_ELEMENT;  break;
	case 18:  strMaj = CommonStrings.UT_GSS_NAME_NOT_MN;  break;
				}
			// An empty result means RaiseIOE adds no major text to the message.
			return strMaj;
			}

		/// <summary>
		/// Treats the minor status as an offset from a fixed base and maps that offset to a message
		/// string.
		/// </summary>
		static string MapKRB5MinorCode(uint uiMin) {
			// Unsigned subtraction: any minor code below the base wraps to a large value that
			// matches no case, so it also returns empty. Example: base plus 37 gives 37 and
			// selects the clock-skew text; base minus 1 wraps to 0xFFFFFFFF.
			uint uiTest = uiMin - 0x96c73a00U;
			string strMin = string.Empty;
			// Offsets 0, 27 to 30, 53 to 59, 62 to 127 and anything above 239 fall through and
			// return empty.
			switch(uiTest) {
	// Offsets 1 to 26 select the KDC_ERR strings.
	case 1:  strMin = CommonStrings.GSS_KRB5KDC_ERR_NAME_EXP;  break;
	case 2:  strMin = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_EXP;  break;
	case 3:  strMin = CommonStrings.GSS_KRB5KDC_ERR_BAD_PVNO;  break;
	case 4:  strMin = CommonStrings.GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO;  break;
	case 5:  strMin = CommonStrings.GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO;  break;
	case 6:  strMin = CommonStrings.GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN;  break;
	case 7:  strMin = CommonStrings.GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN;  break;
	case 8:  strMin = CommonStrings.GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE;  break;
	case 9:  strMin = CommonStrings.GSS_KRB5KDC_ERR_NULL_KEY;  break;
	case 10:  strMin = CommonStrings.GSS_KRB5KDC_ERR_CANNOT_POSTDATE;  break;
	case 11:  strMin = CommonStrings.GSS_KRB5KDC_ERR_NEVER_VALID;  break;
	case 12:  strMin = CommonStrings.GSS_KRB5KDC_ERR_POLICY;  break;
	case 13:  strMin = CommonStrings.GSS_KRB5KDC_ERR_BADOPTION;  break;
	case 14:  strMin = CommonStrings.GSS_KRB5KDC_ERR_ETYPE_NOSUPP;  break;
	case 15:  strMin = CommonStrings.GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP;  break;
	case 16:  strMin = CommonStrings.GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP;  break;
	case 17:  strMin = CommonStrings.GSS_KRB5KDC_ERR_TRTYPE_NOSUPP;  break;
	case 18:  strMin = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_REVOKED;  break;
	case 19:  strMin = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_REVOKED;  break;
	case 20:  strMin = CommonStrings.GSS_KRB5KDC_ERR_TGT_REVOKED;  break;
	case 21:  strMin = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_NOTYET;  break;
	case 22:  strMin = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_NOTYET;  break;
	case 23:  strMin = CommonStrings.GSS_KRB5KDC_ERR_KEY_EXP;  break;
	case 24:  strMin = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_FAILED;  break;
	case 25:  strMin = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_REQUIRED;  break;
	case 26:  strMin = CommonStrings.GSS_KRB5KDC_ERR_SERVER_NOMATCH;  break;
	// Offsets 31 to 52 select the AP_ERR strings and the response-too-big string; 60 and 61 follow
	// after a gap.
	case 31:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY;  break;
	case 32:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_EXPIRED;  break;
	case 33:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_NYV;  break;
	case 34:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_REPEAT;  break;
	case 35:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_NOT_US;  break;
	case 36:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADMATCH;  break;
	case 37:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_SKEW;  break;
	case 38:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADADDR;  break;
	case 39:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADVERSION;  break;
	case 40:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_MSG_TYPE;  break;
	case 41:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_MODIFIED;  break;
	case 42:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADORDER;  break;
	case 43:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_ILL_CR_TKT;  break;
	case 44:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADKEYVER;  break;
	case 45:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_NOKEY;  break;
	case 46:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_MUT_FAIL;  break;
	case 47:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADDIRECTION;  break;
	case 48:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_METHOD;  break;
	case 49:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_BADSEQ;  break;
	case 50:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_INAPP_CKSUM;  break;
	case 51:  strMin = CommonStrings.GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED;  break;
	case 52:  strMin = CommonStrings.GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG;  break;
	case 60:  strMin = CommonStrings.GSS_KRB5KRB_ERR_GENERIC;  break;
	case 61:  strMin = CommonStrings.GSS_KRB5KRB_ERR_FIELD_TOOLONG;  break;
	// From 128 upward the offsets run without gaps up to 239, each selecting one library-side
	// string.
	case 128:  strMin = CommonStrings.GSS_KRB5_ERR_RCSID;  break;
	case 129:  strMin = CommonStrings.GSS_KRB5_LIBOS_BADLOCKFLAG;  break;
	case 130:  strMin = CommonStrings.GSS_KRB5_LIBOS_CANTREADPWD;  break;
	case 131:  strMin = CommonStrings.GSS_KRB5_LIBOS_BADPWDMATCH;  break;
	case 132:  strMin = CommonStrings.GSS_KRB5_LIBOS_PWDINTR;  break;
	case 133:  strMin = CommonStrings.GSS_KRB5_PARSE_ILLCHAR;  break;
	case 134:  strMin = CommonStrings.GSS_KRB5_PARSE_MALFORMED;  break;
	case 135:  strMin = CommonStrings.GSS_KRB5_CONFIG_CANTOPEN;  break;
	case 136:  strMin = CommonStrings.GSS_KRB5_CONFIG_BADFORMAT;  break;
	case 137:  strMin = CommonStrings.GSS_KRB5_CONFIG_NOTENUFSPACE;  break;
	case 138:  strMin = CommonStrings.GSS_KRB5_BADMSGTYPE;  break;
	case 139:  strMin = CommonStrings.GSS_KRB5_CC_BADNAME;  break;
	case 140:  strMin = CommonStrings.GSS_KRB5_CC_UNKNOWN_TYPE;  break;
	case 141:  strMin = CommonStrings.GSS_KRB5_CC_NOTFOUND;  break;
	case 142:  strMin = CommonStrings.GSS_KRB5_CC_END;  break;
	case 143:  strMin = CommonStrings.GSS_KRB5_NO_TKT_SUPPLIED;  break;
	case 144:  strMin = CommonStrings.GSS_KRB5KRB_AP_WRONG_PRINC;  break;
	case 145:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_INVALID;  break;
	case 146:  strMin = CommonStrings.GSS_KRB5_PRINC_NOMATCH;  break;
	case 147:  strMin = CommonStrings.GSS_KRB5_KDCREP_MODIFIED;  break;
	case 148:  strMin = CommonStrings.GSS_KRB5_KDCREP_SKEW;  break;
	case 149:  strMin = CommonStrings.GSS_KRB5_IN_TKT_REALM_MISMATCH;  break;
	case 150:  strMin = CommonStrings.GSS_KRB5_PROG_ETYPE_NOSUPP;  break;
	case 151:  strMin = CommonStrings.GSS_KRB5_PROG_KEYTYPE_NOSUPP;  break;
	case 152:  strMin = CommonStrings.GSS_KRB5_WRONG_ETYPE;  break;
	case 153:  strMin = CommonStrings.GSS_KRB5_PROG_SUMTYPE_NOSUPP;  break;
	case 154:  strMin = CommonStrings.GSS_KRB5_REALM_UNKNOWN;  break;
	case 155:  strMin = CommonStrings.GSS_KRB5_SERVICE_UNKNOWN;  break;
	case 156:  strMin = CommonStrings.GSS_KRB5_KDC_UNREACH;  break;
	case 157:  strMin = CommonStrings.GSS_KRB5_NO_LOCALNAME;  break;
	case 158:  strMin = CommonStrings.GSS_KRB5_MUTUAL_FAILED;  break;
	case 159:  strMin = CommonStrings.GSS_KRB5_RC_TYPE_EXISTS;  break;
	case 160:  strMin = CommonStrings.GSS_KRB5_RC_MALLOC;  break;
	case 161:  strMin = CommonStrings.GSS_KRB5_RC_TYPE_NOTFOUND;  break;
	case 162:  strMin = CommonStrings.GSS_KRB5_RC_UNKNOWN;  break;
	case 163:  strMin = CommonStrings.GSS_KRB5_RC_REPLAY;  break;
	case 164:  strMin = CommonStrings.GSS_KRB5_RC_IO;  break;
	case 165:  strMin = CommonStrings.GSS_KRB5_RC_NOIO;  break;
	case 166:  strMin = CommonStrings.GSS_KRB5_RC_PARSE;  break;
	case 167:  strMin = CommonStrings.GSS_KRB5_RC_IO_EOF;  break;
	case 168:  strMin = CommonStrings.GSS_KRB5_RC_IO_MALLOC;  break;
	case 169:  strMin = CommonStrings.GSS_KRB5_RC_IO_PERM;  break;
	case 170:  strMin = CommonStrings.GSS_KRB5_RC_IO_IO;  break;
	case 171:  strMin = CommonStrings.GSS_KRB5_RC_IO_UNKNOWN;  break;
	case 172:  strMin = CommonStrings.GSS_KRB5_RC_IO_SPACE;  break;
	case 173:  strMin = CommonStrings.GSS_KRB5_TRANS_CANTOPEN;  break;
	case 174:  strMin = CommonStrings.GSS_KRB5_TRANS_BADFORMAT;  break;
	case 175:  strMin = CommonStrings.GSS_KRB5_LNAME_CANTOPEN;  break;
	case 176:  strMin = CommonStrings.GSS_KRB5_LNAME_NOTRANS;  break;
	case 177:  strMin = CommonStrings.GSS_KRB5_LNAME_BADFORMAT;  break;
	case 178:  strMin = CommonStrings.GSS_KRB5_CRYPTO_INTERNAL;  break;
	case 179:  strMin = CommonStrings.GSS_KRB5_KT_BADNAME;  break;
	case 180:  strMin = CommonStrings.GSS_KRB5_KT_UNKNOWN_TYPE;  break;
	case 181:  strMin = CommonStrings.GSS_KRB5_KT_NOTFOUND;  break;
	case 182:  strMin = CommonStrings.GSS_KRB5_KT_END;  break;
	case 183:  strMin = CommonStrings.GSS_KRB5_KT_NOWRITE;  break;
	case 184:  strMin = CommonStrings.GSS_KRB5_KT_IOERR;  break;
	case 185:  strMin = CommonStrings.GSS_KRB5_NO_TKT_IN_RLM;  break;
	case 186:  strMin = CommonStrings.GSS_KRB5DES_BAD_KEYPAR;  break;
	case 187:  strMin = CommonStrings.GSS_KRB5DES_WEAK_KEY;  break;
	case 188:  strMin = CommonStrings.GSS_KRB5_BAD_ENCTYPE;  break;
	case 189:  strMin = CommonStrings.GSS_KRB5_BAD_KEYSIZE;  break;
	case 190:  strMin = CommonStrings.GSS_KRB5_BAD_MSIZE;  break;
	case 191:  strMin = CommonStrings.GSS_KRB5_CC_TYPE_EXISTS;  break;
	case 192:  strMin = CommonStrings.GSS_KRB5_KT_TYPE_EXISTS;  break;
	case 193:  strMin = CommonStrings.GSS_KRB5_CC_IO;  break;
	case 194:  strMin = CommonStrings.GSS_KRB5_FCC_PERM;  break;
	case 195:  strMin = CommonStrings.GSS_KRB5_FCC_NOFILE;  break;
	case 196:  strMin = CommonStrings.GSS_KRB5_FCC_INTERNAL;  break;
	case 197:  strMin = CommonStrings.GSS_KRB5_CC_WRITE;  break;
	case 198:  strMin = CommonStrings.GSS_KRB5_CC_NOMEM;  break;
	case 199:  strMin = CommonStrings.GSS_KRB5_CC_FORMAT;  break;
	case 200:  strMin = CommonStrings.GSS_KRB5_INVALID_FLAGS;  break;
	case 201:  strMin = CommonStrings.GSS_KRB5_NO_2ND_TKT;  break;
	case 202:  strMin = CommonStrings.GSS_KRB5_NOCREDS_SUPPLIED;  break;
	case 203:  strMin = CommonStrings.GSS_KRB5_SENDAUTH_BADAUTHVERS;  break;
	case 204:  strMin = CommonStrings.GSS_KRB5_SENDAUTH_BADAPPLVERS;  break;
	case 205:  strMin = CommonStrings.GSS_KRB5_SENDAUTH_BADRESPONSE;  break;
	case 206:  strMin = CommonStrings.GSS_KRB5_SENDAUTH_REJECTED;  break;
	case 207:  strMin = CommonStrings.GSS_KRB5_PREAUTH_BAD_TYPE;  break;
	case 208:  strMin = CommonStrings.GSS_KRB5_PREAUTH_NO_KEY;  break;
	case 209:  strMin = CommonStrings.GSS_KRB5_PREAUTH_FAILED;  break;
	case 210:  strMin = CommonStrings.GSS_KRB5_RCACHE_BADVNO;  break;
	case 211:  strMin = CommonStrings.GSS_KRB5_CCACHE_BADVNO;  break;
	case 212:  strMin = CommonStrings.GSS_KRB5_KEYTAB_BADVNO;  break;
	case 213:  strMin = CommonStrings.GSS_KRB5_PROG_ATYPE_NOSUPP;  break;
	case 214:  strMin = CommonStrings.GSS_KRB5_RC_REQUIRED;  break;
	case 215:  strMin = CommonStrings.GSS_KRB5_ERR_BAD_HOSTNAME;  break;
	case 216:  strMin = CommonStrings.GSS_KRB5_ERR_HOST_REALM_UNKNOWN;  break;
	case 217:  strMin = CommonStrings.GSS_KRB5_SNAME_UNSUPP_NAMETYPE;  break;
	case 218:  strMin = CommonStrings.GSS_KRB5KRB_AP_ERR_V4_REPLY;  break;
	case 219:  strMin = CommonStrings.GSS_KRB5_REALM_CANT_RESOLVE;  break;
	case 220:  strMin = CommonStrings.GSS_KRB5_TKT_NOT_FORWARDABLE;  break;
	case 221:  strMin = CommonStrings.GSS_KRB5_FWD_BAD_PRINCIPAL;  break;
	case 222:  strMin = CommonStrings.GSS_KRB5_GET_IN_TKT_LOOP;  break;
	case 223:  strMin = CommonStrings.GSS_KRB5_CONFIG_NODEFREALM;  break;
	case 224:  strMin = CommonStrings.GSS_KRB5_SAM_UNSUPPORTED;  break;
	case 225:  strMin = CommonStrings.GSS_KRB5_KT_NAME_TOOLONG;  break;
	case 226:  strMin = CommonStrings.GSS_KRB5_KT_KVNONOTFOUND;  break;
	case 227:  strMin = CommonStrings.GSS_KRB5_APPL_EXPIRED;  break;
	case 228:  strMin = CommonStrings.GSS_KRB5_LIB_EXPIRED;  break;
	case 229:  strMin = CommonStrings.GSS_KRB5_CHPW_PWDNULL;  break;
	case 230:  strMin = CommonStrings.GSS_KRB5_CHPW_FAIL;  break;
	case 231:  strMin = CommonStrings.GSS_KRB5_KT_FORMAT;  break;
	case 232:  strMin = CommonStrings.GSS_KRB5_NOPERM_ETYPE;  break;
	case 233:  strMin = CommonStrings.GSS_KRB5_CONFIG_ETYPE_NOSUPP;  break;
	case 234:  strMin = CommonStrings.GSS_KRB5_OBSOLETE_FN;  break;
	case 235:  strMin = CommonStrings.GSS_KRB5_EAI_FAIL;  break;
	case 236:  strMin = CommonStrings.GSS_KRB5_EAI_NODATA;  break;
	case 237:  strMin = CommonStrings.GSS_KRB5_EAI_NONAME;  break;
	case 238:  strMin = CommonStrings.GSS_KRB5_EAI_SERVICE;  break;
	case 239:  strMin = CommonStrings.GSS_KRB5_ERR_NUMERIC_REALM;  break;
				}
			// An empty result means RaiseIOE adds no minor text. If the major text is empty too,
			// no GSS error is thrown.
			return strMin;
			}
		}
	}
