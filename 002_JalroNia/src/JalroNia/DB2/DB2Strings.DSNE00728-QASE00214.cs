/*
 * Exposes a block of text resources as read-only static string properties, from DSNE00728 through
 * QASE00214, through one shared getter pattern. Each getter passes its own name as the key to the
 * class's ResourceManager, together with resourceCulture, and returns whatever GetString produces.
 * None of these properties stores its result, so every read repeats the lookup and picks up the
 * value resourceCulture has at that moment. Because DB2Strings is declared partial, a property
 * name added here must differ from every other member name of the class, or the build fails.
 * Callers read them as DB2Strings.Name, and only from within the same assembly because they are
 * internal.
 */
using System.Resources;

namespace JalroNia.DB2
{
    internal partial class DB2Strings
    {
        /// <summary>
        /// Reading DB2Strings.DSNE00728 calls GetString("DSNE00728", resourceCulture) and returns
        /// the result directly. Here and in every property below, the key literal is spelled
        /// exactly like the property name. Renaming the property without its literal, or the
        /// literal without the property, compiles fine but points the property at a different or
        /// absent resource. The key match is case-sensitive by default, so "dsne00728" would not
        /// find this entry.
        /// </summary>
        internal static string DSNE00728 { get { return ResourceManager.GetString("DSNE00728", resourceCulture); } }

        /// <summary>
        /// Neighbouring properties differ only in their key literal, and nothing here checks that
        /// the key exists. A typo in a literal therefore compiles and is noticed only at run time,
        /// when the lookup comes back empty-handed.
        /// </summary>
        internal static string DSNE00729 { get { return ResourceManager.GetString("DSNE00729", resourceCulture); } }

        /// <summary>
        /// With a System.Resources ResourceManager, a key that has no entry in any culture along
        /// the fallback chain makes GetString return null rather than throw. Code that formats or
        /// concatenates these strings should allow for a null result.
        /// </summary>
        internal static string DSNE00730 { get { return ResourceManager.GetString("DSNE00730", resourceCulture); } }

        /// <summary>
        /// resourceCulture is read afresh on every call. When it is null, GetString uses the
        /// calling thread's CurrentUICulture, so the same property can yield different text on two
        /// threads. Example: with resourceCulture null and a thread UI culture of fr-CA, the lookup
        /// tries fr-CA, then fr, then the neutral resources, and returns the first match.
        /// </summary>
        internal static string DSNE00731 { get { return ResourceManager.GetString("DSNE00731", resourceCulture); } }

        /// <summary>
        /// If a culture's resources hold a non-string object under this key, GetString throws
        /// InvalidOperationException instead of returning a value. Keep every entry named here a
        /// string in every translation.
        /// </summary>
        internal static string DSNE00732 { get { return ResourceManager.GetString("DSNE00732", resourceCulture); } }

        /// <summary>
        /// If not even the neutral resources can be located, GetString throws
        /// MissingManifestResourceException. The first read of any property in the class is
        /// therefore where a resource packaging problem surfaces, not at startup.
        /// </summary>
        internal static string DSNE00733 { get { return ResourceManager.GetString("DSNE00733", resourceCulture); } }

        internal static string DSNE00734 { get { return ResourceManager.GetString("DSNE00734", resourceCulture); } }

        /// <summary>
        /// ResourceManager keeps the resource sets it has loaded per culture. Repeated reads of
        /// these properties therefore look the key up again but do not reload resources each time.
        /// </summary>
        internal static string DSNE00735 { get { return ResourceManager.GetString("DSNE00735", resourceCulture); } }

        internal static string DSNE00736 { get { return ResourceManager.GetString("DSNE00736", resourceCulture); } }

        internal static string DSNE00737 { get { return ResourceManager.GetString("DSNE00737", resourceCulture); } }

        /// <summary>
        /// The DSNE sequence jumps from 00737 to 00739, so there is no DSNE00738 property.
        /// DSNW00738 further down is a separate key, because GetString matches the whole string,
        /// prefix included.
        /// </summary>
        internal static string DSNE00739 { get { return ResourceManager.GetString("DSNE00739", resourceCulture); } }

        internal static string DSNE00740 { get { return ResourceManager.GetString("DSNE00740", resourceCulture); } }

        internal static string DSNE00741 { get { return ResourceManager.GetString("DSNE00741", resourceCulture); } }

        internal static string DSNE00742 { get { return ResourceManager.GetString("DSNE00742", resourceCulture); } }

        /// <summary>
        /// The numbers jump from 00742 to 00746 here, and from 00751 to 00763 a few entries later.
        /// Only keys with a property are reachable through DB2Strings. Using a skipped number needs
        /// both a new property and a resource entry with exactly that name.
        /// </summary>
        internal static string DSNE00746 { get { return ResourceManager.GetString("DSNE00746", resourceCulture); } }

        internal static string DSNE00747 { get { return ResourceManager.GetString("DSNE00747", resourceCulture); } }

        internal static string DSNE00748 { get { return ResourceManager.GetString("DSNE00748", resourceCulture); } }

        internal static string DSNE00751 { get { return ResourceManager.GetString("DSNE00751", resourceCulture); } }

        internal static string DSNE00763 { get { return ResourceManager.GetString("DSNE00763", resourceCulture); } }

        internal static string DSNE00764 { get { return ResourceManager.GetString("DSNE00764", resourceCulture); } }

        internal static string DSNE00765 { get { return ResourceManager.GetString("DSNE00765", resourceCulture); } }

        internal static string DSNE00766 { get { return ResourceManager.GetString("DSNE00766", resourceCulture); } }

        internal static string DSNE00767 { get { return ResourceManager.GetString("DSNE00767", resourceCulture); } }

        internal static string DSNE00768 { get { return ResourceManager.GetString("DSNE00768", resourceCulture); } }

        internal static string DSNE00769 { get { return ResourceManager.GetString("DSNE00769", resourceCulture); } }

        internal static string DSNE00770 { get { return ResourceManager.GetString("DSNE00770", resourceCulture); } }

        internal static string DSNE00771 { get { return ResourceManager.GetString("DSNE00771", resourceCulture); } }

        /// <summary>
        /// DSNE00802 and DSNW00802 share a number but are different keys with different properties,
        /// and the same holds for DSNE00807 and DSNW00807. Choosing the wrong prefix returns a
        /// different resource rather than failing, so the mistake is easy to miss.
        /// </summary>
        internal static string DSNE00802 { get { return ResourceManager.GetString("DSNE00802", resourceCulture); } }

        internal static string DSNE00803 { get { return ResourceManager.GetString("DSNE00803", resourceCulture); } }

        internal static string DSNE00804 { get { return ResourceManager.GetString("DSNE00804", resourceCulture); } }

        internal static string DSNE00805 { get { return ResourceManager.GetString("DSNE00805", resourceCulture); } }

        internal static string DSNE00807 { get { return ResourceManager.GetString("DSNE00807", resourceCulture); } }

        internal static string DSNE00812 { get { return ResourceManager.GetString("DSNE00812", resourceCulture); } }

        internal static string DSNE00815 { get { return ResourceManager.GetString("DSNE00815", resourceCulture); } }

        internal static string DSNE00819 { get { return ResourceManager.GetString("DSNE00819", resourceCulture); } }

        internal static string DSNE00820 { get { return ResourceManager.GetString("DSNE00820", resourceCulture); } }

        internal static string DSNE00843 { get { return ResourceManager.GetString("DSNE00843", resourceCulture); } }

        internal static string DSNE00846 { get { return ResourceManager.GetString("DSNE00846", resourceCulture); } }

        internal static string DSNE00867 { get { return ResourceManager.GetString("DSNE00867", resourceCulture); } }

        internal static string DSNE00870 { get { return ResourceManager.GetString("DSNE00870", resourceCulture); } }

        internal static string DSNE00872 { get { return ResourceManager.GetString("DSNE00872", resourceCulture); } }

        internal static string DSNE00873 { get { return ResourceManager.GetString("DSNE00873", resourceCulture); } }

        internal static string DSNE00874 { get { return ResourceManager.GetString("DSNE00874", resourceCulture); } }

        internal static string DSNE00875 { get { return ResourceManager.GetString("DSNE00875", resourceCulture); } }

        internal static string DSNE00876 { get { return ResourceManager.GetString("DSNE00876", resourceCulture); } }

        internal static string DSNE00877 { get { return ResourceManager.GetString("DSNE00877", resourceCulture); } }

        internal static string DSNE00878 { get { return ResourceManager.GetString("DSNE00878", resourceCulture); } }

        internal static string DSNE00879 { get { return ResourceManager.GetString("DSNE00879", resourceCulture); } }

        /// <summary>
        /// The getters are static, so reading them needs no DB2Strings instance. Each read is still
        /// a method call that performs a lookup, so code needing the same text many times in a loop
        /// can keep the returned string in a local.
        /// </summary>
        internal static string DSNE00901 { get { return ResourceManager.GetString("DSNE00901", resourceCulture); } }

        internal static string DSNE00902 { get { return ResourceManager.GetString("DSNE00902", resourceCulture); } }

        internal static string DSNE00911 { get { return ResourceManager.GetString("DSNE00911", resourceCulture); } }

        internal static string DSNE00913 { get { return ResourceManager.GetString("DSNE00913", resourceCulture); } }

        internal static string DSNE00918 { get { return ResourceManager.GetString("DSNE00918", resourceCulture); } }

        internal static string DSNE00919 { get { return ResourceManager.GetString("DSNE00919", resourceCulture); } }

        internal static string DSNE00922 { get { return ResourceManager.GetString("DSNE00922", resourceCulture); } }

        internal static string DSNE00923 { get { return ResourceManager.GetString("DSNE00923", resourceCulture); } }

        internal static string DSNE00924 { get { return ResourceManager.GetString("DSNE00924", resourceCulture); } }

        internal static string DSNE00927 { get { return ResourceManager.GetString("DSNE00927", resourceCulture); } }

        internal static string DSNE00929 { get { return ResourceManager.GetString("DSNE00929", resourceCulture); } }

        internal static string DSNE00939 { get { return ResourceManager.GetString("DSNE00939", resourceCulture); } }

        internal static string DSNE00947 { get { return ResourceManager.GetString("DSNE00947", resourceCulture); } }

        internal static string DSNE00948 { get { return ResourceManager.GetString("DSNE00948", resourceCulture); } }

        internal static string DSNE00981 { get { return ResourceManager.GetString("DSNE00981", resourceCulture); } }

        internal static string DSNE00991 { get { return ResourceManager.GetString("DSNE00991", resourceCulture); } }

        /// <summary>
        /// Keys keep their leading zeros exactly as written: the literal is DSNE02001, and DSNE2001
        /// would be a different key that matches nothing here. From this entry on, the numbers use
        /// all five digit positions after the prefix, for example 16002 and 20003.
        /// </summary>
        internal static string DSNE02001 { get { return ResourceManager.GetString("DSNE02001", resourceCulture); } }

        internal static string DSNE16002 { get { return ResourceManager.GetString("DSNE16002", resourceCulture); } }

        internal static string DSNE20003 { get { return ResourceManager.GetString("DSNE20003", resourceCulture); } }

        internal static string DSNE20004 { get { return ResourceManager.GetString("DSNE20004", resourceCulture); } }

        internal static string DSNE20006 { get { return ResourceManager.GetString("DSNE20006", resourceCulture); } }

        internal static string DSNE20008 { get { return ResourceManager.GetString("DSNE20008", resourceCulture); } }

        internal static string DSNE20070 { get { return ResourceManager.GetString("DSNE20070", resourceCulture); } }

        internal static string DSNE20071 { get { return ResourceManager.GetString("DSNE20071", resourceCulture); } }

        internal static string DSNE20072 { get { return ResourceManager.GetString("DSNE20072", resourceCulture); } }

        internal static string DSNE20073 { get { return ResourceManager.GetString("DSNE20073", resourceCulture); } }

        internal static string DSNE20074 { get { return ResourceManager.GetString("DSNE20074", resourceCulture); } }

        internal static string DSNE20091 { get { return ResourceManager.GetString("DSNE20091", resourceCulture); } }

        internal static string DSNE20092 { get { return ResourceManager.GetString("DSNE20092", resourceCulture); } }

        /// <summary>
        /// Within the 201xx range, only 20100, 20101, 20104, 20106, 20107, 20110 and 20111 have
        /// properties. Resource entries for 20102, 20103, 20105, 20108 or 20109 would have no
        /// accessor in this class.
        /// </summary>
        internal static string DSNE20100 { get { return ResourceManager.GetString("DSNE20100", resourceCulture); } }

        internal static string DSNE20101 { get { return ResourceManager.GetString("DSNE20101", resourceCulture); } }

        internal static string DSNE20104 { get { return ResourceManager.GetString("DSNE20104", resourceCulture); } }

        internal static string DSNE20106 { get { return ResourceManager.GetString("DSNE20106", resourceCulture); } }

        internal static string DSNE20107 { get { return ResourceManager.GetString("DSNE20107", resourceCulture); } }

        internal static string DSNE20110 { get { return ResourceManager.GetString("DSNE20110", resourceCulture); } }

        internal static string DSNE20111 { get { return ResourceManager.GetString("DSNE20111", resourceCulture); } }

        internal static string DSNE20124 { get { return ResourceManager.GetString("DSNE20124", resourceCulture); } }

        internal static string DSNE20125 { get { return ResourceManager.GetString("DSNE20125", resourceCulture); } }

        internal static string DSNE20126 { get { return ResourceManager.GetString("DSNE20126", resourceCulture); } }

        internal static string DSNE20127 { get { return ResourceManager.GetString("DSNE20127", resourceCulture); } }

        internal static string DSNE20129 { get { return ResourceManager.GetString("DSNE20129", resourceCulture); } }

        /// <summary>
        /// DSNE30020 through DSNE30105 are the last DSNE-prefixed keys. The next property switches
        /// to the DSNW prefix.
        /// </summary>
        internal static string DSNE30020 { get { return ResourceManager.GetString("DSNE30020", resourceCulture); } }

        internal static string DSNE30030 { get { return ResourceManager.GetString("DSNE30030", resourceCulture); } }

        internal static string DSNE30040 { get { return ResourceManager.GetString("DSNE30040", resourceCulture); } }

        internal static string DSNE30041 { get { return ResourceManager.GetString("DSNE30041", resourceCulture); } }

        internal static string DSNE30060 { get { return ResourceManager.GetString("DSNE30060", resourceCulture); } }

        internal static string DSNE30061 { get { return ResourceManager.GetString("DSNE30061", resourceCulture); } }

        internal static string DSNE30072 { get { return ResourceManager.GetString("DSNE30072", resourceCulture); } }

        internal static string DSNE30073 { get { return ResourceManager.GetString("DSNE30073", resourceCulture); } }

        internal static string DSNE30074 { get { return ResourceManager.GetString("DSNE30074", resourceCulture); } }

        internal static string DSNE30090 { get { return ResourceManager.GetString("DSNE30090", resourceCulture); } }

        internal static string DSNE30105 { get { return ResourceManager.GetString("DSNE30105", resourceCulture); } }

        /// <summary>
        /// From here to DSNW20122, properties carry the DSNW prefix. The getter shape is identical,
        /// so only the key literal distinguishes them from the DSNE entries above.
        /// </summary>
        internal static string DSNW00098 { get { return ResourceManager.GetString("DSNW00098", resourceCulture); } }

        internal static string DSNW00110 { get { return ResourceManager.GetString("DSNW00110", resourceCulture); } }

        internal static string DSNW00111 { get { return ResourceManager.GetString("DSNW00111", resourceCulture); } }

        internal static string DSNW00117 { get { return ResourceManager.GetString("DSNW00117", resourceCulture); } }

        internal static string DSNW00162 { get { return ResourceManager.GetString("DSNW00162", resourceCulture); } }

        internal static string DSNW00203 { get { return ResourceManager.GetString("DSNW00203", resourceCulture); } }

        internal static string DSNW00204 { get { return ResourceManager.GetString("DSNW00204", resourceCulture); } }

        internal static string DSNW00206 { get { return ResourceManager.GetString("DSNW00206", resourceCulture); } }

        internal static string DSNW00218 { get { return ResourceManager.GetString("DSNW00218", resourceCulture); } }

        internal static string DSNW00222 { get { return ResourceManager.GetString("DSNW00222", resourceCulture); } }

        internal static string DSNW00304 { get { return ResourceManager.GetString("DSNW00304", resourceCulture); } }

        internal static string DSNW00331 { get { return ResourceManager.GetString("DSNW00331", resourceCulture); } }

        internal static string DSNW00335 { get { return ResourceManager.GetString("DSNW00335", resourceCulture); } }

        internal static string DSNW00339 { get { return ResourceManager.GetString("DSNW00339", resourceCulture); } }

        internal static string DSNW00394 { get { return ResourceManager.GetString("DSNW00394", resourceCulture); } }

        internal static string DSNW00395 { get { return ResourceManager.GetString("DSNW00395", resourceCulture); } }

        internal static string DSNW00402 { get { return ResourceManager.GetString("DSNW00402", resourceCulture); } }

        internal static string DSNW00403 { get { return ResourceManager.GetString("DSNW00403", resourceCulture); } }

        internal static string DSNW00434 { get { return ResourceManager.GetString("DSNW00434", resourceCulture); } }

        internal static string DSNW00494 { get { return ResourceManager.GetString("DSNW00494", resourceCulture); } }

        internal static string DSNW00535 { get { return ResourceManager.GetString("DSNW00535", resourceCulture); } }

        internal static string DSNW00551 { get { return ResourceManager.GetString("DSNW00551", resourceCulture); } }

        internal static string DSNW00552 { get { return ResourceManager.GetString("DSNW00552", resourceCulture); } }

        internal static string DSNW00558 { get { return ResourceManager.GetString("DSNW00558", resourceCulture); } }

        internal static string DSNW00561 { get { return ResourceManager.GetString("DSNW00561", resourceCulture); } }

        internal static string DSNW00562 { get { return ResourceManager.GetString("DSNW00562", resourceCulture); } }

        internal static string DSNW00585 { get { return ResourceManager.GetString("DSNW00585", resourceCulture); } }

        internal static string DSNW00610 { get { return ResourceManager.GetString("DSNW00610", resourceCulture); } }

        internal static string DSNW00645 { get { return ResourceManager.GetString("DSNW00645", resourceCulture); } }

        internal static string DSNW00650 { get { return ResourceManager.GetString("DSNW00650", resourceCulture); } }

        internal static string DSNW00653 { get { return ResourceManager.GetString("DSNW00653", resourceCulture); } }

        internal static string DSNW00655 { get { return ResourceManager.GetString("DSNW00655", resourceCulture); } }

        internal static string DSNW00658 { get { return ResourceManager.GetString("DSNW00658", resourceCulture); } }

        internal static string DSNW00664 { get { return ResourceManager.GetString("DSNW00664", resourceCulture); } }

        /// <summary>
        /// DSNW00738 exists although DSNE00738 does not. The two prefixes' number sets are
        /// independent of each other.
        /// </summary>
        internal static string DSNW00738 { get { return ResourceManager.GetString("DSNW00738", resourceCulture); } }

        internal static string DSNW00799 { get { return ResourceManager.GetString("DSNW00799", resourceCulture); } }

        internal static string DSNW00802 { get { return ResourceManager.GetString("DSNW00802", resourceCulture); } }

        internal static string DSNW00806 { get { return ResourceManager.GetString("DSNW00806", resourceCulture); } }

        internal static string DSNW00807 { get { return ResourceManager.GetString("DSNW00807", resourceCulture); } }

        internal static string DSNW00883 { get { return ResourceManager.GetString("DSNW00883", resourceCulture); } }

        internal static string DSNW02000 { get { return ResourceManager.GetString("DSNW02000", resourceCulture); } }

        internal static string DSNW20002 { get { return ResourceManager.GetString("DSNW20002", resourceCulture); } }

        internal static string DSNW20007 { get { return ResourceManager.GetString("DSNW20007", resourceCulture); } }

        internal static string DSNW20122 { get { return ResourceManager.GetString("DSNW20122", resourceCulture); } }

        /// <summary>
        /// From here on, the keys are words joined by underscores instead of a prefix and a number.
        /// The lookup is unchanged, and the key still matches the property name character for
        /// character, underscores and upper case included.
        /// </summary>
        internal static string DSS_CHAIN_NOT_CORRECT { get { return ResourceManager.GetString("DSS_CHAIN_NOT_CORRECT", resourceCulture); } }

        internal static string DSS_CONTINUATION_ERROR { get { return ResourceManager.GetString("DSS_CONTINUATION_ERROR", resourceCulture); } }

        internal static string DSS_HEADER_INCORRECT { get { return ResourceManager.GetString("DSS_HEADER_INCORRECT", resourceCulture); } }

        internal static string DUPLICATE_OBJECT_PRESENT { get { return ResourceManager.GetString("DUPLICATE_OBJECT_PRESENT", resourceCulture); } }

        internal static string ERROR_CONTINUATION_NOT_ALLOWED { get { return ResourceManager.GetString("ERROR_CONTINUATION_NOT_ALLOWED", resourceCulture); } }

        internal static string ERROR_DURING_CANCEL { get { return ResourceManager.GetString("ERROR_DURING_CANCEL", resourceCulture); } }

        internal static string FATAL_ERROR_BULK_COPY { get { return ResourceManager.GetString("FATAL_ERROR_BULK_COPY", resourceCulture); } }

        /// <summary>
        /// GSSAPI_INFO, GSSAPI_NONRETRYABLE and GSSAPI_RETRYABLE are three independent keys, and
        /// nothing in these getters relates them. Choosing among them is left entirely to the code
        /// that reads the properties. The LOCAL_SEC trio below follows the same arrangement.
        /// </summary>
        internal static string GSSAPI_INFO { get { return ResourceManager.GetString("GSSAPI_INFO", resourceCulture); } }

        internal static string GSSAPI_NONRETRYABLE { get { return ResourceManager.GetString("GSSAPI_NONRETRYABLE", resourceCulture); } }

        internal static string GSSAPI_RETRYABLE { get { return ResourceManager.GetString("GSSAPI_RETRYABLE", resourceCulture); } }

        internal static string INTERRUPT_TOKEN_INVALID { get { return ResourceManager.GetString("INTERRUPT_TOKEN_INVALID", resourceCulture); } }

        internal static string INVALID_CONNECTION_TIMEOUT { get { return ResourceManager.GetString("INVALID_CONNECTION_TIMEOUT", resourceCulture); } }

        internal static string INVALID_DATA_DESCRIPTOR { get { return ResourceManager.GetString("INVALID_DATA_DESCRIPTOR", resourceCulture); } }

        internal static string INVALID_FDOCA_DESCRIPTOR { get { return ResourceManager.GetString("INVALID_FDOCA_DESCRIPTOR", resourceCulture); } }

        internal static string INVALID_PARAM_SCALE { get { return ResourceManager.GetString("INVALID_PARAM_SCALE", resourceCulture); } }

        internal static string INVALID_REQUEST_CORRELATOR { get { return ResourceManager.GetString("INVALID_REQUEST_CORRELATOR", resourceCulture); } }

        internal static string INVALID_SERVICEPRINCIPAL { get { return ResourceManager.GetString("INVALID_SERVICEPRINCIPAL", resourceCulture); } }

        internal static string LOB_EXTENT_LENGTH_INCORRECT { get { return ResourceManager.GetString("LOB_EXTENT_LENGTH_INCORRECT", resourceCulture); } }

        internal static string LOCAL_SEC_INFO { get { return ResourceManager.GetString("LOCAL_SEC_INFO", resourceCulture); } }

        internal static string LOCAL_SEC_NONRETRYABLE { get { return ResourceManager.GetString("LOCAL_SEC_NONRETRYABLE", resourceCulture); } }

        internal static string LOCAL_SEC_RETRYABLE { get { return ResourceManager.GetString("LOCAL_SEC_RETRYABLE", resourceCulture); } }

        internal static string MANAGER_DEPENDENCY_ERROR { get { return ResourceManager.GetString("MANAGER_DEPENDENCY_ERROR", resourceCulture); } }

        internal static string MANAGER_LEVEL_CONFLICT { get { return ResourceManager.GetString("MANAGER_LEVEL_CONFLICT", resourceCulture); } }

        internal static string MISSING_BIND_AUTH { get { return ResourceManager.GetString("MISSING_BIND_AUTH", resourceCulture); } }

        internal static string MUTUALLY_EXCLUSIVE_OBJECTS { get { return ResourceManager.GetString("MUTUALLY_EXCLUSIVE_OBJECTS", resourceCulture); } }

        internal static string MUTUALLY_EXCLUSIVE_PARAMS { get { return ResourceManager.GetString("MUTUALLY_EXCLUSIVE_PARAMS", resourceCulture); } }

        /// <summary>
        /// Order within the class has no runtime effect. NO_DETAILED_INFORMATION sitting before
        /// NOT_A_VALID_COMMAND changes nothing, because each property resolves its own key
        /// independently when read.
        /// </summary>
        internal static string NO_DETAILED_INFORMATION { get { return ResourceManager.GetString("NO_DETAILED_INFORMATION", resourceCulture); } }

        internal static string NO_MORE_STATEMENTS { get { return ResourceManager.GetString("NO_MORE_STATEMENTS", resourceCulture); } }

        internal static string NO_SERVERS_AVAILABLE { get { return ResourceManager.GetString("NO_SERVERS_AVAILABLE", resourceCulture); } }

        internal static string NO_SOCKET { get { return ResourceManager.GetString("NO_SOCKET", resourceCulture); } }

        internal static string NOT_A_VALID_COMMAND { get { return ResourceManager.GetString("NOT_A_VALID_COMMAND", resourceCulture); } }

        internal static string NOT_AUTH_TO_COMMAND { get { return ResourceManager.GetString("NOT_AUTH_TO_COMMAND", resourceCulture); } }

        internal static string NOT_CONNECTED { get { return ResourceManager.GetString("NOT_CONNECTED", resourceCulture); } }

        /// <summary>
        /// NPWD_INVALID and PWD_INVALID, like NPWD_NOT_SUPPORTED_FOR_POOLING and the other PWD_
        /// keys, are separate entries. Sharing a suffix gives no fallback from one key to another.
        /// </summary>
        internal static string NPWD_INVALID { get { return ResourceManager.GetString("NPWD_INVALID", resourceCulture); } }

        internal static string NPWD_NOT_SUPPORTED_FOR_POOLING { get { return ResourceManager.GetString("NPWD_NOT_SUPPORTED_FOR_POOLING", resourceCulture); } }

        internal static string OBJECT_CPINDEX_NOT_SUPPORTED { get { return ResourceManager.GetString("OBJECT_CPINDEX_NOT_SUPPORTED", resourceCulture); } }

        internal static string OBJECT_LENGTH_INCORRECT { get { return ResourceManager.GetString("OBJECT_LENGTH_INCORRECT", resourceCulture); } }

        internal static string OBJECT_NOT_SUPPORTED { get { return ResourceManager.GetString("OBJECT_NOT_SUPPORTED", resourceCulture); } }

        internal static string OBJECTS_NOT_IN_ORDER { get { return ResourceManager.GetString("OBJECTS_NOT_IN_ORDER", resourceCulture); } }

        internal static string PARAMETER_COUNT_MISMATCH { get { return ResourceManager.GetString("PARAMETER_COUNT_MISMATCH", resourceCulture); } }

        internal static string PARAMETER_MISSING { get { return ResourceManager.GetString("PARAMETER_MISSING", resourceCulture); } }

        internal static string PARAMETER_NOT_SUPPORTED { get { return ResourceManager.GetString("PARAMETER_NOT_SUPPORTED", resourceCulture); } }

        internal static string PARAMETER_VALUE_NOT_SUPPORTED { get { return ResourceManager.GetString("PARAMETER_VALUE_NOT_SUPPORTED", resourceCulture); } }

        internal static string PERMANENT_AGENT_ERROR { get { return ResourceManager.GetString("PERMANENT_AGENT_ERROR", resourceCulture); } }

        internal static string PROTOCOL_ERROR { get { return ResourceManager.GetString("PROTOCOL_ERROR", resourceCulture); } }

        internal static string PWD_EXPIRED { get { return ResourceManager.GetString("PWD_EXPIRED", resourceCulture); } }

        internal static string PWD_INVALID { get { return ResourceManager.GetString("PWD_INVALID", resourceCulture); } }

        internal static string PWD_MISSING { get { return ResourceManager.GetString("PWD_MISSING", resourceCulture); } }

        /// <summary>
        /// The QASE-prefixed properties follow the same key-equals-name pattern, with their own
        /// number sequence and its own gaps, for example 00007, 00051 and then 00060.
        /// </summary>
        internal static string QASE00007 { get { return ResourceManager.GetString("QASE00007", resourceCulture); } }

        internal static string QASE00051 { get { return ResourceManager.GetString("QASE00051", resourceCulture); } }

        internal static string QASE00060 { get { return ResourceManager.GetString("QASE00060", resourceCulture); } }

        internal static string QASE00078 { get { return ResourceManager.GetString("QASE00078", resourceCulture); } }

        internal static string QASE00079 { get { return ResourceManager.GetString("QASE00079", resourceCulture); } }

        internal static string QASE00080 { get { return ResourceManager.GetString("QASE00080", resourceCulture); } }

        internal static string QASE00084 { get { return ResourceManager.GetString("QASE00084", resourceCulture); } }

        internal static string QASE00090 { get { return ResourceManager.GetString("QASE00090", resourceCulture); } }

        internal static string QASE00097 { get { return ResourceManager.GetString("QASE00097", resourceCulture); } }

        internal static string QASE00104 { get { return ResourceManager.GetString("QASE00104", resourceCulture); } }

        internal static string QASE00105 { get { return ResourceManager.GetString("QASE00105", resourceCulture); } }

        internal static string QASE00106 { get { return ResourceManager.GetString("QASE00106", resourceCulture); } }

        internal static string QASE00112 { get { return ResourceManager.GetString("QASE00112", resourceCulture); } }

        internal static string QASE00113 { get { return ResourceManager.GetString("QASE00113", resourceCulture); } }

        internal static string QASE00114 { get { return ResourceManager.GetString("QASE00114", resourceCulture); } }

        internal static string QASE00115 { get { return ResourceManager.GetString("QASE00115", resourceCulture); } }

        internal static string QASE00117 { get { return ResourceManager.GetString("QASE00117", resourceCulture); } }

        internal static string QASE00119 { get { return ResourceManager.GetString("QASE00119", resourceCulture); } }

        internal static string QASE00121 { get { return ResourceManager.GetString("QASE00121", resourceCulture); } }

        internal static string QASE00122 { get { return ResourceManager.GetString("QASE00122", resourceCulture); } }

        internal static string QASE00125 { get { return ResourceManager.GetString("QASE00125", resourceCulture); } }

        internal static string QASE00128 { get { return ResourceManager.GetString("QASE00128", resourceCulture); } }

        internal static string QASE00130 { get { return ResourceManager.GetString("QASE00130", resourceCulture); } }

        internal static string QASE00132 { get { return ResourceManager.GetString("QASE00132", resourceCulture); } }

        internal static string QASE00133 { get { return ResourceManager.GetString("QASE00133", resourceCulture); } }

        internal static string QASE00134 { get { return ResourceManager.GetString("QASE00134", resourceCulture); } }

        internal static string QASE00136 { get { return ResourceManager.GetString("QASE00136", resourceCulture); } }

        internal static string QASE00137 { get { return ResourceManager.GetString("QASE00137", resourceCulture); } }

        internal static string QASE00138 { get { return ResourceManager.GetString("QASE00138", resourceCulture); } }

        internal static string QASE00144 { get { return ResourceManager.GetString("QASE00144", resourceCulture); } }

        internal static string QASE00145 { get { return ResourceManager.GetString("QASE00145", resourceCulture); } }

        internal static string QASE00150 { get { return ResourceManager.GetString("QASE00150", resourceCulture); } }

        internal static string QASE00152 { get { return ResourceManager.GetString("QASE00152", resourceCulture); } }

        internal static string QASE00153 { get { return ResourceManager.GetString("QASE00153", resourceCulture); } }

        internal static string QASE00154 { get { return ResourceManager.GetString("QASE00154", resourceCulture); } }

        internal static string QASE00155 { get { return ResourceManager.GetString("QASE00155", resourceCulture); } }

        internal static string QASE00156 { get { return ResourceManager.GetString("QASE00156", resourceCulture); } }

        internal static string QASE00157 { get { return ResourceManager.GetString("QASE00157", resourceCulture); } }

        internal static string QASE00158 { get { return ResourceManager.GetString("QASE00158", resourceCulture); } }

        internal static string QASE00159 { get { return ResourceManager.GetString("QASE00159", resourceCulture); } }

        internal static string QASE00160 { get { return ResourceManager.GetString("QASE00160", resourceCulture); } }

        internal static string QASE00161 { get { return ResourceManager.GetString("QASE00161", resourceCulture); } }

        internal static string QASE00175 { get { return ResourceManager.GetString("QASE00175", resourceCulture); } }

        internal static string QASE00178 { get { return ResourceManager.GetString("QASE00178", resourceCulture); } }

        internal static string QASE00180 { get { return ResourceManager.GetString("QASE00180", resourceCulture); } }

        internal static string QASE00181 { get { return ResourceManager.GetString("QASE00181", resourceCulture); } }

        internal static string QASE00182 { get { return ResourceManager.GetString("QASE00182", resourceCulture); } }

        internal static string QASE00183 { get { return ResourceManager.GetString("QASE00183", resourceCulture); } }

        internal static string QASE00184 { get { return ResourceManager.GetString("QASE00184", resourceCulture); } }

        internal static string QASE00187 { get { return ResourceManager.GetString("QASE00187", resourceCulture); } }

        internal static string QASE00188 { get { return ResourceManager.GetString("QASE00188", resourceCulture); } }

        internal static string QASE00189 { get { return ResourceManager.GetString("QASE00189", resourceCulture); } }

        internal static string QASE00190 { get { return ResourceManager.GetString("QASE00190", resourceCulture); } }

        internal static string QASE00191 { get { return ResourceManager.GetString("QASE00191", resourceCulture); } }

        internal static string QASE00192 { get { return ResourceManager.GetString("QASE00192", resourceCulture); } }

        internal static string QASE00194 { get { return ResourceManager.GetString("QASE00194", resourceCulture); } }

        internal static string QASE00195 { get { return ResourceManager.GetString("QASE00195", resourceCulture); } }

        internal static string QASE00196 { get { return ResourceManager.GetString("QASE00196", resourceCulture); } }

        internal static string QASE00197 { get { return ResourceManager.GetString("QASE00197", resourceCulture); } }

        internal static string QASE00199 { get { return ResourceManager.GetString("QASE00199", resourceCulture); } }

        internal static string QASE00204 { get { return ResourceManager.GetString("QASE00204", resourceCulture); } }

        internal static string QASE00205 { get { return ResourceManager.GetString("QASE00205", resourceCulture); } }

        internal static string QASE00206 { get { return ResourceManager.GetString("QASE00206", resourceCulture); } }

        internal static string QASE00213 { get { return ResourceManager.GetString("QASE00213", resourceCulture); } }

        /// <summary>
        /// This is the last entry of the block, matching the upper end of the range in the file
        /// name. A new key needs its own property with a matching literal and a resource entry of
        /// exactly that name. Any culture lacking that entry falls back toward the neutral
        /// resources.
        /// </summary>
        internal static string QASE00214 { get { return ResourceManager.GetString("QASE00214", resourceCulture); } }
    }
}
