/*
 * Exposes a fixed set of named text resources through static read-only properties, each of which
 * asks one shared ResourceManager for the entry whose key equals the property name. The manager is
 * built the first time any property is read and is then kept in a static field, so later lookups
 * reuse it. One static culture, null unless set through Culture, is passed to every lookup. While
 * it is null, the calling thread's current UI culture decides which localized variant comes back.
 * No text is stored in the class itself: it lives in the compiled resources named by the base
 * name, and a key absent from them yields null.
 */
namespace JalroNia.Common {
    using System.Reflection;

    /// <summary>
    ///    Strongly-typed and parameterized string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CommonStrings {
        
        /// <summary>
        /// Cached manager that stays null until the first read of ResourceManager. That read
        /// creates it once and stores it here for every later property call.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call below. It starts null, which makes each lookup
        /// follow the calling thread's CurrentUICulture. Once set, it overrides that for every
        /// thread, because the field is static and shared by all callers.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Does nothing, and every other member is static, so no lookup needs an instance. The
        /// attribute silences the analysis warning about code that is never called.
        /// DebuggerNonUserCode on the class makes debuggers running with Just My Code step over all
        /// of these getters.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonStrings() {
        }
        
        /// <summary>
        /// Returns the shared manager, creating it on first use. The base name literal must equal
        /// the full name of the embedded resources, which is the namespace plus the resource file
        /// name without extension. If the resources are renamed or moved without changing this
        /// literal, getters throw MissingManifestResourceException. The EditorBrowsable attribute
        /// only lowers the property's visibility in editor completion lists.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals tests the reference directly without going through any
                // overloaded equality operator. A true result means no manager has been published
                // yet.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Passing this type's own assembly makes the manager read the neutral
                    // resources from it. Culture-specific satellite assemblies are resolved
                    // relative to that same assembly.
                    global::System.Resources.ResourceManager temp =
                        new global::System.Resources.ResourceManager("JalroNia.Common.CommonStrings", typeof(CommonStrings).Assembly);
                    // The manager is constructed in a local and only then stored, so the field
                    // goes straight from null to a constructed instance.
                    resourceMan = temp;
                }
                // Every property call passes through here. After the first call the branch above
                // is skipped and the cached instance is returned directly.
                return resourceMan;
            }
        }

        /// <summary>
        /// Gets or sets the culture used by every lookup in this class. Leave it null to follow
        /// each thread's CurrentUICulture, or set it to force one culture for all text returned
        /// from here.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // May return null, which the lookups treat as "use the thread's current UI
                // culture", not as the invariant culture.
                return resourceCulture;
            }
            set {
                // The value is not validated. It applies from the next lookup on any thread
                // onward, and assigning null restores the per-thread default.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property below follows one pattern: the key passed to GetString is the property
        /// name spelled exactly, and the text is fetched on every read rather than held in this
        /// class. Renaming a property alone keeps working. Changing the key literal without also
        /// renaming the resource entry makes the getter return null.
        /// </summary>
        internal static string BAD_CONNECTION {
            get {
                // Worked example of culture choice: with Culture left null and the thread's
                // CurrentUICulture set to fr-CA, the manager tries fr-CA resources, then fr, then
                // the neutral resources in the main assembly. It returns the first entry it finds
                // for this key.
                return ResourceManager.GetString("BAD_CONNECTION", resourceCulture);
            }
        }

        /// <summary>
        /// ResourceManager caches each resource set it loads per culture, so repeated reads of this
        /// or any other property do not reload resources from the assembly.
        /// </summary>
        internal static string BAD_FIELD_OFFSET {
            get {
                return ResourceManager.GetString("BAD_FIELD_OFFSET", resourceCulture);
            }
        }

        /// <summary>
        /// The BULK_-prefixed keys run from here through BULK_SOURCE_COLUMN_NOT_FOUND. They resolve
        /// exactly like every other key; the shared prefix creates no grouping in code.
        /// </summary>
        internal static string BULK_COPY_ABORTED {
            get {
                return ResourceManager.GetString("BULK_COPY_ABORTED", resourceCulture);
            }
        }

        /// <summary>
        /// Returns raw resource text. If the entry contains format placeholders, they are left
        /// untouched, and the caller must apply string.Format itself.
        /// </summary>
        internal static string BULK_COPY_CONFLICTING_TRANSACTION_OPTION {
            get {
                return ResourceManager.GetString("BULK_COPY_CONFLICTING_TRANSACTION_OPTION", resourceCulture);
            }
        }

        internal static string BULK_COPY_CONVERSION_FAILED {
            get {
                return ResourceManager.GetString("BULK_COPY_CONVERSION_FAILED", resourceCulture);
            }
        }

        internal static string BULK_COPY_IN_PROGRESS_CHANGES_PROHIBITED {
            get {
                return ResourceManager.GetString("BULK_COPY_IN_PROGRESS_CHANGES_PROHIBITED", resourceCulture);
            }
        }

        internal static string BULK_COPY_INVALID_DESTINATION_TABLE {
            get {
                return ResourceManager.GetString("BULK_COPY_INVALID_DESTINATION_TABLE", resourceCulture);
            }
        }

        internal static string BULK_COPY_NON_UNIFORM_COLUMN_MAPPING_COLLECTION {
            get {
                return ResourceManager.GetString("BULK_COPY_NON_UNIFORM_COLUMN_MAPPING_COLLECTION", resourceCulture);
            }
        }

        /// <summary>
        /// Matching is case-sensitive because IgnoreCase is never set on the manager, so this
        /// literal must match the resource entry letter for letter.
        /// </summary>
        internal static string BULK_COPY_ROW_LIMIT_EXCEEDED {
            get {
                return ResourceManager.GetString("BULK_COPY_ROW_LIMIT_EXCEEDED", resourceCulture);
            }
        }

        internal static string BULK_COPY_UNDEFINED_COLUMN_MAPPING {
            get {
                return ResourceManager.GetString("BULK_COPY_UNDEFINED_COLUMN_MAPPING", resourceCulture);
            }
        }

        internal static string BULK_SOURCE_COLUMN_NOT_FOUND {
            get {
                return ResourceManager.GetString("BULK_SOURCE_COLUMN_NOT_FOUND", resourceCulture);
            }
        }

        /// <summary>
        /// Reading a property never changes any state. Only the Culture setter and the first
        /// ResourceManager read write to a field.
        /// </summary>
        internal static string CANNOT_CHANGE_CURRENTUSER {
            get {
                return ResourceManager.GetString("CANNOT_CHANGE_CURRENTUSER", resourceCulture);
            }
        }

        internal static string CANNOT_GENERATE_COMMAND {
            get {
                return ResourceManager.GetString("CANNOT_GENERATE_COMMAND", resourceCulture);
            }
        }

        internal static string CANNOT_GENERATE_DELETE {
            get {
                return ResourceManager.GetString("CANNOT_GENERATE_DELETE", resourceCulture);
            }
        }

        internal static string CANNOT_GENERATE_UPDATE {
            get {
                return ResourceManager.GetString("CANNOT_GENERATE_UPDATE", resourceCulture);
            }
        }

        /// <summary>
        /// The key keeps its trailing digit, so it is a separate entry from CANNOT_GENERATE_UPDATE
        /// and can return different text.
        /// </summary>
        internal static string CANNOT_GENERATE_UPDATE2 {
            get {
                return ResourceManager.GetString("CANNOT_GENERATE_UPDATE2", resourceCulture);
            }
        }

        internal static string CANNOT_SPECIFY_OPTION_AGAIN {
            get {
                return ResourceManager.GetString("CANNOT_SPECIFY_OPTION_AGAIN", resourceCulture);
            }
        }

        internal static string CANNOT_UPDATE_JOIN {
            get {
                return ResourceManager.GetString("CANNOT_UPDATE_JOIN", resourceCulture);
            }
        }

        internal static string CANNOT_USE_ARRAY_BINDING {
            get {
                return ResourceManager.GetString("CANNOT_USE_ARRAY_BINDING", resourceCulture);
            }
        }

        /// <summary>
        /// The Category_ keys mix upper and lower case. Because matching is exact, that casing is
        /// part of the key.
        /// </summary>
        internal static string Category_Advanced {
            get {
                return ResourceManager.GetString("Category_Advanced", resourceCulture);
            }
        }

        internal static string Category_BulkLoad {
            get {
                return ResourceManager.GetString("Category_BulkLoad", resourceCulture);
            }
        }

        internal static string Category_ClientMonitoring {
            get {
                return ResourceManager.GetString("Category_ClientMonitoring", resourceCulture);
            }
        }

        internal static string Category_ConnectionPooling {
            get {
                return ResourceManager.GetString("Category_ConnectionPooling", resourceCulture);
            }
        }

        internal static string Category_Failover {
            get {
                return ResourceManager.GetString("Category_Failover", resourceCulture);
            }
        }

        internal static string Category_Performance {
            get {
                return ResourceManager.GetString("Category_Performance", resourceCulture);
            }
        }

        internal static string Category_SchemaInformation {
            get {
                return ResourceManager.GetString("Category_SchemaInformation", resourceCulture);
            }
        }

        internal static string Category_Security {
            get {
                return ResourceManager.GetString("Category_Security", resourceCulture);
            }
        }

        internal static string Category_StandardConnection {
            get {
                return ResourceManager.GetString("Category_StandardConnection", resourceCulture);
            }
        }

        internal static string Category_Tracing {
            get {
                return ResourceManager.GetString("Category_Tracing", resourceCulture);
            }
        }

        /// <summary>
        /// The order of properties has no effect on lookup; each getter stands alone and depends
        /// only on the shared manager and culture.
        /// </summary>
        internal static string CMDTXT_NOT_INITIALIZED {
            get {
                return ResourceManager.GetString("CMDTXT_NOT_INITIALIZED", resourceCulture);
            }
        }

        /// <summary>
        /// The result is whatever the resource holds for the active culture. Nothing here trims,
        /// formats or checks it.
        /// </summary>
        internal static string COLLECTION_INDEX_INT32 {
            get {
                return ResourceManager.GetString("COLLECTION_INDEX_INT32", resourceCulture);
            }
        }

        internal static string COLLECTION_INDEX_STRING {
            get {
                return ResourceManager.GetString("COLLECTION_INDEX_STRING", resourceCulture);
            }
        }

        internal static string COLLECTION_INVALID_TYPE {
            get {
                return ResourceManager.GetString("COLLECTION_INVALID_TYPE", resourceCulture);
            }
        }

        internal static string COLLECTION_IS_NOT_PARENT {
            get {
                return ResourceManager.GetString("COLLECTION_IS_NOT_PARENT", resourceCulture);
            }
        }

        internal static string COLLECTION_IS_PARENT {
            get {
                return ResourceManager.GetString("COLLECTION_IS_PARENT", resourceCulture);
            }
        }

        internal static string COLLECTION_NULL_VALUE {
            get {
                return ResourceManager.GetString("COLLECTION_NULL_VALUE", resourceCulture);
            }
        }

        internal static string COLLECTION_REMOVE_INVALID_OBJECT {
            get {
                return ResourceManager.GetString("COLLECTION_REMOVE_INVALID_OBJECT", resourceCulture);
            }
        }

        /// <summary>
        /// Fallback example for a partly translated set: if the de resources lack this key but the
        /// neutral resources have it, a thread whose CurrentUICulture is de-DE gets the neutral
        /// text.
        /// </summary>
        internal static string COLLECTION_TIMED_OUT {
            get {
                return ResourceManager.GetString("COLLECTION_TIMED_OUT", resourceCulture);
            }
        }

        internal static string COLUMN_INDEX_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("COLUMN_INDEX_OUT_OF_RANGE", resourceCulture);
            }
        }

        internal static string CONNECTION_ALREADY_OPEN {
            get {
                return ResourceManager.GetString("CONNECTION_ALREADY_OPEN", resourceCulture);
            }
        }

        /// <summary>
        /// If no resource set can be found for the chosen culture or for the neutral resources,
        /// GetString throws MissingManifestResourceException from this getter instead of returning
        /// null.
        /// </summary>
        internal static string CONNECTION_POOL_TIMEOUT {
            get {
                return ResourceManager.GetString("CONNECTION_POOL_TIMEOUT", resourceCulture);
            }
        }

        internal static string CONNECTION_REQUIRED {
            get {
                return ResourceManager.GetString("CONNECTION_REQUIRED", resourceCulture);
            }
        }

        internal static string CONNECTION_REQUIRED_TO_DERIVE_PARAMS {
            get {
                return ResourceManager.GetString("CONNECTION_REQUIRED_TO_DERIVE_PARAMS", resourceCulture);
            }
        }

        internal static string CONNECTION_STATE_CLOSED {
            get {
                return ResourceManager.GetString("CONNECTION_STATE_CLOSED", resourceCulture);
            }
        }

        internal static string CONNECTION_STATE_OPEN {
            get {
                return ResourceManager.GetString("CONNECTION_STATE_OPEN", resourceCulture);
            }
        }

        /// <summary>
        /// A null result reaches the caller unchanged; the getter supplies no default text when the
        /// key is missing.
        /// </summary>
        internal static string CONNECTION_STRING_SYNTAX {
            get {
                return ResourceManager.GetString("CONNECTION_STRING_SYNTAX", resourceCulture);
            }
        }

        internal static string CONSTR_NOT_INITIALIZED {
            get {
                return ResourceManager.GetString("CONSTR_NOT_INITIALIZED", resourceCulture);
            }
        }

        internal static string CPU_COUNT_VIOLATION {
            get {
                return ResourceManager.GetString("CPU_COUNT_VIOLATION", resourceCulture);
            }
        }

        internal static string CPU_COUNT_WARN {
            get {
                return ResourceManager.GetString("CPU_COUNT_WARN", resourceCulture);
            }
        }

        internal static string CROSS_PROVIDER_BULK_UNSUPPORTED {
            get {
                return ResourceManager.GetString("CROSS_PROVIDER_BULK_UNSUPPORTED", resourceCulture);
            }
        }

        internal static string DATA_READER_IS_CLOSED {
            get {
                return ResourceManager.GetString("DATA_READER_IS_CLOSED", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture set to CultureInfo.InvariantCulture, the lookup is served from the neutral
        /// resources in the main assembly rather than from any satellite.
        /// </summary>
        internal static string DATA_READER_NO_DATA {
            get {
                return ResourceManager.GetString("DATA_READER_NO_DATA", resourceCulture);
            }
        }

        /// <summary>
        /// The Description_ keys start here and run through Description_ValidateServerCertificate.
        /// Like the Category_ group, they use mixed-case keys that must match exactly.
        /// </summary>
        internal static string Description_AlternateServers {
            get {
                return ResourceManager.GetString("Description_AlternateServers", resourceCulture);
            }
        }

        internal static string Description_BulkLoadProtocol {
            get {
                return ResourceManager.GetString("Description_BulkLoadProtocol", resourceCulture);
            }
        }

        internal static string Description_CommonWorkArounds {
            get {
                return ResourceManager.GetString("Description_CommonWorkArounds", resourceCulture);
            }
        }

        internal static string Description_ConnectionPoolBehavior {
            get {
                return ResourceManager.GetString("Description_ConnectionPoolBehavior", resourceCulture);
            }
        }

        internal static string Description_ConnectionReset {
            get {
                return ResourceManager.GetString("Description_ConnectionReset", resourceCulture);
            }
        }

        internal static string Description_ConnectionRetryCount {
            get {
                return ResourceManager.GetString("Description_ConnectionRetryCount", resourceCulture);
            }
        }

        internal static string Description_ConnectionRetryDelay {
            get {
                return ResourceManager.GetString("Description_ConnectionRetryDelay", resourceCulture);
            }
        }

        internal static string Description_ConnectionTimeout {
            get {
                return ResourceManager.GetString("Description_ConnectionTimeout", resourceCulture);
            }
        }

        internal static string Description_DefaultSchemaRestriction {
            get {
                return ResourceManager.GetString("Description_DefaultSchemaRestriction", resourceCulture);
            }
        }

        internal static string Description_EnableTrace {
            get {
                return ResourceManager.GetString("Description_EnableTrace", resourceCulture);
            }
        }

        internal static string Description_Enlist {
            get {
                return ResourceManager.GetString("Description_Enlist", resourceCulture);
            }
        }

        internal static string Description_GssClient {
            get {
                return ResourceManager.GetString("Description_GssClient", resourceCulture);
            }
        }

        internal static string Description_HostNameInCertificate {
            get {
                return ResourceManager.GetString("Description_HostNameInCertificate", resourceCulture);
            }
        }

        internal static string Description_InitialCommandTimeout {
            get {
                return ResourceManager.GetString("Description_InitialCommandTimeout", resourceCulture);
            }
        }

        internal static string Description_LicensePath {
            get {
                return ResourceManager.GetString("Description_LicensePath", resourceCulture);
            }
        }

        internal static string Description_LoadBalanceTimeout {
            get {
                return ResourceManager.GetString("Description_LoadBalanceTimeout", resourceCulture);
            }
        }

        /// <summary>
        /// Because resourceCulture is read at call time, changing Culture between two reads of this
        /// property can return two different texts for the same key.
        /// </summary>
        internal static string Description_LoadBalancing {
            get {
                return ResourceManager.GetString("Description_LoadBalancing", resourceCulture);
            }
        }

        internal static string Description_MaxPoolSize {
            get {
                return ResourceManager.GetString("Description_MaxPoolSize", resourceCulture);
            }
        }

        internal static string Description_MaxPoolSizeBehavior {
            get {
                return ResourceManager.GetString("Description_MaxPoolSizeBehavior", resourceCulture);
            }
        }

        internal static string Description_MaxStatementCacheSize {
            get {
                return ResourceManager.GetString("Description_MaxStatementCacheSize", resourceCulture);
            }
        }

        internal static string Description_MinPoolSize {
            get {
                return ResourceManager.GetString("Description_MinPoolSize", resourceCulture);
            }
        }

        internal static string Description_ParameterMode {
            get {
                return ResourceManager.GetString("Description_ParameterMode", resourceCulture);
            }
        }

        internal static string Description_PersistSecurityInfo {
            get {
                return ResourceManager.GetString("Description_PersistSecurityInfo", resourceCulture);
            }
        }

        internal static string Description_Pooling {
            get {
                return ResourceManager.GetString("Description_Pooling", resourceCulture);
            }
        }

        internal static string Description_ReauthenticationEnabled {
            get {
                return ResourceManager.GetString("Description_ReauthenticationEnabled", resourceCulture);
            }
        }

        internal static string Description_SchemaCollectionTimeout {
            get {
                return ResourceManager.GetString("Description_SchemaCollectionTimeout", resourceCulture);
            }
        }

        internal static string Description_SchemaOptions {
            get {
                return ResourceManager.GetString("Description_SchemaOptions", resourceCulture);
            }
        }

        internal static string Description_StatementCacheMode {
            get {
                return ResourceManager.GetString("Description_StatementCacheMode", resourceCulture);
            }
        }

        internal static string Description_SynchronizeConnection {
            get {
                return ResourceManager.GetString("Description_SynchronizeConnection", resourceCulture);
            }
        }

        internal static string Description_ThrottleCollectionsData {
            get {
                return ResourceManager.GetString("Description_ThrottleCollectionsData", resourceCulture);
            }
        }

        internal static string Description_TraceFile {
            get {
                return ResourceManager.GetString("Description_TraceFile", resourceCulture);
            }
        }

        /// <summary>
        /// Each read returns the manager's current result for this key and culture. Callers that
        /// need a stable value across a Culture change should keep the string they received.
        /// </summary>
        internal static string Description_TransactionTimeout {
            get {
                return ResourceManager.GetString("Description_TransactionTimeout", resourceCulture);
            }
        }

        internal static string Description_UseCurrentSchema {
            get {
                return ResourceManager.GetString("Description_UseCurrentSchema", resourceCulture);
            }
        }

        internal static string Description_ValidateServerCertificate {
            get {
                return ResourceManager.GetString("Description_ValidateServerCertificate", resourceCulture);
            }
        }

        internal static string EMPTY_DATABASE_NAME {
            get {
                return ResourceManager.GetString("EMPTY_DATABASE_NAME", resourceCulture);
            }
        }

        internal static string ENLIST_FAILED {
            get {
                return ResourceManager.GetString("ENLIST_FAILED", resourceCulture);
            }
        }

        /// <summary>
        /// The GSS_-prefixed keys start here, and those beginning GSS_KRB5 continue to
        /// GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG. Look-alike names such as GSS_KRB5_PREAUTH_FAILED and
        /// GSS_KRB5KDC_ERR_PREAUTH_FAILED are separate keys and may return different text.
        /// </summary>
        internal static string GSS_ERROR {
            get {
                return ResourceManager.GetString("GSS_ERROR", resourceCulture);
            }
        }

        internal static string GSS_KRB5_APPL_EXPIRED {
            get {
                return ResourceManager.GetString("GSS_KRB5_APPL_EXPIRED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_BAD_ENCTYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_BAD_ENCTYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_BAD_KEYSIZE {
            get {
                return ResourceManager.GetString("GSS_KRB5_BAD_KEYSIZE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_BAD_MSIZE {
            get {
                return ResourceManager.GetString("GSS_KRB5_BAD_MSIZE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_BADMSGTYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_BADMSGTYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_BADNAME {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_BADNAME", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_END {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_END", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_FORMAT {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_FORMAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_IO {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_IO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_NOMEM {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_NOMEM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_NOTFOUND {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_NOTFOUND", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_TYPE_EXISTS {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_TYPE_EXISTS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_UNKNOWN_TYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_UNKNOWN_TYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CC_WRITE {
            get {
                return ResourceManager.GetString("GSS_KRB5_CC_WRITE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CCACHE_BADVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5_CCACHE_BADVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CHPW_FAIL {
            get {
                return ResourceManager.GetString("GSS_KRB5_CHPW_FAIL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CHPW_PWDNULL {
            get {
                return ResourceManager.GetString("GSS_KRB5_CHPW_PWDNULL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CONFIG_BADFORMAT {
            get {
                return ResourceManager.GetString("GSS_KRB5_CONFIG_BADFORMAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CONFIG_CANTOPEN {
            get {
                return ResourceManager.GetString("GSS_KRB5_CONFIG_CANTOPEN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CONFIG_ETYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5_CONFIG_ETYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CONFIG_NODEFREALM {
            get {
                return ResourceManager.GetString("GSS_KRB5_CONFIG_NODEFREALM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CONFIG_NOTENUFSPACE {
            get {
                return ResourceManager.GetString("GSS_KRB5_CONFIG_NOTENUFSPACE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_CRYPTO_INTERNAL {
            get {
                return ResourceManager.GetString("GSS_KRB5_CRYPTO_INTERNAL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_EAI_FAIL {
            get {
                return ResourceManager.GetString("GSS_KRB5_EAI_FAIL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_EAI_NODATA {
            get {
                return ResourceManager.GetString("GSS_KRB5_EAI_NODATA", resourceCulture);
            }
        }

        internal static string GSS_KRB5_EAI_NONAME {
            get {
                return ResourceManager.GetString("GSS_KRB5_EAI_NONAME", resourceCulture);
            }
        }

        internal static string GSS_KRB5_EAI_SERVICE {
            get {
                return ResourceManager.GetString("GSS_KRB5_EAI_SERVICE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_ERR_BAD_HOSTNAME {
            get {
                return ResourceManager.GetString("GSS_KRB5_ERR_BAD_HOSTNAME", resourceCulture);
            }
        }

        internal static string GSS_KRB5_ERR_HOST_REALM_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5_ERR_HOST_REALM_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_ERR_NUMERIC_REALM {
            get {
                return ResourceManager.GetString("GSS_KRB5_ERR_NUMERIC_REALM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_ERR_RCSID {
            get {
                return ResourceManager.GetString("GSS_KRB5_ERR_RCSID", resourceCulture);
            }
        }

        internal static string GSS_KRB5_FCC_INTERNAL {
            get {
                return ResourceManager.GetString("GSS_KRB5_FCC_INTERNAL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_FCC_NOFILE {
            get {
                return ResourceManager.GetString("GSS_KRB5_FCC_NOFILE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_FCC_PERM {
            get {
                return ResourceManager.GetString("GSS_KRB5_FCC_PERM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_FWD_BAD_PRINCIPAL {
            get {
                return ResourceManager.GetString("GSS_KRB5_FWD_BAD_PRINCIPAL", resourceCulture);
            }
        }

        internal static string GSS_KRB5_GET_IN_TKT_LOOP {
            get {
                return ResourceManager.GetString("GSS_KRB5_GET_IN_TKT_LOOP", resourceCulture);
            }
        }

        internal static string GSS_KRB5_IN_TKT_REALM_MISMATCH {
            get {
                return ResourceManager.GetString("GSS_KRB5_IN_TKT_REALM_MISMATCH", resourceCulture);
            }
        }

        internal static string GSS_KRB5_INVALID_FLAGS {
            get {
                return ResourceManager.GetString("GSS_KRB5_INVALID_FLAGS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KDC_UNREACH {
            get {
                return ResourceManager.GetString("GSS_KRB5_KDC_UNREACH", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KDCREP_MODIFIED {
            get {
                return ResourceManager.GetString("GSS_KRB5_KDCREP_MODIFIED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KDCREP_SKEW {
            get {
                return ResourceManager.GetString("GSS_KRB5_KDCREP_SKEW", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KEYTAB_BADVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5_KEYTAB_BADVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_BADNAME {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_BADNAME", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_END {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_END", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_FORMAT {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_FORMAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_IOERR {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_IOERR", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_KVNONOTFOUND {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_KVNONOTFOUND", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_NAME_TOOLONG {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_NAME_TOOLONG", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_NOTFOUND {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_NOTFOUND", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_NOWRITE {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_NOWRITE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_TYPE_EXISTS {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_TYPE_EXISTS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_KT_UNKNOWN_TYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_KT_UNKNOWN_TYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LIB_EXPIRED {
            get {
                return ResourceManager.GetString("GSS_KRB5_LIB_EXPIRED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LIBOS_BADLOCKFLAG {
            get {
                return ResourceManager.GetString("GSS_KRB5_LIBOS_BADLOCKFLAG", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LIBOS_BADPWDMATCH {
            get {
                return ResourceManager.GetString("GSS_KRB5_LIBOS_BADPWDMATCH", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LIBOS_CANTREADPWD {
            get {
                return ResourceManager.GetString("GSS_KRB5_LIBOS_CANTREADPWD", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LIBOS_PWDINTR {
            get {
                return ResourceManager.GetString("GSS_KRB5_LIBOS_PWDINTR", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LNAME_BADFORMAT {
            get {
                return ResourceManager.GetString("GSS_KRB5_LNAME_BADFORMAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LNAME_CANTOPEN {
            get {
                return ResourceManager.GetString("GSS_KRB5_LNAME_CANTOPEN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_LNAME_NOTRANS {
            get {
                return ResourceManager.GetString("GSS_KRB5_LNAME_NOTRANS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_MUTUAL_FAILED {
            get {
                return ResourceManager.GetString("GSS_KRB5_MUTUAL_FAILED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NO_2ND_TKT {
            get {
                return ResourceManager.GetString("GSS_KRB5_NO_2ND_TKT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NO_LOCALNAME {
            get {
                return ResourceManager.GetString("GSS_KRB5_NO_LOCALNAME", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NO_TKT_IN_RLM {
            get {
                return ResourceManager.GetString("GSS_KRB5_NO_TKT_IN_RLM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NO_TKT_SUPPLIED {
            get {
                return ResourceManager.GetString("GSS_KRB5_NO_TKT_SUPPLIED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NOCREDS_SUPPLIED {
            get {
                return ResourceManager.GetString("GSS_KRB5_NOCREDS_SUPPLIED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_NOPERM_ETYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_NOPERM_ETYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_OBSOLETE_FN {
            get {
                return ResourceManager.GetString("GSS_KRB5_OBSOLETE_FN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PARSE_ILLCHAR {
            get {
                return ResourceManager.GetString("GSS_KRB5_PARSE_ILLCHAR", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PARSE_MALFORMED {
            get {
                return ResourceManager.GetString("GSS_KRB5_PARSE_MALFORMED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PREAUTH_BAD_TYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_PREAUTH_BAD_TYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PREAUTH_FAILED {
            get {
                return ResourceManager.GetString("GSS_KRB5_PREAUTH_FAILED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PREAUTH_NO_KEY {
            get {
                return ResourceManager.GetString("GSS_KRB5_PREAUTH_NO_KEY", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PRINC_NOMATCH {
            get {
                return ResourceManager.GetString("GSS_KRB5_PRINC_NOMATCH", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PROG_ATYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5_PROG_ATYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PROG_ETYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5_PROG_ETYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PROG_KEYTYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5_PROG_KEYTYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5_PROG_SUMTYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5_PROG_SUMTYPE_NOSUPP", resourceCulture);
            }
        }

        /// <summary>
        /// GSS_KRB5_RC_IO and the GSS_KRB5_RC_IO_ keys after it are distinct entries. The manager
        /// matches whole names only, so the shorter key never finds the longer ones.
        /// </summary>
        internal static string GSS_KRB5_RC_IO {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_EOF {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_EOF", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_IO {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_IO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_MALLOC {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_MALLOC", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_PERM {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_PERM", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_SPACE {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_SPACE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_IO_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_IO_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_MALLOC {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_MALLOC", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_NOIO {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_NOIO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_PARSE {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_PARSE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_REPLAY {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_REPLAY", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_REQUIRED {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_REQUIRED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_TYPE_EXISTS {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_TYPE_EXISTS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_TYPE_NOTFOUND {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_TYPE_NOTFOUND", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RC_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5_RC_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_RCACHE_BADVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5_RCACHE_BADVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5_REALM_CANT_RESOLVE {
            get {
                return ResourceManager.GetString("GSS_KRB5_REALM_CANT_RESOLVE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_REALM_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5_REALM_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SAM_UNSUPPORTED {
            get {
                return ResourceManager.GetString("GSS_KRB5_SAM_UNSUPPORTED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SENDAUTH_BADAPPLVERS {
            get {
                return ResourceManager.GetString("GSS_KRB5_SENDAUTH_BADAPPLVERS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SENDAUTH_BADAUTHVERS {
            get {
                return ResourceManager.GetString("GSS_KRB5_SENDAUTH_BADAUTHVERS", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SENDAUTH_BADRESPONSE {
            get {
                return ResourceManager.GetString("GSS_KRB5_SENDAUTH_BADRESPONSE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SENDAUTH_REJECTED {
            get {
                return ResourceManager.GetString("GSS_KRB5_SENDAUTH_REJECTED", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SERVICE_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5_SERVICE_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_SNAME_UNSUPP_NAMETYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_SNAME_UNSUPP_NAMETYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_TKT_NOT_FORWARDABLE {
            get {
                return ResourceManager.GetString("GSS_KRB5_TKT_NOT_FORWARDABLE", resourceCulture);
            }
        }

        internal static string GSS_KRB5_TRANS_BADFORMAT {
            get {
                return ResourceManager.GetString("GSS_KRB5_TRANS_BADFORMAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5_TRANS_CANTOPEN {
            get {
                return ResourceManager.GetString("GSS_KRB5_TRANS_CANTOPEN", resourceCulture);
            }
        }

        internal static string GSS_KRB5_WRONG_ETYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5_WRONG_ETYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5DES_BAD_KEYPAR {
            get {
                return ResourceManager.GetString("GSS_KRB5DES_BAD_KEYPAR", resourceCulture);
            }
        }

        internal static string GSS_KRB5DES_WEAK_KEY {
            get {
                return ResourceManager.GetString("GSS_KRB5DES_WEAK_KEY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_BAD_PVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_BAD_PVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_BADOPTION {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_BADOPTION", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_C_OLD_MAST_KVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_C_PRINCIPAL_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_CANNOT_POSTDATE {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_CANNOT_POSTDATE", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_CLIENT_NOTYET {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_CLIENT_NOTYET", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_CLIENT_REVOKED {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_CLIENT_REVOKED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_ETYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_ETYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_KEY_EXP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_KEY_EXP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_NAME_EXP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_NAME_EXP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_NEVER_VALID {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_NEVER_VALID", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_NULL_KEY {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_NULL_KEY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_PADATA_TYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_POLICY {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_POLICY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_PREAUTH_FAILED {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_PREAUTH_FAILED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_PREAUTH_REQUIRED {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_PREAUTH_REQUIRED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_PRINCIPAL_NOT_UNIQUE", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_S_OLD_MAST_KVNO", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_S_PRINCIPAL_UNKNOWN", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_SERVER_NOMATCH {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_SERVER_NOMATCH", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_SERVICE_EXP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_SERVICE_EXP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_SERVICE_NOTYET {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_SERVICE_NOTYET", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_SERVICE_REVOKED {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_SERVICE_REVOKED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_SUMTYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_TGT_REVOKED {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_TGT_REVOKED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KDC_ERR_TRTYPE_NOSUPP {
            get {
                return ResourceManager.GetString("GSS_KRB5KDC_ERR_TRTYPE_NOSUPP", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BAD_INTEGRITY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADADDR {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADADDR", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADDIRECTION {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADDIRECTION", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADKEYVER {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADKEYVER", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADMATCH {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADMATCH", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADORDER {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADORDER", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADSEQ {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADSEQ", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_BADVERSION {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_BADVERSION", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_ILL_CR_TKT {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_ILL_CR_TKT", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_INAPP_CKSUM {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_INAPP_CKSUM", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_METHOD {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_METHOD", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_MODIFIED {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_MODIFIED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_MSG_TYPE {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_MSG_TYPE", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_MUT_FAIL {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_MUT_FAIL", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_NOKEY {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_NOKEY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_NOT_US {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_NOT_US", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_REPEAT {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_REPEAT", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_SKEW {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_SKEW", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_TKT_EXPIRED {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_TKT_EXPIRED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_TKT_INVALID {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_TKT_INVALID", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_TKT_NYV {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_TKT_NYV", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_ERR_V4_REPLY {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_ERR_V4_REPLY", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_PATH_NOT_ACCEPTED", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_AP_WRONG_PRINC {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_AP_WRONG_PRINC", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_ERR_FIELD_TOOLONG {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_ERR_FIELD_TOOLONG", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_ERR_GENERIC {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_ERR_GENERIC", resourceCulture);
            }
        }

        internal static string GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG {
            get {
                return ResourceManager.GetString("GSS_KRB5KRB_ERR_RESPONSE_TOO_BIG", resourceCulture);
            }
        }

        /// <summary>
        /// Keys without the GSS_ prefix resume here. They use the same shared manager and culture
        /// as every other getter.
        /// </summary>
        internal static string HELPER_NOT_FOUND {
            get {
                return ResourceManager.GetString("HELPER_NOT_FOUND", resourceCulture);
            }
        }

        internal static string INVALID_COLUMN_INDEX {
            get {
                return ResourceManager.GetString("INVALID_COLUMN_INDEX", resourceCulture);
            }
        }

        internal static string INVALID_CONNECTION_OPTION_VALUE {
            get {
                return ResourceManager.GetString("INVALID_CONNECTION_OPTION_VALUE", resourceCulture);
            }
        }

        internal static string INVALID_ENUMERATION_VALUE {
            get {
                return ResourceManager.GetString("INVALID_ENUMERATION_VALUE", resourceCulture);
            }
        }

        internal static string INVALID_MIN_MAX_POOL_SIZE_VALUES {
            get {
                return ResourceManager.GetString("INVALID_MIN_MAX_POOL_SIZE_VALUES", resourceCulture);
            }
        }

        internal static string INVALID_OFFSET_VALUE {
            get {
                return ResourceManager.GetString("INVALID_OFFSET_VALUE", resourceCulture);
            }
        }

        internal static string INVALID_PARAMETER_DBTYPE {
            get {
                return ResourceManager.GetString("INVALID_PARAMETER_DBTYPE", resourceCulture);
            }
        }

        internal static string INVALID_PARAMETER_DIRECTION {
            get {
                return ResourceManager.GetString("INVALID_PARAMETER_DIRECTION", resourceCulture);
            }
        }

        internal static string INVALID_PARAMETER_SIZE {
            get {
                return ResourceManager.GetString("INVALID_PARAMETER_SIZE", resourceCulture);
            }
        }

        internal static string INVALID_PARAMETER_SOURCE {
            get {
                return ResourceManager.GetString("INVALID_PARAMETER_SOURCE", resourceCulture);
            }
        }

        internal static string INVALID_SIZE_VALUE {
            get {
                return ResourceManager.GetString("INVALID_SIZE_VALUE", resourceCulture);
            }
        }

        internal static string KEYWORD_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("KEYWORD_NOT_SUPPORTED", resourceCulture);
            }
        }

        internal static string MISSING_RESTRICTION_DEFAULT {
            get {
                return ResourceManager.GetString("MISSING_RESTRICTION_DEFAULT", resourceCulture);
            }
        }

        internal static string MUTUALLY_EXCLUSIVE_OPTIONS {
            get {
                return ResourceManager.GetString("MUTUALLY_EXCLUSIVE_OPTIONS", resourceCulture);
            }
        }

        internal static string NAMED_PARAMETER_MARKER_MISMATCH {
            get {
                return ResourceManager.GetString("NAMED_PARAMETER_MARKER_MISMATCH", resourceCulture);
            }
        }

        internal static string NEED_ADAPTER {
            get {
                return ResourceManager.GetString("NEED_ADAPTER", resourceCulture);
            }
        }

        internal static string NO_DTC_INSTALLATION {
            get {
                return ResourceManager.GetString("NO_DTC_INSTALLATION", resourceCulture);
            }
        }

        internal static string NO_DTC_LICENSE {
            get {
                return ResourceManager.GetString("NO_DTC_LICENSE", resourceCulture);
            }
        }

        internal static string NO_DTC_SUPPORT_PLATFORM {
            get {
                return ResourceManager.GetString("NO_DTC_SUPPORT_PLATFORM", resourceCulture);
            }
        }

        internal static string NO_DTC_TRANSACTION {
            get {
                return ResourceManager.GetString("NO_DTC_TRANSACTION", resourceCulture);
            }
        }

        /// <summary>
        /// GetString throws InvalidOperationException if the entry exists but its value is not a
        /// string, so this key must map to string data in the resources.
        /// </summary>
        internal static string NO_PARALLEL_TRANSACTIONS {
            get {
                return ResourceManager.GetString("NO_PARALLEL_TRANSACTIONS", resourceCulture);
            }
        }

        internal static string OBJECT_DISPOSED {
            get {
                return ResourceManager.GetString("OBJECT_DISPOSED", resourceCulture);
            }
        }

        internal static string ODBC_CALL_ESCAPE_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("ODBC_CALL_ESCAPE_NOT_SUPPORTED", resourceCulture);
            }
        }

        internal static string OPEN_CONNECTION_PROPERTY_SET {
            get {
                return ResourceManager.GetString("OPEN_CONNECTION_PROPERTY_SET", resourceCulture);
            }
        }

        internal static string PREPARE_REQUIRES_PARAM_SIZE {
            get {
                return ResourceManager.GetString("PREPARE_REQUIRES_PARAM_SIZE", resourceCulture);
            }
        }

        internal static string PREPARE_REQUIRES_PARAM_TYPE {
            get {
                return ResourceManager.GetString("PREPARE_REQUIRES_PARAM_TYPE", resourceCulture);
            }
        }

        internal static string QUERY_FAILED {
            get {
                return ResourceManager.GetString("QUERY_FAILED", resourceCulture);
            }
        }

        internal static string READER_ALREADY_ACTIVE_FOR_CONNECTION {
            get {
                return ResourceManager.GetString("READER_ALREADY_ACTIVE_FOR_CONNECTION", resourceCulture);
            }
        }

        internal static string READER_NOT_ON_ROW {
            get {
                return ResourceManager.GetString("READER_NOT_ON_ROW", resourceCulture);
            }
        }

        internal static string READER_OPEN {
            get {
                return ResourceManager.GetString("READER_OPEN", resourceCulture);
            }
        }

        internal static string REQUIRED_ARGUMENT_WAS_NULL {
            get {
                return ResourceManager.GetString("REQUIRED_ARGUMENT_WAS_NULL", resourceCulture);
            }
        }

        internal static string REQUIRED_RESTRICTION_NOT_SPECIFIED {
            get {
                return ResourceManager.GetString("REQUIRED_RESTRICTION_NOT_SPECIFIED", resourceCulture);
            }
        }

        internal static string SUPERSEDED_OPTIONS_CANT_COEXIST {
            get {
                return ResourceManager.GetString("SUPERSEDED_OPTIONS_CANT_COEXIST", resourceCulture);
            }
        }

        internal static string TOO_MANY_RESTRICTIONS {
            get {
                return ResourceManager.GetString("TOO_MANY_RESTRICTIONS", resourceCulture);
            }
        }

        internal static string TRANSACTION_CONNECTION_MISMATCH {
            get {
                return ResourceManager.GetString("TRANSACTION_CONNECTION_MISMATCH", resourceCulture);
            }
        }

        internal static string TRANSACTION_PRESENT {
            get {
                return ResourceManager.GetString("TRANSACTION_PRESENT", resourceCulture);
            }
        }

        /// <summary>
        /// The key is used exactly as spelled. The resource entry must carry this same spelling, or
        /// the getter returns null.
        /// </summary>
        internal static string TRANSACTION_REQURED {
            get {
                return ResourceManager.GetString("TRANSACTION_REQURED", resourceCulture);
            }
        }

        internal static string TRANSACTION_ZOMBIED {
            get {
                return ResourceManager.GetString("TRANSACTION_ZOMBIED", resourceCulture);
            }
        }

        internal static string TXN_NOT_ACTIVE {
            get {
                return ResourceManager.GetString("TXN_NOT_ACTIVE", resourceCulture);
            }
        }

        internal static string UNABLE_TO_LOAD_ASSEMBLY {
            get {
                return ResourceManager.GetString("UNABLE_TO_LOAD_ASSEMBLY", resourceCulture);
            }
        }

        internal static string UNABLE_TO_LOAD_METHOD {
            get {
                return ResourceManager.GetString("UNABLE_TO_LOAD_METHOD", resourceCulture);
            }
        }

        internal static string UNABLE_TO_LOAD_TYPE {
            get {
                return ResourceManager.GetString("UNABLE_TO_LOAD_TYPE", resourceCulture);
            }
        }

        internal static string UNDEFINED_COLLECTION {
            get {
                return ResourceManager.GetString("UNDEFINED_COLLECTION", resourceCulture);
            }
        }

        internal static string UNSUPPORTED_PARAMETER_MODE {
            get {
                return ResourceManager.GetString("UNSUPPORTED_PARAMETER_MODE", resourceCulture);
            }
        }

        internal static string UNSUPPORTED_VERSION {
            get {
                return ResourceManager.GetString("UNSUPPORTED_VERSION", resourceCulture);
            }
        }

        /// <summary>
        /// The UT_GSS_ keys form the last group and run to the end of the class. They are looked up
        /// independently of the GSS_ keys above, so UT_GSS_NO_CRED and GSS_KRB5_NOCREDS_SUPPLIED
        /// are separate entries.
        /// </summary>
        internal static string UT_GSS_BAD_BINDINGS {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_BINDINGS", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_MECH {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_MECH", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_NAME {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_NAME", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_NAMETYPE {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_NAMETYPE", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_QOP {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_QOP", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_SIG {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_SIG", resourceCulture);
            }
        }

        internal static string UT_GSS_BAD_STATUS {
            get {
                return ResourceManager.GetString("UT_GSS_BAD_STATUS", resourceCulture);
            }
        }

        internal static string UT_GSS_BUFFER_OVERFLOW {
            get {
                return ResourceManager.GetString("UT_GSS_BUFFER_OVERFLOW", resourceCulture);
            }
        }

        internal static string UT_GSS_CONTEXT_EXPIRED {
            get {
                return ResourceManager.GetString("UT_GSS_CONTEXT_EXPIRED", resourceCulture);
            }
        }

        internal static string UT_GSS_CREDENTIALS_EXPIRED {
            get {
                return ResourceManager.GetString("UT_GSS_CREDENTIALS_EXPIRED", resourceCulture);
            }
        }

        internal static string UT_GSS_DEFECTIVE_CREDENTIAL {
            get {
                return ResourceManager.GetString("UT_GSS_DEFECTIVE_CREDENTIAL", resourceCulture);
            }
        }

        internal static string UT_GSS_DEFECTIVE_TOKEN {
            get {
                return ResourceManager.GetString("UT_GSS_DEFECTIVE_TOKEN", resourceCulture);
            }
        }

        internal static string UT_GSS_DUPLICATE_ELEMENT {
            get {
                return ResourceManager.GetString("UT_GSS_DUPLICATE_ELEMENT", resourceCulture);
            }
        }

        internal static string UT_GSS_FAILURE {
            get {
                return ResourceManager.GetString("UT_GSS_FAILURE", resourceCulture);
            }
        }

        internal static string UT_GSS_NAME_NOT_MN {
            get {
                return ResourceManager.GetString("UT_GSS_NAME_NOT_MN", resourceCulture);
            }
        }

        internal static string UT_GSS_NO_CONTEXT {
            get {
                return ResourceManager.GetString("UT_GSS_NO_CONTEXT", resourceCulture);
            }
        }

        internal static string UT_GSS_NO_CRED {
            get {
                return ResourceManager.GetString("UT_GSS_NO_CRED", resourceCulture);
            }
        }

        internal static string UT_GSS_NO_SERVICE_PRINCIPLE {
            get {
                return ResourceManager.GetString("UT_GSS_NO_SERVICE_PRINCIPLE", resourceCulture);
            }
        }

        internal static string UT_GSS_UNAUTHORIZED {
            get {
                return ResourceManager.GetString("UT_GSS_UNAUTHORIZED", resourceCulture);
            }
        }

        /// <summary>
        /// Last getter in the class. The GeneratedCode attribute marks it as
        /// StronglyTypedResourceBuilder output, which is rebuilt from the resource file's entries;
        /// a new message needs a resource entry plus a matching property whose literal equals that
        /// entry's name.
        /// </summary>
        internal static string UT_GSS_UNAVAILABLE {
            get {
                return ResourceManager.GetString("UT_GSS_UNAVAILABLE", resourceCulture);
            }
        }
    }
}
