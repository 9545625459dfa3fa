/*
 * Wraps one GSS security context handle, created by CommonSSPIWrapper and kept in a single field
 * from construction until Dispose. The constructor sets up the context from a client name and a
 * service principal name, GetSecurityToken passes tokens through that same handle, and Dispose
 * closes it, so a caller constructs, exchanges tokens, then disposes. Each wrapper call catches
 * InvalidOperationException and sends it to ProcessErrorCodes. That method reads GSS major and
 * minor status codes from the exception's Data, maps them to CommonStrings messages, and throws a
 * GSS-specific error when either code maps. When neither maps, control returns and the original
 * exception is rethrown unchanged.
 */
namespace MiviTra.Common {
  using System;
  using JalroNia.Common;

  internal sealed class CommonGssSecurityContext : System.IDisposable {
    /// <summary>
    /// These values are compared with the routine-error number that GssRoutineError extracts, not
    /// with raw major status words. Each constant's value is the number left after masking and
    /// shifting, so the cases in MapMajorCodeToMessage can use them directly.
    /// </summary>
    private const int GSS_S_BAD_MECH = 1;

    private const int GSS_S_BAD_NAME = 2;

    private const int GSS_S_BAD_NAMETYPE = 3;

    private const int GSS_S_BAD_BINDINGS = 4;

    private const int GSS_S_BAD_STATUS = 5;

    private const int GSS_S_BAD_SIG = 6;

    private const int GSS_S_NO_CRED = 7;

    private const int GSS_S_NO_CONTEXT = 8;

    private const int GSS_S_DEFECTIVE_TOKEN = 9;

    private const int GSS_S_DEFECTIVE_CREDENTIAL = 10;

    private const int GSS_S_CREDENTIALS_EXPIRED = 11;

    private const int GSS_S_CONTEXT_EXPIRED = 12;

    private const int GSS_S_FAILURE = 13;

    private const int GSS_S_BAD_QOP = 14;

    private const int GSS_S_UNAUTHORIZED = 15;

    private const int GSS_S_UNAVAILABLE = 16;

    private const int GSS_S_DUPLICATE_ELEMENT = 17;

    private const int GSS_S_NAME_NOT_MN = 18;

    /// <summary>
    /// Opaque handle returned by GssInitialize and passed back to every later wrapper call. It
    /// stays null only if initialization never assigned it, which Dispose checks before closing.
    /// </summary>
    private object m_gssInstance;

    /// <summary>
    /// If GssInitialize throws, the field is never assigned and the constructor itself throws, so
    /// the caller never receives an instance to use or dispose.
    /// </summary>
    internal CommonGssSecurityContext(string gssClientName, string servicePrincipalName) {
      try {
        m_gssInstance = CommonSSPIWrapper.GssInitialize(gssClientName, servicePrincipalName);
      }
      catch (InvalidOperationException ex) {
        // ProcessErrorCodes either throws its own translated error or returns, and the bare throw
        // after it then rethrows the original exception with its stack trace intact.
        ProcessErrorCodes(ex);
        throw;
      }
    }

    /// <summary>
    /// Hands the given token and the stored handle to the wrapper and returns whatever token it
    /// produces. The handle must come from a successful constructor call, and failures are
    /// translated the same way as in the constructor.
    /// </summary>
    internal byte[] GetSecurityToken(byte[] securityToken) {
      try {
        return CommonSSPIWrapper.GssGetSecurityToken(m_gssInstance, securityToken);
      }
      catch (InvalidOperationException ex) {
        ProcessErrorCodes(ex);
        throw;
      }
    }

    /// <summary>
    /// Closes the handle through the wrapper. A close failure goes through the same translation and
    /// rethrow path, so Dispose can throw.
    /// </summary>
    public void Dispose() {
      // The handle can be null when no context was ever created, and then there is nothing to
      // close.
      if (m_gssInstance != null) {
        try {
          CommonSSPIWrapper.GssClose(m_gssInstance);
        }
        catch (InvalidOperationException ex) {
          ProcessErrorCodes(ex);
          throw;
        }
      }
    }

    /// <summary>
    /// Extracts the routine-error field from a major status word. For example, 0x00070000 masked
    /// with 0x00FF0000 stays 0x00070000, and shifting right by 16 (the value of GSS_S_UNAVAILABLE)
    /// gives 7, which matches GSS_S_NO_CRED. Bits outside the mask do not affect the result.
    /// </summary>
    static private int GssRoutineError(uint majorStatus) {
      uint routineErrorMask = 0x00FF0000; // INFO: From gssapi.h GSS_ROUTINE_ERROR
      // The mask keeps only bits 16 to 23, so the value cast to int is at most 0x00FF0000. The
      // shift result is therefore always between 0 and 255, and never negative.
      int routineError = (int)(majorStatus & routineErrorMask) >>
                         GSS_S_UNAVAILABLE; // INFO: GSS_C_ROUTINE_ERROR_OFFSET is 16 - shift to start of routine error
      return routineError;
    }

    /// <summary>
    /// Reads the status codes that the wrapper stores in the exception's Data dictionary and turns
    /// them into readable text. Codes that are missing or unknown map to empty strings. This method
    /// throws only when at least one code produced text; otherwise it returns and leaves the
    /// rethrow to the caller.
    /// </summary>
    static private void ProcessErrorCodes(InvalidOperationException exception) {
      string majorCodeErrorMessage = string.Empty;
      // A missing key yields null and skips the mapping. A present value is unboxed straight to
      // uint, so it must be stored as a boxed uint, or the cast itself throws
      // InvalidCastException.
      object majorCodeObject = exception.Data["JalroNia.GssMajorStatus"];
      if (majorCodeObject != null) {
        uint majorCode = (uint)majorCodeObject;
        majorCodeErrorMessage = MapMajorCodeToMessage(majorCode);
      }

      string minorCodeErrorMessage = string.Empty;
      object minorCodeObject = exception.Data["JalroNia.GssMinorStatus"];
      if (minorCodeObject != null) {
        uint minorCode = (uint)minorCodeObject;
        minorCodeErrorMessage = MapMinorCodeToMessage(minorCode);
      }

      // The check compares against the empty string, because both mappers return string.Empty for
      // any code they do not recognise. Known codes therefore replace the exception, while
      // unrecognised codes keep the original one.
      if (majorCodeErrorMessage != string.Empty || minorCodeErrorMessage != string.Empty) {
        // The message is the major text, a space, then the minor text. If only one code mapped,
        // the message has a leading or trailing space. The original exception is passed along with
        // the new message.
        throw CEM.CreateGssError(majorCodeErrorMessage + " " + minorCodeErrorMessage, exception);
      }
    }

    /// <summary>
    /// Maps a full major status word to a message by its routine-error number alone. Numbers 1 to
    /// 18 each have a case. A value of 0, or any value from 19 to 255, matches no case and leaves
    /// the result empty.
    /// </summary>
    static private string MapMajorCodeToMessage(uint majorStatus) {
      string majorError = string.Empty;
      // For example, a major status of 0x000D0000 reduces to 13 and selects the GSS_S_FAILURE
      // message. Calling-error and supplementary bits in the same word make no difference to which
      // case is chosen.
      switch (GssRoutineError(majorStatus)) {
        case GSS_S_BAD_MECH: {
            majorError = CommonStrings.UT_GSS_BAD_MECH;
            break;
          }
        case GSS_S_BAD_NAME: {
            majorError = CommonStrings.UT_GSS_BAD_NAME;
            break;
          }
        case GSS_S_BAD_NAMETYPE: {
            majorError = CommonStrings.UT_GSS_BAD_NAMETYPE;
            break;
          }
        case GSS_S_BAD_BINDINGS: {
            majorError = CommonStrings.UT_GSS_BAD_BINDINGS;
            break;
          }
        case GSS_S_BAD_STATUS: {
            majorError = CommonStrings.UT_GSS_BAD_STATUS;
            break;
          }
        case GSS_S_BAD_SIG: {
            majorError = CommonStrings.UT_GSS_BAD_SIG;
            break;
          }
        case GSS_S_NO_CRED: {
            majorError = CommonStrings.UT_GSS_NO_CRED;
            break;
          }
        case GSS_S_NO_CONTEXT: {
            majorError = CommonStrings.UT_GSS_NO_CONTEXT;
            break;
          }
        case GSS_S_DEFECTIVE_TOKEN: {
            majorError = CommonStrings.UT_GSS_DEFECTIVE_TOKEN;
            break;
          }
        case GSS_S_DEFECTIVE_CREDENTIAL: {
            majorError = CommonStrings.UT_GSS_DEFECTIVE_CREDENTIAL;
            break;
          }
        case GSS_S_CREDENTIALS_EXPIRED: {
            majorError = CommonStrings.UT_GSS_CREDENTIALS_EXPIRED;
            break;
          }
        case GSS_S_CONTEXT_EXPIRED: {
            majorError = CommonStrings.UT_GSS_CONTEXT_EXPIRED;
            break;
          }
        case GSS_S_BAD_QOP: {
            majorError = CommonStrings.UT_GSS_BAD_QOP;
            break;
          }
        case GSS_S_UNAUTHORIZED: {
            majorError = CommonStrings.UT_GSS_UNAUTHORIZED;
            break;
          }
        case GSS_S_UNAVAILABLE: {
            majorError = CommonStrings.UT_GSS_UNAVAILABLE;
            break;
          }
        case GSS_S_DUPLICATE_ELEMENT: {
            majorError = CommonStrings.UT_GSS_DUPLICATE_ELEMENT;
            break;
          }
        case GSS_S_NAME_NOT_MN: {
            majorError = CommonStrings.UT_GSS_NAME_NOT_MN;
            break;
          }
      }

      // The result is empty when the routine-error number matched no case, and ProcessErrorCodes
      // treats that as "no major text".
      return majorError;
    }

    /// <summary>
    /// Maps a minor status code to a message by its offset above a fixed base value. Only certain
    /// offsets have messages: 1 to 26, 31 to 52, 60, 61, and 128 to 239.
    /// </summary>
    static private string MapMinorCodeToMessage(uint minorCode) {
      // The subtraction is done in uint arithmetic. In C#'s default unchecked context, a minor
      // code below the base wraps around to a very large value that matches no case, so it yields
      // an empty message rather than an error.
      uint mappedMinorCode = minorCode - 2529638912u;
      string minorCodeErrorMessage = string.Empty;
      uint switchValue = mappedMinorCode;
      switch (switchValue) {
        // For example, a minor code equal to the base plus 6 gives an offset of 6 and selects
        // GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN. A code equal to the base itself gives 0, which has
        // no case.
        case 1:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_NAME_EXP;
          break;
        case 2:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_EXP;
          break;
        case 3:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_BAD_PVNO;
          break;
        case 4:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO;
          break;
        case 5:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO;
          break;
        case 6:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN;
          break;
        case 7:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN;
          break;
        case 8:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE;
          break;
        case 9:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_NULL_KEY;
          break;
        case 10:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_CANNOT_POSTDATE;
          break;
        case 11:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_NEVER_VALID;
          break;
        case 12:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_POLICY;
          break;
        case 13:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_BADOPTION;
          break;
        case 14:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_ETYPE_NOSUPP;
          break;
        case 15:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP;
          break;
        case 16:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP;
          break;
        case 17:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_TRTYPE_NOSUPP;
          break;
        case 18:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_REVOKED;
          break;
        case 19:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_REVOKED;
          break;
        case 20:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_TGT_REVOKED;
          break;
        case 21:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_CLIENT_NOTYET;
          break;
        case 22:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_SERVICE_NOTYET;
          break;
        case 23:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_KEY_EXP;
          break;
        case 24:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_FAILED;
          break;
        case 25:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_REQUIRED;
          break;
        case 26:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KDC_ERR_SERVER_NOMATCH;
          break;
        // Offsets 27 to 30 have no case, so minor codes in that gap produce an empty message.
        case 31:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY;
          break;
        case 32:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_EXPIRED;
          break;
        case 33:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_NYV;
          break;
        case 34:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_REPEAT;
          break;
        case 35:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_NOT_US;
          break;
        case 36:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADMATCH;
          break;
        case 37:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_SKEW;
          break;
        case 38:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADADDR;
          break;
        case 39:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADVERSION;
          break;
        case 40:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_MSG_TYPE;
          break;
        case 41:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_MODIFIED;
          break;
        case 42:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADORDER;
          break;
        case 43:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_ILL_CR_TKT;
          break;
        case 44:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADKEYVER;
          break;
        case 45:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_NOKEY;
          break;
        case 46:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_MUT_FAIL;
          break;
        case 47:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADDIRECTION;
          break;
        case 48:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_METHOD;
          break;
        case 49:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_BADSEQ;
          break;
        case 50:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_INAPP_CKSUM;
          break;
        case 51:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED;
          break;
        case 52:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG;
          break;
        // Offsets 53 to 59 have no case and fall through to the empty result.
        case 60:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_ERR_GENERIC;
          break;
        case 61:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_ERR_FIELD_TOOLONG;
          break;
        // Offsets 62 to 127 have no case. From here the cases run without gaps up to 239.
        case 128:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_ERR_RCSID;
          break;
        case 129:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LIBOS_BADLOCKFLAG;
          break;
        case 130:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LIBOS_CANTREADPWD;
          break;
        case 131:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LIBOS_BADPWDMATCH;
          break;
        case 132:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LIBOS_PWDINTR;
          break;
        case 133:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PARSE_ILLCHAR;
          break;
        case 134:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PARSE_MALFORMED;
          break;
        case 135:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CONFIG_CANTOPEN;
          break;
        case 136:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CONFIG_BADFORMAT;
          break;
        case 137:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CONFIG_NOTENUFSPACE;
          break;
        case 138:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_BADMSGTYPE;
          break;
        case 139:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_BADNAME;
          break;
        case 140:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_UNKNOWN_TYPE;
          break;
        case 141:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_NOTFOUND;
          break;
        case 142:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_END;
          break;
        case 143:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NO_TKT_SUPPLIED;
          break;
        case 144:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_WRONG_PRINC;
          break;
        case 145:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_INVALID;
          break;
        case 146:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PRINC_NOMATCH;
          break;
        case 147:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KDCREP_MODIFIED;
          break;
        case 148:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KDCREP_SKEW;
          break;
        case 149:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_IN_TKT_REALM_MISMATCH;
          break;
        case 150:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PROG_ETYPE_NOSUPP;
          break;
        case 151:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PROG_KEYTYPE_NOSUPP;
          break;
        case 152:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_WRONG_ETYPE;
          break;
        case 153:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PROG_SUMTYPE_NOSUPP;
          break;
        case 154:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_REALM_UNKNOWN;
          break;
        case 155:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SERVICE_UNKNOWN;
          break;
        case 156:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KDC_UNREACH;
          break;
        case 157:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NO_LOCALNAME;
          break;
        case 158:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_MUTUAL_FAILED;
          break;
        case 159:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_TYPE_EXISTS;
          break;
        case 160:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_MALLOC;
          break;
        case 161:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_TYPE_NOTFOUND;
          break;
        case 162:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_UNKNOWN;
          break;
        case 163:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_REPLAY;
          break;
        case 164:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO;
          break;
        case 165:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_NOIO;
          break;
        case 166:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_PARSE;
          break;
        case 167:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_EOF;
          break;
        case 168:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_MALLOC;
          break;
        case 169:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_PERM;
          break;
        case 170:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_IO;
          break;
        case 171:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_UNKNOWN;
          break;
        case 172:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_IO_SPACE;
          break;
        case 173:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_TRANS_CANTOPEN;
          break;
        case 174:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_TRANS_BADFORMAT;
          break;
        case 175:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LNAME_CANTOPEN;
          break;
        case 176:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LNAME_NOTRANS;
          break;
        case 177:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LNAME_BADFORMAT;
          break;
        case 178:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CRYPTO_INTERNAL;
          break;
        case 179:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_BADNAME;
          break;
        case 180:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_UNKNOWN_TYPE;
          break;
        case 181:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_NOTFOUND;
          break;
        case 182:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_END;
          break;
        case 183:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_NOWRITE;
          break;
        case 184:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_IOERR;
          break;
        case 185:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NO_TKT_IN_RLM;
          break;
        case 186:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5DES_BAD_KEYPAR;
          break;
        case 187:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5DES_WEAK_KEY;
          break;
        case 188:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_BAD_ENCTYPE;
          break;
        case 189:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_BAD_KEYSIZE;
          break;
        case 190:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_BAD_MSIZE;
          break;
        case 191:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_TYPE_EXISTS;
          break;
        case 192:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_TYPE_EXISTS;
          break;
        case 193:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_IO;
          break;
        case 194:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_FCC_PERM;
          break;
        case 195:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_FCC_NOFILE;
          break;
        case 196:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_FCC_INTERNAL;
          break;
        case 197:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_WRITE;
          break;
        case 198:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_NOMEM;
          break;
        case 199:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CC_FORMAT;
          break;
        case 200:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_INVALID_FLAGS;
          break;
        case 201:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NO_2ND_TKT;
          break;
        case 202:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NOCREDS_SUPPLIED;
          break;
        case 203:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SENDAUTH_BADAUTHVERS;
          break;
        case 204:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SENDAUTH_BADAPPLVERS;
          break;
        case 205:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SENDAUTH_BADRESPONSE;
          break;
        case 206:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SENDAUTH_REJECTED;
          break;
        case 207:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PREAUTH_BAD_TYPE;
          break;
        case 208:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PREAUTH_NO_KEY;
          break;
        case 209:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PREAUTH_FAILED;
          break;
        case 210:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RCACHE_BADVNO;
          break;
        case 211:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CCACHE_BADVNO;
          break;
        case 212:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KEYTAB_BADVNO;
          break;
        case 213:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_PROG_ATYPE_NOSUPP;
          break;
        case 214:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_RC_REQUIRED;
          break;
        case 215:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_ERR_BAD_HOSTNAME;
          break;
        case 216:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_ERR_HOST_REALM_UNKNOWN;
          break;
        case 217:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SNAME_UNSUPP_NAMETYPE;
          break;
        case 218:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5KRB_AP_ERR_V4_REPLY;
          break;
        case 219:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_REALM_CANT_RESOLVE;
          break;
        case 220:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_TKT_NOT_FORWARDABLE;
          break;
        case 221:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_FWD_BAD_PRINCIPAL;
          break;
        case 222:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_GET_IN_TKT_LOOP;
          break;
        case 223:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CONFIG_NODEFREALM;
          break;
        case 224:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_SAM_UNSUPPORTED;
          break;
        case 225:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_NAME_TOOLONG;
          break;
        case 226:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_KVNONOTFOUND;
          break;
        case 227:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_APPL_EXPIRED;
          break;
        case 228:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_LIB_EXPIRED;
          break;
        case 229:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CHPW_PWDNULL;
          break;
        case 230:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CHPW_FAIL;
          break;
        case 231:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_KT_FORMAT;
          break;
        case 232:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_NOPERM_ETYPE;
          break;
        case 233:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_CONFIG_ETYPE_NOSUPP;
          break;
        case 234:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_OBSOLETE_FN;
          break;
        case 235:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_EAI_FAIL;
          break;
        case 236:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_EAI_NODATA;
          break;
        case 237:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_EAI_NONAME;
          break;
        case 238:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_EAI_SERVICE;
          break;
        case 239:
          minorCodeErrorMessage = CommonStrings.GSS_KRB5_ERR_NUMERIC_REALM;
          break;
      }

      // The result is empty for any offset without a case, including every offset above 239 and
      // any wrapped value. ProcessErrorCodes reads that as "no minor text".
      return minorCodeErrorMessage;
    }
  }
}
