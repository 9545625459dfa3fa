/*
 * Wraps one native GSS-API security context. The constructor creates it from a mechanism and
 * flags, WrapMessage passes a token through it and returns the bytes the native layer produces,
 * and Dispose closes it. Each native call catches InvalidOperationException and hands it to
 * MapExceptionData. That method reads the major and minor status codes stored in the exception's
 * Data, maps them to localized text, and throws a new GSS error exception that carries the text
 * and wraps the original. When neither code yields text, MapExceptionData returns and the bare
 * throw rethrows the original exception unchanged.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Resources;
using JalroNia.Common;

namespace MiviTra.Common
{
    /// <summary>
    /// Sealed and disposable; owns the native context in _session until Dispose closes it.
    /// </summary>
    sealed internal class GssContext : IDisposable
    {
        /// <summary>
        /// Routine error codes as they look after GSS_S_COMPLETE_MAJOR has shifted them down, which
        /// is why each is stored unshifted; the trailing comments show where each sits in a raw
        /// major status.
        /// </summary>
        const int GSS_S_BAD_MECH            = 1;  // 1 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_NAME            = 2;  // 2 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_NAMETYPE        = 3;  // 3 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_BINDINGS        = 4;  // 4 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_STATUS          = 5;  // 5 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_SIG             = 6;  // 6 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_NO_CRED             = 7;  // 7 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_NO_CONTEXT          = 8;  // 8 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_DEFECTIVE_TOKEN     = 9;  // 9 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_DEFECTIVE_CREDENTIAL   = 10; // 10 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_CREDENTIALS_EXPIRED    = 11; // 11 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_CONTEXT_EXPIRED        = 12; // 12 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_FAILURE                = 13; // 13 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_BAD_QOP                = 14; // 14 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_UNAUTHORIZED           = 15; // 15 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_UNAVAILABLE            = 16; // 16 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_DUPLICATE_ELEMENT      = 17; // 17 << GSS_S_COMPLETE_SHIFT
        const int GSS_S_NAME_NOT_MN            = 18; // 18 << GSS_S_COMPLETE_SHIFT

        /// <summary>
        /// Together these select bits 16 to 23 of a major status. The mask fits in a positive int,
        /// so the casts in GSS_S_COMPLETE_MAJOR lose nothing.
        /// </summary>
        const int _GSS_S_COMPLETE_MASK_  = 0xff0000;
        const int _GSS_S_COMPLETE_SHIFT_ = 16;

        /// <summary>
        /// Opaque object returned by the native layer; Dispose skips the close call while it is
        /// null.
        /// </summary>
        object _session;

        /// <summary>
        /// mech and flags go to the native layer unchanged; if creation throws, no object exists to
        /// dispose.
        /// </summary>
        internal GssContext(string mech, string flags)
        {
            try
            {
                // Exceptions of any other type pass through without mapping.
                _session = NativeCrypto.gss_init_sec_context(mech, flags);
            }
            catch(InvalidOperationException except)
            {
                MapExceptionData(except);
                // Reached only when MapExceptionData found no text; the bare throw keeps the
                // original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Needs the context made by the constructor; the native call receives both the session and
        /// the token.
        /// </summary>
        internal byte[] WrapMessage(byte[] token)
        {
            try
            {
                // The returned array is whatever the native layer produced for this token in this
                // context.
                return NativeCrypto.gss_init_sec_context(_session, token);
            }
            catch(InvalidOperationException except)
            {
                MapExceptionData(except);
                throw;
            }
        }

        /// <summary>
        /// Close failures go through the same mapping as the other native calls, so Dispose itself
        /// can throw.
        /// </summary>
        public void Dispose()
        {
            if (_session != null)
            {
                try
                {
                    NativeCrypto.gss_close_security_context(_session);
                }
                catch (InvalidOperationException except)
                {
                    MapExceptionData(except);
                    throw;
                }
            }
        }

        /// <summary>
        /// Example: status 0x00070000 masks to 0x070000, shifts to 7 and matches GSS_S_NO_CRED. The
        /// low 16 and high 8 bits are ignored, so 0xFF070005 also gives 7.
        /// </summary>
        static private int GSS_S_COMPLETE_MAJOR(uint status)
        {
            uint masked = status & (uint)_GSS_S_COMPLETE_MASK_;
            // masked is at most 0xFF0000, so the int cast stays positive and the shift yields 0 to
            // 255.
            int inital = (int)masked >> _GSS_S_COMPLETE_SHIFT_;
            return inital;
        }

        /// <summary>
        /// Returns normally only when both lookups give empty text; otherwise it throws, so the
        /// caller's rethrow never runs in that case.
        /// </summary>
        static private void MapExceptionData(InvalidOperationException except)
        {
            string majorStatusMsg = String.Empty;
            // A missing key yields null and leaves the major text empty.
            object gssMajorStatus = except.Data["JalroNia.GssMajorStatus"];
            if(gssMajorStatus != null)
            {
                // Unboxing requires the stored value to be exactly a boxed uint; any other boxed
                // numeric type would throw InvalidCastException here.
                uint major_status = (uint) gssMajorStatus;
                // Only the routine error field decides the text, so other bits in the value do not
                // change it.
                majorStatusMsg = GetMajorStatusMessageText(major_status);
            }

            string minorStatusMsg = String.Empty;
            object gssMinorStatus = except.Data["JalroNia.GssMinorStatus"];
            if(gssMinorStatus != null)
            {
                uint minor_status = (uint) gssMinorStatus;
                // The minor text comes only from the offset lookup; an unknown code leaves it
                // empty.
                minorStatusMsg = GetMinorStatusMessageText(minor_status);
            }

            // The two parts are always joined with one space, even when one is empty: with only a
            // minor text "X", the message is " X".
            if(majorStatusMsg != String.Empty || minorStatusMsg != String.Empty)
            {
                // The original exception becomes the inner exception, so its Data and stack trace
                // stay reachable.
                throw ExceptionFactory.CreateGssErrorException(majorStatusMsg + " " + minorStatusMsg, except);
            }
        }

        /// <summary>
        /// Codes with no case below, including 0, return an empty string, which MapExceptionData
        /// treats as no major text.
        /// </summary>
        static private string GetMajorStatusMessageText(uint major_status)
        {
            string message = String.Empty;

            // The switch sees only bits 16 to 23, as extracted by GSS_S_COMPLETE_MAJOR.
            switch(GSS_S_COMPLETE_MAJOR(major_status))
            {
                case GSS_S_BAD_MECH: message = CommonStrings.UT_GSS_BAD_MECH; break;
                case GSS_S_BAD_NAME: message = CommonStrings.UT_GSS_BAD_NAME; break;
                case GSS_S_BAD_NAMETYPE: message = CommonStrings.UT_GSS_BAD_NAMETYPE; break;
                case GSS_S_BAD_BINDINGS: message = CommonStrings.UT_GSS_BAD_BINDINGS; break;
                case GSS_S_BAD_STATUS: message = CommonStrings.UT_GSS_BAD_STATUS; break;
                case GSS_S_BAD_SIG: message = CommonStrings.UT_GSS_BAD_SIG; break;
                case GSS_S_NO_CRED: message = CommonStrings.UT_GSS_NO_CRED; break;
                case GSS_S_NO_CONTEXT: message = CommonStrings.UT_GSS_NO_CONTEXT; break;
                case GSS_S_DEFECTIVE_TOKEN: message = CommonStrings.UT_GSS_DEFECTIVE_TOKEN; break;
                case GSS_S_DEFECTIVE_CREDENTIAL: message = CommonStrings.UT_GSS_DEFECTIVE_CREDENTIAL; break;
                case GSS_S_CREDENTIALS_EXPIRED: message = CommonStrings.UT_GSS_CREDENTIALS_EXPIRED; break;
                case GSS_S_CONTEXT_EXPIRED:  message = CommonStrings.UT_GSS_CONTEXT_EXPIRED; break;
                case GSS_S_BAD_QOP: message = CommonStrings.UT_GSS_BAD_QOP; break;
                case GSS_S_UNAUTHORIZED: message = CommonStrings.UT_GSS_UNAUTHORIZED; break;
                case GSS_S_UNAVAILABLE: message = CommonStrings.UT_GSS_UNAVAILABLE; break;
                case GSS_S_DUPLICATE_ELEMENT: message = CommonStrings.UT_GSS_DUPLICATE_ELEMENT; break;
                case GSS_S_NAME_NOT_MN: message = CommonStrings.UT_GSS_NAME_NOT_MN; break;
            }

            return message;
        }

        /// <summary>
        /// Maps the minor status to text by its offset from a fixed base; offsets without a case
        /// return an empty string.
        /// </summary>
        static private string GetMinorStatusMessageText(uint minor_status)
        {
            // In the default unchecked context, uint subtraction wraps, so a minor status below
            // the base becomes a very large value that matches no case and gives empty text
            // instead of an error. Example: the base plus 37 gives 37 and selects the clock-skew
            // message.
            uint krbCode = minor_status - 0x96C73A00;
            string message = String.Empty;
            switch (krbCode)
            {
                // Offsets run from 1 to 26 here; 0 and 27 to 30 have no case.
                case 1 : message = CommonStrings.GSS_KRB5KDC_ERR_NAME_EXP; break;
                case 2 : message = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_EXP; break;
                case 3 : message = CommonStrings.GSS_KRB5KDC_ERR_BAD_PVNO; break;
                case 4 : message = CommonStrings.GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO; break;
                case 5 : message = CommonStrings.GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO; break;
                case 6: message = CommonStrings.GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN; break;
                case 7: message = CommonStrings.GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN; break;
                case 8: message = CommonStrings.GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE; break;
                case 9: message = CommonStrings.GSS_KRB5KDC_ERR_NULL_KEY; break;
                case 10: message = CommonStrings.GSS_KRB5KDC_ERR_CANNOT_POSTDATE; break;
                case 11: message = CommonStrings.GSS_KRB5KDC_ERR_NEVER_VALID; break;
                case 12: message = CommonStrings.GSS_KRB5KDC_ERR_POLICY; break;
                case 13: message = CommonStrings.GSS_KRB5KDC_ERR_BADOPTION; break;
                case 14: message = CommonStrings.GSS_KRB5KDC_ERR_ETYPE_NOSUPP; break;
                case 15: message = CommonStrings.GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP; break;
                case 16: message = CommonStrings.GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP; break;
                case 17: message = CommonStrings.GSS_KRB5KDC_ERR_TRTYPE_NOSUPP; break;
                case 18: message = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_REVOKED; break;
                case 19: message = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_REVOKED; break;
                case 20: message = CommonStrings.GSS_KRB5KDC_ERR_TGT_REVOKED; break;
                case 21: message = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_NOTYET; break;
                case 22: message = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_NOTYET; break;
                case 23: message = CommonStrings.GSS_KRB5KDC_ERR_KEY_EXP; break;
                case 24: message = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_FAILED; break;
                case 25: message = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_REQUIRED; break;
                case 26: message = CommonStrings.GSS_KRB5KDC_ERR_SERVER_NOMATCH; break;
                // A second run covers offsets 31 to 52.
                case 31: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY; break;
                case 32: message = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_EXPIRED; break;
                case 33: message = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_NYV; break;
                case 34: message = CommonStrings.GSS_KRB5KRB_AP_ERR_REPEAT; break;
                case 35: message = CommonStrings.GSS_KRB5KRB_AP_ERR_NOT_US; break;
                case 36: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADMATCH; break;
                case 37: message = CommonStrings.GSS_KRB5KRB_AP_ERR_SKEW; break;
                case 38: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADADDR; break;
                case 39: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADVERSION; break;
                case 40: message = CommonStrings.GSS_KRB5KRB_AP_ERR_MSG_TYPE; break;
                case 41: message = CommonStrings.GSS_KRB5KRB_AP_ERR_MODIFIED; break;
                case 42: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADORDER; break;
                case 43: message = CommonStrings.GSS_KRB5KRB_AP_ERR_ILL_CR_TKT; break;
                case 44: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADKEYVER; break;
                case 45: message = CommonStrings.GSS_KRB5KRB_AP_ERR_NOKEY; break;
                case 46: message = CommonStrings.GSS_KRB5KRB_AP_ERR_MUT_FAIL; break;
                case 47: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADDIRECTION; break;
                case 48: message = CommonStrings.GSS_KRB5KRB_AP_ERR_METHOD; break;
                case 49: message = CommonStrings.GSS_KRB5KRB_AP_ERR_BADSEQ; break;
                case 50: message = CommonStrings.GSS_KRB5KRB_AP_ERR_INAPP_CKSUM; break;
                case 51: message = CommonStrings.GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED; break;
                case 52: message = CommonStrings.GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG; break;
                // Offsets 53 to 59 have no case, and neither do 62 to 127 before the next run.
                case 60: message = CommonStrings.GSS_KRB5KRB_ERR_GENERIC; break;
                case 61: message = CommonStrings.GSS_KRB5KRB_ERR_FIELD_TOOLONG; break;
                // From here the offsets run unbroken from 128 to 239; anything above 239 gives
                // empty text.
                case 128: message = CommonStrings.GSS_KRB5_ERR_RCSID; break;
                case 129: message = CommonStrings.GSS_KRB5_LIBOS_BADLOCKFLAG; break;
                case 130: message = CommonStrings.GSS_KRB5_LIBOS_CANTREADPWD; break;
                case 131: message = CommonStrings.GSS_KRB5_LIBOS_BADPWDMATCH; break;
                case 132: message = CommonStrings.GSS_KRB5_LIBOS_PWDINTR; break;
                case 133: message = CommonStrings.GSS_KRB5_PARSE_ILLCHAR; break;
                case 134: message = CommonStrings.GSS_KRB5_PARSE_MALFORMED; break;
                case 135: message = CommonStrings.GSS_KRB5_CONFIG_CANTOPEN; break;
                case 136: message = CommonStrings.GSS_KRB5_CONFIG_BADFORMAT; break;
                case 137: message = CommonStrings.GSS_KRB5_CONFIG_NOTENUFSPACE; break;
                case 138: message = CommonStrings.GSS_KRB5_BADMSGTYPE; break;
                case 139: message = CommonStrings.GSS_KRB5_CC_BADNAME; break;
                case 140: message = CommonStrings.GSS_KRB5_CC_UNKNOWN_TYPE; break;
                case 141: message = CommonStrings.GSS_KRB5_CC_NOTFOUND; break;
                case 142: message = CommonStrings.GSS_KRB5_CC_END; break;
                case 143: message = CommonStrings.GSS_KRB5_NO_TKT_SUPPLIED; break;
                case 144: message = CommonStrings.GSS_KRB5KRB_AP_WRONG_PRINC; break;
                case 145: message = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_INVALID; break;
                case 146: message = CommonStrings.GSS_KRB5_PRINC_NOMATCH; break;
                case 147: message = CommonStrings.GSS_KRB5_KDCREP_MODIFIED; break;
                case 148: message = CommonStrings.GSS_KRB5_KDCREP_SKEW; break;
                case 149: message = CommonStrings.GSS_KRB5_IN_TKT_REALM_MISMATCH; break;
                case 150: message = CommonStrings.GSS_KRB5_PROG_ETYPE_NOSUPP; break;
                case 151: message = CommonStrings.GSS_KRB5_PROG_KEYTYPE_NOSUPP; break;
                case 152: message = CommonStrings.GSS_KRB5_WRONG_ETYPE; break;
                case 153: message = CommonStrings.GSS_KRB5_PROG_SUMTYPE_NOSUPP; break;
                case 154: message = CommonStrings.GSS_KRB5_REALM_UNKNOWN; break;
                case 155: message = CommonStrings.GSS_KRB5_SERVICE_UNKNOWN; break;
                case 156: message = CommonStrings.GSS_KRB5_KDC_UNREACH; break;
                case 157: message = CommonStrings.GSS_KRB5_NO_LOCALNAME; break;
                case 158: message = CommonStrings.GSS_KRB5_MUTUAL_FAILED; break;
                case 159: message = CommonStrings.GSS_KRB5_RC_TYPE_EXISTS; break;
                case 160: message = CommonStrings.GSS_KRB5_RC_MALLOC; break;
                case 161: message = CommonStrings.GSS_KRB5_RC_TYPE_NOTFOUND; break;
                case 162: message = CommonStrings.GSS_KRB5_RC_UNKNOWN; break;
                case 163: message = CommonStrings.GSS_KRB5_RC_REPLAY; break;
                case 164: message = CommonStrings.GSS_KRB5_RC_IO; break;
                case 165: message = CommonStrings.GSS_KRB5_RC_NOIO; break;
                case 166: message = CommonStrings.GSS_KRB5_RC_PARSE; break;
                case 167: message = CommonStrings.GSS_KRB5_RC_IO_EOF; break;
                case 168: message = CommonStrings.GSS_KRB5_RC_IO_MALLOC; break;
                case 169: message = CommonStrings.GSS_KRB5_RC_IO_PERM; break;
                case 170: message = CommonStrings.GSS_KRB5_RC_IO_IO; break;
                case 171: message = CommonStrings.GSS_KRB5_RC_IO_UNKNOWN; break;
                case 172: message = CommonStrings.GSS_KRB5_RC_IO_SPACE; break;
                case 173: message = CommonStrings.GSS_KRB5_TRANS_CANTOPEN; break;
                case 174: message = CommonStrings.GSS_KRB5_TRANS_BADFORMAT; break;
                case 175: message = CommonStrings.GSS_KRB5_LNAME_CANTOPEN; break;
                case 176: message = CommonStrings.GSS_KRB5_LNAME_NOTRANS; break;
                case 177: message = CommonStrings.GSS_KRB5_LNAME_BADFORMAT; break;
                case 178: message = CommonStrings.GSS_KRB5_CRYPTO_INTERNAL; break;
                case 179: message = CommonStrings.GSS_KRB5_KT_BADNAME; break;
                case 180: message = CommonStrings.GSS_KRB5_KT_UNKNOWN_TYPE; break;
                case 181: message = CommonStrings.GSS_KRB5_KT_NOTFOUND; break;
                case 182: message = CommonStrings.GSS_KRB5_KT_END; break;
                case 183: message = CommonStrings.GSS_KRB5_KT_NOWRITE; break;
                case 184: message = CommonStrings.GSS_KRB5_KT_IOERR; break;
                case 185: message = CommonStrings.GSS_KRB5_NO_TKT_IN_RLM; break;
                case 186: message = CommonStrings.GSS_KRB5DES_BAD_KEYPAR; break;
                case 187: message = CommonStrings.GSS_KRB5DES_WEAK_KEY; break;
                case 188: message = CommonStrings.GSS_KRB5_BAD_ENCTYPE; break;
                case 189: message = CommonStrings.GSS_KRB5_BAD_KEYSIZE; break;
                case 190: message = CommonStrings.GSS_KRB5_BAD_MSIZE; break;
                case 191: message = CommonStrings.GSS_KRB5_CC_TYPE_EXISTS; break;
                case 192: message = CommonStrings.GSS_KRB5_KT_TYPE_EXISTS; break;
                case 193: message = CommonStrings.GSS_KRB5_CC_IO; break;
                case 194: message = CommonStrings.GSS_KRB5_FCC_PERM; break;
                case 195: message = CommonStrings.GSS_KRB5_FCC_NOFILE; break;
                case 196: message = CommonStrings.GSS_KRB5_FCC_INTERNAL; break;
                case 197: message = CommonStrings.GSS_KRB5_CC_WRITE; break;
                case 198: message = CommonStrings.GSS_KRB5_CC_NOMEM; break;
                case 199: message = CommonStrings.GSS_KRB5_CC_FORMAT; break;
                case 200: message = CommonStrings.GSS_KRB5_INVALID_FLAGS; break;
                case 201: message = CommonStrings.GSS_KRB5_NO_2ND_TKT; break;
                case 202: message = CommonStrings.GSS_KRB5_NOCREDS_SUPPLIED; break;
                case 203: message = CommonStrings.GSS_KRB5_SENDAUTH_BADAUTHVERS; break;
                case 204: message = CommonStrings.GSS_KRB5_SENDAUTH_BADAPPLVERS; break;
                case 205: message = CommonStrings.GSS_KRB5_SENDAUTH_BADRESPONSE; break;
                case 206: message = CommonStrings.GSS_KRB5_SENDAUTH_REJECTED; break;
                case 207: message = CommonStrings.GSS_KRB5_PREAUTH_BAD_TYPE; break;
                case 208: message = CommonStrings.GSS_KRB5_PREAUTH_NO_KEY; break;
                case 209: message = CommonStrings.GSS_KRB5_PREAUTH_FAILED; break;
                case 210: message = CommonStrings.GSS_KRB5_RCACHE_BADVNO; break;
                case 211: message = CommonStrings.GSS_KRB5_CCACHE_BADVNO; break;
                case 212: message = CommonStrings.GSS_KRB5_KEYTAB_BADVNO; break;
                case 213: message = CommonStrings.GSS_KRB5_PROG_ATYPE_NOSUPP; break;
                case 214: message = CommonStrings.GSS_KRB5_RC_REQUIRED; break;
                case 215: message = CommonStrings.GSS_KRB5_ERR_BAD_HOSTNAME; break;
                case 216: message = CommonStrings.GSS_KRB5_ERR_HOST_REALM_UNKNOWN; break;
                case 217: message = CommonStrings.GSS_KRB5_SNAME_UNSUPP_NAMETYPE; break;
                case 218: message = CommonStrings.GSS_KRB5KRB_AP_ERR_V4_REPLY; break;
                case 219: message = CommonStrings.GSS_KRB5_REALM_CANT_RESOLVE; break;
                case 220: message = CommonStrings.GSS_KRB5_TKT_NOT_FORWARDABLE; break;
                case 221: message = CommonStrings.GSS_KRB5_FWD_BAD_PRINCIPAL; break;
                case 222: message = CommonStrings.GSS_KRB5_GET_IN_TKT_LOOP; break;
                case 223: message = CommonStrings.GSS_KRB5_CONFIG_NODEFREALM; break;
                case 224: message = CommonStrings.GSS_KRB5_SAM_UNSUPPORTED; break;
                case 225: message = CommonStrings.GSS_KRB5_KT_NAME_TOOLONG; break;
                case 226: message = CommonStrings.GSS_KRB5_KT_KVNONOTFOUND; break;
                case 227: message = CommonStrings.GSS_KRB5_APPL_EXPIRED; break;
                case 228: message = CommonStrings.GSS_KRB5_LIB_EXPIRED; break;
                case 229: message = CommonStrings.GSS_KRB5_CHPW_PWDNULL; break;
                case 230: message = CommonStrings.GSS_KRB5_CHPW_FAIL; break;
                case 231: message = CommonStrings.GSS_KRB5_KT_FORMAT; break;
                case 232: message = CommonStrings.GSS_KRB5_NOPERM_ETYPE; break;
                case 233: message = CommonStrings.GSS_KRB5_CONFIG_ETYPE_NOSUPP; break;
                case 234: message = CommonStrings.GSS_KRB5_OBSOLETE_FN; break;
                case 235: message = CommonStrings.GSS_KRB5_EAI_FAIL; break;
                case 236: message = CommonStrings.GSS_KRB5_EAI_NODATA; break;
                case 237: message = CommonStrings.GSS_KRB5_EAI_NONAME; break;
                case 238: message = CommonStrings.GSS_KRB5_EAI_SERVICE; break;
                case 239: message = CommonStrings.GSS_KRB5_ERR_NUMERIC_REALM; break;
            }
            // An empty result together with an empty major text makes MapExceptionData return, so
            // the caller rethrows the original exception.
            return message;
        }
    }
}
