/*
 * Wraps a security-services object obtained from SecurityServiceLoader: the constructor creates
 * it, Transform passes a client token through it, and Dispose closes it. Each of the three calls
 * catches InvalidOperationException and hands it to ThrowGssError. That method reads a major and a
 * minor status code from the exception's Data, maps each to a localized string, and throws a new
 * error that wraps the original when either string is found. When neither code maps, ThrowGssError
 * returns and the caller rethrows the original exception unchanged. Major codes are reduced to a
 * byte taken from bits 16–23, and minor codes are offset from a fixed base into a table running
 * from 1 to 239.
 */
using System;

namespace Database.Common {
    internal sealed class GssContext : IDisposable {
        /// <summary>
        /// These values equal the case labels in GetMajorStatusMessage, which switches on the
        /// literal numbers rather than on these names.
        /// </summary>
        private const int GssBadMech = 1;

        private const int GssBadName = 2;

        private const int GssBadNameType = 3;

        private const int GssBadBindings = 4;

        private const int GssBadStatus = 5;

        private const int GssBadSig = 6;

        private const int GssNoCred = 7;

        private const int GssNoContext = 8;

        private const int GssDefectiveToken = 9;

        private const int GssDefectiveCredential = 10;

        private const int GssCredentialsExpired = 11;

        private const int GssContextExpired = 12;

        private const int GssFailure = 13;

        private const int GssBadQop = 14;

        private const int GssUnauthorized = 15;

        private const int GssUnavailable = 16;

        private const int GssDuplicateElement = 17;

        private const int GssNameNotMn = 18;

        /// <summary>
        /// Held as object and only ever passed back to SecurityServiceLoader, so this class never
        /// depends on its concrete type.
        /// </summary>
        private object gssServices;

        /// <summary>
        /// If creation fails, the exception leaves the constructor, so no instance exists and
        /// Dispose is never reached for it.
        /// </summary>
        internal GssContext(string serverPrincipalName, string domainName) {
            try {
                this.gssServices = SecurityServiceLoader.CreateGssServices(serverPrincipalName, domainName);
            } catch (InvalidOperationException ex) {
                // ThrowGssError either throws a mapped error itself or returns; the bare throw
                // then rethrows the original exception with its stack trace intact.
                ThrowGssError(ex);
                throw;
            }
        }

        /// <summary>
        /// The returned token comes straight from the loader; failures are mapped the same way as
        /// in the constructor.
        /// </summary>
        internal byte[] Transform(byte[] clientToken) {
            try {
                return SecurityServiceLoader.GetGssSecurityToken(this.gssServices, clientToken);
            } catch (InvalidOperationException ex) {
                ThrowGssError(ex);
                throw;
            }
        }

        /// <summary>
        /// Nothing is closed when the loader returned null. Exceptions from CloseGss leave Dispose
        /// after the same status mapping.
        /// </summary>
        public void Dispose() {
            if (this.gssServices != null) {
                try {
                    SecurityServiceLoader.CloseGss(this.gssServices);
                } catch (InvalidOperationException ex) {
                    ThrowGssError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Keeps bits 16–23 (the mask is 0xFF0000) and shifts them down, giving 0–255. Example:
        /// 0x00070000 gives 7; 0x01070005 also gives 7, because bits outside the mask are dropped.
        /// The masked value never exceeds 0x00FF0000, so the cast to int stays positive before the
        /// shift.
        /// </summary>
        private static int GetRoutineError(uint majorStatus) {
            uint num = majorStatus & 16711680u;
            int result = (int)num >> 16;
            return result;
        }

        /// <summary>
        /// Either throws a new exception or returns normally, and each caller relies on that. An
        /// empty string means no message, so a code that maps to nothing counts the same as an
        /// absent code.
        /// </summary>
        private static void ThrowGssError(InvalidOperationException exception) {
            string text = string.Empty;
            object obj = exception.Data["JalroNia.GssMajorStatus"];
            if (obj != null) {
                // Unboxing needs the stored value to be exactly uint; any other boxed type throws
                // InvalidCastException here, which then leaves the catch block in place of the
                // original exception.
                uint num = (uint)obj;
                text = GetMajorStatusMessage(num);
            }
            string text2 = string.Empty;
            object obj2 = exception.Data["JalroNia.GssMinorStatus"];
            if (obj2 != null) {
                uint num2 = (uint)obj2;
                text2 = GetMinorStatusMessage(num2);
            }
            // Both parts are always joined with one space, so a single found message carries a
            // leading or trailing space. Example: major text only gives "text " followed by
            // nothing. The original exception becomes the inner exception.
            if (text != string.Empty || text2 != string.Empty) {
                throw ExceptionFactory.CreateGssError(text + " " + text2, exception);
            }
        }

        /// <summary>
        /// Values 1–12 and 14–18 each map to one string. Zero, 13 and 19–255 match no case and
        /// return the empty string. Example: 0x00120000 (1179648) gives 18 and GSS name-not-MN
        /// text, while 0x00130000 gives 19 and an empty result.
        /// </summary>
        private static string GetMajorStatusMessage(uint majorStatus) {
            string text = string.Empty;
            switch (GetRoutineError(majorStatus)) {
                // Example: majorStatus 0x00010000 (65536) reduces to 1 and selects
                // UT_GSS_BAD_MECH.
                case 1:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_MECH;
                    break;
                case 2:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_NAME;
                    break;
                case 3:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_NAMETYPE;
                    break;
                case 4:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_BINDINGS;
                    break;
                case 5:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_STATUS;
                    break;
                case 6:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_SIG;
                    break;
                // Example: 0x00070000 (458752) reduces to 7 and selects UT_GSS_NO_CRED.
                case 7:
                    text = JalroNia.Common.CommonStrings.UT_GSS_NO_CRED;
                    break;
                case 8:
                    text = JalroNia.Common.CommonStrings.UT_GSS_NO_CONTEXT;
                    break;
                case 9:
                    text = JalroNia.Common.CommonStrings.UT_GSS_DEFECTIVE_TOKEN;
                    break;
                case 10:
                    text = JalroNia.Common.CommonStrings.UT_GSS_DEFECTIVE_CREDENTIAL;
                    break;
                case 11:
                    text = JalroNia.Common.CommonStrings.UT_GSS_CREDENTIALS_EXPIRED;
                    break;
                // After 12 the labels jump to 14: 13 has no case here, so a routine error of 13
                // produces empty major text, and the thrown message then depends only on the minor
                // code.
                case 12:
                    text = JalroNia.Common.CommonStrings.UT_GSS_CONTEXT_EXPIRED;
                    break;
                // Example: 0x000E0000 (917504) reduces to 14 and selects UT_GSS_BAD_QOP.
                case 14:
                    text = JalroNia.Common.CommonStrings.UT_GSS_BAD_QOP;
                    break;
                case 15:
                    text = JalroNia.Common.CommonStrings.UT_GSS_UNAUTHORIZED;
                    break;
                case 16:
                    text = JalroNia.Common.CommonStrings.UT_GSS_UNAVAILABLE;
                    break;
                case 17:
                    text = JalroNia.Common.CommonStrings.UT_GSS_DUPLICATE_ELEMENT;
                    break;
                // Highest mapped major value; anything from 19 up leaves the text empty.
                case 18:
                    text = JalroNia.Common.CommonStrings.UT_GSS_NAME_NOT_MN;
                    break;
            }
            return text;
        }

        /// <summary>
        /// Subtracts a fixed base in unsigned arithmetic, so a minorStatus below the base wraps to
        /// a large number and fails the 239 range test. Example: minorStatus 0 gives 4294967296 −
        /// 2529638912 = 1765328384, which returns the empty string. Mapped offsets are 1–26, 31–52,
        /// 60–61 and 128–239; every other offset returns empty.
        /// </summary>
        private static string GetMinorStatusMessage(uint minorStatus) {
            uint num = minorStatus - 2529638912u;
            string result = string.Empty;
            // The copy is used only for the upper-bound test; the switches read num.
            uint num2 = num;
            // One unsigned comparison rejects both offsets above 239 and every minorStatus below
            // the base, thanks to the wraparound.
            if (num2 <= 239u) {
                // Every matched case returns at once, so a value found here never reaches the
                // nested switches in the default branches.
                switch (num) {
                    // First block, offsets 1–26, all strings with the GSS_KRB5KDC_ERR prefix.
                    // Example: minorStatus 2529638913 gives offset 1 and GSS_KRB5KDC_ERR_NAME_EXP.
                    // Offset 0, meaning minorStatus equal to the base, has no case and ends with
                    // the empty string.
                    case 1u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_NAME_EXP;
                        return result;
                    case 2u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_SERVICE_EXP;
                        return result;
                    case 3u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_BAD_PVNO;
                        return result;
                    case 4u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO;
                        return result;
                    case 5u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO;
                        return result;
                    case 6u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN;
                        return result;
                    case 7u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN;
                        return result;
                    // Example: minorStatus 2529638920 gives offset 8 and
                    // GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE.
                    case 8u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE;
                        return result;
                    case 9u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_NULL_KEY;
                        return result;
                    case 10u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_CANNOT_POSTDATE;
                        return result;
                    case 11u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_NEVER_VALID;
                        return result;
                    case 12u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_POLICY;
                        return result;
                    case 13u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_BADOPTION;
                        return result;
                    case 14u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_ETYPE_NOSUPP;
                        return result;
                    // Example: minorStatus 2529638927 gives offset 15 and
                    // GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP.
                    case 15u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP;
                        return result;
                    case 16u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP;
                        return result;
                    case 17u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_TRTYPE_NOSUPP;
                        return result;
                    case 18u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_CLIENT_REVOKED;
                        return result;
                    case 19u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_SERVICE_REVOKED;
                        return result;
                    case 20u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_TGT_REVOKED;
                        return result;
                    case 21u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_CLIENT_NOTYET;
                        return result;
                    case 22u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_SERVICE_NOTYET;
                        return result;
                    case 23u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_KEY_EXP;
                        return result;
                    // Example: minorStatus 2529638936 gives offset 24 and
                    // GSS_KRB5KDC_ERR_PREAUTH_FAILED.
                    case 24u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_FAILED;
                        return result;
                    case 25u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_PREAUTH_REQUIRED;
                        return result;
                    // Last value of the first block; offset 26 comes from minorStatus 2529638938.
                    case 26u:
                        result = JalroNia.Common.CommonStrings.GSS_KRB5KDC_ERR_SERVER_NOMATCH;
                        return result;
                    // Offsets 0 and 27 and above that are still within 239 arrive here and are
                    // tried against the next block in turn. Example: minorStatus 2529638939 gives
                    // offset 27, which matches no later switch either and returns empty.
                    default:
                        // Second block, offsets 31–52, mostly GSS_KRB5KRB_AP_ERR strings; 51 and
                        // 52 use GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED and
                        // GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG. Offsets 27–30 have no case in any
                        // switch.
                        switch (num) {
                            // Example: minorStatus 2529638943 gives offset 31 and
                            // GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY.
                            case 31u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY;
                                return result;
                            case 32u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_EXPIRED;
                                return result;
                            case 33u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_NYV;
                                return result;
                            case 34u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_REPEAT;
                                return result;
                            case 35u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_NOT_US;
                                return result;
                            case 36u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADMATCH;
                                return result;
                            // Example: minorStatus 2529638949 gives offset 37 and
                            // GSS_KRB5KRB_AP_ERR_SKEW.
                            case 37u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_SKEW;
                                return result;
                            case 38u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADADDR;
                                return result;
                            case 39u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADVERSION;
                                return result;
                            case 40u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_MSG_TYPE;
                                return result;
                            case 41u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_MODIFIED;
                                return result;
                            case 42u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADORDER;
                                return result;
                            case 43u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_ILL_CR_TKT;
                                return result;
                            // Example: minorStatus 2529638956 gives offset 44 and
                            // GSS_KRB5KRB_AP_ERR_BADKEYVER.
                            case 44u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADKEYVER;
                                return result;
                            case 45u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_NOKEY;
                                return result;
                            case 46u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_MUT_FAIL;
                                return result;
                            case 47u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADDIRECTION;
                                return result;
                            case 48u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_METHOD;
                                return result;
                            case 49u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_BADSEQ;
                                return result;
                            case 50u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_INAPP_CKSUM;
                                return result;
                            case 51u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED;
                                return result;
                            // Last value of the second block; minorStatus 2529638964 gives offset
                            // 52.
                            case 52u:
                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG;
                                return result;
                            // Offsets 53–59 and 62–127 fall through this branch and the next
                            // without a match, ending at the breaks below with an empty result.
                            default:
                                // Third block holds only offsets 60 and 61.
                                switch (num) {
                                    // Example: minorStatus 2529638972 gives offset 60 and
                                    // GSS_KRB5KRB_ERR_GENERIC.
                                    case 60u:
                                        result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_ERR_GENERIC;
                                        return result;
                                    case 61u:
                                        result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_ERR_FIELD_TOOLONG;
                                        return result;
                                    // Only offsets 0, 27–30, 53–59 and 62–239 can reach this
                                    // branch.
                                    default:
                                        // Fourth block, offsets 128–239, each with its own case
                                        // and no gaps, so every offset accepted by the range guard
                                        // at or above 128 yields a string. Offsets 62–127 match
                                        // nothing here and leave the result empty.
                                        switch (num) {
                                            // Example: minorStatus 2529639040 gives offset 128 and
                                            // GSS_KRB5_ERR_RCSID.
                                            case 128u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_ERR_RCSID;
                                                return result;
                                            case 129u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LIBOS_BADLOCKFLAG;
                                                return result;
                                            case 130u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LIBOS_CANTREADPWD;
                                                return result;
                                            case 131u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LIBOS_BADPWDMATCH;
                                                return result;
                                            case 132u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LIBOS_PWDINTR;
                                                return result;
                                            case 133u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PARSE_ILLCHAR;
                                                return result;
                                            case 134u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PARSE_MALFORMED;
                                                return result;
                                            // Offsets 135–137 select the GSS_KRB5_CONFIG strings;
                                            // offsets 139–142 select GSS_KRB5_CC strings.
                                            case 135u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CONFIG_CANTOPEN;
                                                return result;
                                            case 136u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CONFIG_BADFORMAT;
                                                return result;
                                            case 137u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CONFIG_NOTENUFSPACE;
                                                return result;
                                            case 138u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_BADMSGTYPE;
                                                return result;
                                            case 139u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_BADNAME;
                                                return result;
                                            case 140u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_UNKNOWN_TYPE;
                                                return result;
                                            case 141u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_NOTFOUND;
                                                return result;
                                            case 142u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_END;
                                                return result;
                                            case 143u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NO_TKT_SUPPLIED;
                                                return result;
                                            // Offsets 144 and 145 use the GSS_KRB5KRB_AP prefix
                                            // even though they lie in the fourth block; the lookup
                                            // depends only on the offset, not on the prefix.
                                            case 144u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_WRONG_PRINC;
                                                return result;
                                            case 145u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_TKT_INVALID;
                                                return result;
                                            case 146u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PRINC_NOMATCH;
                                                return result;
                                            case 147u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KDCREP_MODIFIED;
                                                return result;
                                            case 148u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KDCREP_SKEW;
                                                return result;
                                            case 149u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_IN_TKT_REALM_MISMATCH;
                                                return result;
                                            case 150u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PROG_ETYPE_NOSUPP;
                                                return result;
                                            case 151u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PROG_KEYTYPE_NOSUPP;
                                                return result;
                                            case 152u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_WRONG_ETYPE;
                                                return result;
                                            case 153u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PROG_SUMTYPE_NOSUPP;
                                                return result;
                                            case 154u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_REALM_UNKNOWN;
                                                return result;
                                            case 155u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SERVICE_UNKNOWN;
                                                return result;
                                            // Example: minorStatus 2529639068 gives offset 156 and
                                            // GSS_KRB5_KDC_UNREACH.
                                            case 156u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KDC_UNREACH;
                                                return result;
                                            case 157u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NO_LOCALNAME;
                                                return result;
                                            case 158u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_MUTUAL_FAILED;
                                                return result;
                                            // Offsets 159–172 form a run of GSS_KRB5_RC strings;
                                            // 164–172 carry the GSS_KRB5_RC_IO prefix.
                                            case 159u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_TYPE_EXISTS;
                                                return result;
                                            case 160u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_MALLOC;
                                                return result;
                                            case 161u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_TYPE_NOTFOUND;
                                                return result;
                                            case 162u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_UNKNOWN;
                                                return result;
                                            case 163u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_REPLAY;
                                                return result;
                                            case 164u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO;
                                                return result;
                                            case 165u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_NOIO;
                                                return result;
                                            case 166u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_PARSE;
                                                return result;
                                            case 167u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_EOF;
                                                return result;
                                            case 168u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_MALLOC;
                                                return result;
                                            case 169u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_PERM;
                                                return result;
                                            case 170u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_IO;
                                                return result;
                                            case 171u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_UNKNOWN;
                                                return result;
                                            case 172u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_IO_SPACE;
                                                return result;
                                            // Example: minorStatus 2529639085 gives offset 173 and
                                            // GSS_KRB5_TRANS_CANTOPEN.
                                            case 173u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_TRANS_CANTOPEN;
                                                return result;
                                            case 174u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_TRANS_BADFORMAT;
                                                return result;
                                            case 175u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LNAME_CANTOPEN;
                                                return result;
                                            case 176u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LNAME_NOTRANS;
                                                return result;
                                            case 177u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LNAME_BADFORMAT;
                                                return result;
                                            case 178u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CRYPTO_INTERNAL;
                                                return result;
                                            case 179u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_BADNAME;
                                                return result;
                                            case 180u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_UNKNOWN_TYPE;
                                                return result;
                                            case 181u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_NOTFOUND;
                                                // Offsets 179–184 select GSS_KRB5_KT strings,
                                                // followed at 185 by GSS_KRB5_NO_TKT_IN_RLM.
                                                return result;
                                            case 182u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_END;
                                                return result;
                                            case 183u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_NOWRITE;
                                                return result;
                                            case 184u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_IOERR;
                                                return result;
                                            case 185u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NO_TKT_IN_RLM;
                                                return result;
                                            // Offsets 186 and 187 use the GSS_KRB5DES prefix;
                                            // 188–190 return the GSS_KRB5_BAD strings.
                                            case 186u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5DES_BAD_KEYPAR;
                                                return result;
                                            case 187u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5DES_WEAK_KEY;
                                                return result;
                                            case 188u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_BAD_ENCTYPE;
                                                return result;
                                            case 189u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_BAD_KEYSIZE;
                                                return result;
                                            case 190u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_BAD_MSIZE;
                                                return result;
                                            case 191u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_TYPE_EXISTS;
                                                return result;
                                            case 192u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_TYPE_EXISTS;
                                                return result;
                                            case 193u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_IO;
                                                return result;
                                            // Offsets 194–196 select the GSS_KRB5_FCC strings,
                                            // which sit between GSS_KRB5_CC entries at 193 and
                                            // 197–199.
                                            case 194u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_FCC_PERM;
                                                return result;
                                            case 195u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_FCC_NOFILE;
                                                return result;
                                            case 196u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_FCC_INTERNAL;
                                                return result;
                                            case 197u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_WRITE;
                                                return result;
                                            case 198u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_NOMEM;
                                                return result;
                                            case 199u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CC_FORMAT;
                                                return result;
                                            case 200u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_INVALID_FLAGS;
                                                return result;
                                            case 201u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NO_2ND_TKT;
                                                return result;
                                            case 202u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NOCREDS_SUPPLIED;
                                                return result;
                                            // Offsets 203–206 select the GSS_KRB5_SENDAUTH strings
                                            // and 207–209 the GSS_KRB5_PREAUTH strings.
                                            case 203u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SENDAUTH_BADAUTHVERS;
                                                return result;
                                            case 204u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SENDAUTH_BADAPPLVERS;
                                                return result;
                                            case 205u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SENDAUTH_BADRESPONSE;
                                                return result;
                                            case 206u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SENDAUTH_REJECTED;
                                                return result;
                                            case 207u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PREAUTH_BAD_TYPE;
                                                return result;
                                            case 208u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PREAUTH_NO_KEY;
                                                return result;
                                            case 209u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PREAUTH_FAILED;
                                                return result;
                                            case 210u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RCACHE_BADVNO;
                                                return result;
                                            case 211u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CCACHE_BADVNO;
                                                return result;
                                            case 212u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KEYTAB_BADVNO;
                                                return result;
                                            case 213u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_PROG_ATYPE_NOSUPP;
                                                return result;
                                            case 214u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_RC_REQUIRED;
                                                return result;
                                            case 215u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_ERR_BAD_HOSTNAME;
                                                return result;
                                            case 216u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_ERR_HOST_REALM_UNKNOWN;
                                                return result;
                                            case 217u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SNAME_UNSUPP_NAMETYPE;
                                                return result;
                                            // Offset 218 uses the GSS_KRB5KRB_AP_ERR prefix inside
                                            // the fourth block; minorStatus 2529639130 selects it.
                                            case 218u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5KRB_AP_ERR_V4_REPLY;
                                                return result;
                                            case 219u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_REALM_CANT_RESOLVE;
                                                return result;
                                            case 220u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_TKT_NOT_FORWARDABLE;
                                                return result;
                                            case 221u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_FWD_BAD_PRINCIPAL;
                                                return result;
                                            case 222u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_GET_IN_TKT_LOOP;
                                                return result;
                                            case 223u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CONFIG_NODEFREALM;
                                                return result;
                                            case 224u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_SAM_UNSUPPORTED;
                                                return result;
                                            case 225u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_NAME_TOOLONG;
                                                return result;
                                            case 226u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_KVNONOTFOUND;
                                                return result;
                                            case 227u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_APPL_EXPIRED;
                                                return result;
                                            case 228u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_LIB_EXPIRED;
                                                return result;
                                            case 229u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CHPW_PWDNULL;
                                                return result;
                                            case 230u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CHPW_FAIL;
                                                return result;
                                            // Example: minorStatus 2529639143 gives offset 231 and
                                            // GSS_KRB5_KT_FORMAT.
                                            case 231u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_KT_FORMAT;
                                                return result;
                                            case 232u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_NOPERM_ETYPE;
                                                return result;
                                            case 233u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_CONFIG_ETYPE_NOSUPP;
                                                // Offsets 235–238 select the GSS_KRB5_EAI strings.
                                                return result;
                                            case 234u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_OBSOLETE_FN;
                                                return result;
                                            case 235u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_EAI_FAIL;
                                                return result;
                                            case 236u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_EAI_NODATA;
                                                return result;
                                            case 237u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_EAI_NONAME;
                                                return result;
                                            case 238u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_EAI_SERVICE;
                                                return result;
                                            // Highest mapped offset, and the same bound the range
                                            // guard tests, so minorStatus 2529639151 still maps
                                            // while 2529639152 (offset 240) never enters the
                                            // switches.
                                            case 239u:
                                                result = JalroNia.Common.CommonStrings.GSS_KRB5_ERR_NUMERIC_REALM;
                                                return result;
                                        }
                                        // Reached only by an offset that no switch matched; this
                                        // break and the two below unwind to the final return with
                                        // result still empty.
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }
            // Returns string.Empty for every unmapped or out-of-range code, which ThrowGssError
            // treats as no minor message.
            return result;
        }
    }
}
