/*
 * Gives the provider typed, read-only access to its localized message and description strings. One
 * static ResourceManager for the base name Sybase.Client.SybaseStrings in this assembly is built
 * on first use. Each string property asks it for the entry whose key is that property's own name,
 * using the shared Culture value. Because the manager and culture are static, setting Culture
 * changes the text every caller in the process gets. ValueConverter.GetMessage reads the same
 * ResourceManager by key with no culture, then falls back to a common table and finally to the key
 * itself when this one has no entry.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;

namespace Sybase.Client {
	/// <summary>
	/// DebuggerNonUserCode lets the debugger step over these accessors when only user code is being
	/// debugged.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode, global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class SybaseStrings {
		/// <summary>
		/// Null until the ResourceManager property first runs; after that it holds the single
		/// manager every lookup goes through.
		/// </summary>
		private static ResourceManager user_rm;
		/// <summary>
		/// Null by default, and GetString with a null culture uses the calling thread's
		/// CurrentUICulture, so strings follow each thread until a culture is set here.
		/// </summary>
		private static System.Globalization.CultureInfo user_culture;

		/// <summary>
		/// All members are static, so an instance carries no state; the constructor is internal and
		/// empty.
		/// </summary>
		internal SybaseStrings() {
		}

		/// <summary>
		/// EditorBrowsable Advanced hides this member from default completion lists in editors that
		/// honor the attribute.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager {
			get {
				// There is no lock here, so threads making the first call at the same moment can
				// each build a manager; the field keeps whichever was assigned last, and each
				// reads the same resources.
				if (object.ReferenceEquals(user_rm, null)) {
					// The base name must match the embedded resource name in this assembly; if no
					// resource set can be found for it, GetString throws
					// MissingManifestResourceException instead of returning null.
					ResourceManager temp = new ResourceManager("Sybase.Client.SybaseStrings", typeof(SybaseStrings).Assembly);
					user_rm = temp;
				}
				return user_rm;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get {
				// Returns only what was assigned here; null means no override, not the culture
				// actually in effect.
				return user_culture;
			}
			set {
				// Applies to every later lookup on every thread, since the field is static;
				// assigning null goes back to each thread's CurrentUICulture.
				user_culture = value;
			}
		}

		internal static string BAD_ISOLATION_LEVEL {
			get {
				// Every property follows this pattern: the key string repeats the property name.
				// Renaming the property leaves the lookup unchanged, but renaming the key or the
				// resource entry makes GetString return null for that string.
				return ResourceManager.GetString("BAD_ISOLATION_LEVEL", user_culture);
			}
		}

		internal static string CANNOT_ESTABLISH_CONNECTION {
			get {
				return ResourceManager.GetString("CANNOT_ESTABLISH_CONNECTION", user_culture);
			}
		}

		internal static string CANT_CLONE_WITH_ACTIVE_TRANSACTION {
			get {
				return ResourceManager.GetString("CANT_CLONE_WITH_ACTIVE_TRANSACTION", user_culture);
			}
		}

		internal static string CANT_ESTABLISH_SSL_CONNECTION {
			get {
				return ResourceManager.GetString("CANT_ESTABLISH_SSL_CONNECTION", user_culture);
			}
		}

		internal static string COMMUNICATION_LINK_FAILURE {
			get {
				return ResourceManager.GetString("COMMUNICATION_LINK_FAILURE", user_culture);
			}
		}

		internal static string COMPUTE_BY_NOT_SUPPORTED {
			get {
				return ResourceManager.GetString("COMPUTE_BY_NOT_SUPPORTED", user_culture);
			}
		}

		internal static string CONFLICT_ADDRESS {
			get {
				return ResourceManager.GetString("CONFLICT_ADDRESS", user_culture);
			}
		}

		internal static string CONNECTION_BUSY {
			get {
				return ResourceManager.GetString("CONNECTION_BUSY", user_culture);
			}
		}

		internal static string CONNECTION_FAILOVER {
			get {
				return ResourceManager.GetString("CONNECTION_FAILOVER", user_culture);
			}
		}

		internal static string COUNTER_CATEGORY_DESCRIPTION {
			get {
				return ResourceManager.GetString("COUNTER_CATEGORY_DESCRIPTION", user_culture);
			}
		}

		/// <summary>
		/// The Description_ keys form one prefixed group. Like the others, each is fetched from the
		/// manager on every access, because this class caches no strings.
		/// </summary>
		internal static string Description_ApplicationName {
			get {
				return ResourceManager.GetString("Description_ApplicationName", user_culture);
			}
		}

		internal static string Description_AuthenticationMethod {
			get {
				return ResourceManager.GetString("Description_AuthenticationMethod", user_culture);
			}
		}

		internal static string Description_BatchUpdateParameterLimit {
			get {
				return ResourceManager.GetString("Description_BatchUpdateParameterLimit", user_culture);
			}
		}

		internal static string Description_ClientHostName {
			get {
				return ResourceManager.GetString("Description_ClientHostName", user_culture);
			}
		}

		internal static string Description_CloneConnectionIfNeeded {
			get {
				return ResourceManager.GetString("Description_CloneConnectionIfNeeded", user_culture);
			}
		}

		internal static string Description_DatabaseName {
			get {
				return ResourceManager.GetString("Description_DatabaseName", user_culture);
			}
		}

		internal static string Description_EnableQuotedIdentifiers {
			get {
				return ResourceManager.GetString("Description_EnableQuotedIdentifiers", user_culture);
			}
		}

		internal static string Description_EnableXA {
			get {
				return ResourceManager.GetString("Description_EnableXA", user_culture);
			}
		}

		internal static string Description_EncryptionMethod {
			get {
				return ResourceManager.GetString("Description_EncryptionMethod", user_culture);
			}
		}

		internal static string Description_FetchBufferSize {
			get {
				return ResourceManager.GetString("Description_FetchBufferSize", user_culture);
			}
		}

		internal static string Description_Host {
			get {
				return ResourceManager.GetString("Description_Host", user_culture);
			}
		}

		internal static string Description_IncludeProcedureRowCount {
			get {
				return ResourceManager.GetString("Description_IncludeProcedureRowCount", user_culture);
			}
		}

		internal static string Description_InitializationString {
			get {
				return ResourceManager.GetString("Description_InitializationString", user_culture);
			}
		}

		internal static string Description_InterfacesFile {
			get {
				return ResourceManager.GetString("Description_InterfacesFile", user_culture);
			}
		}

		internal static string Description_LoadBalancing {
			get {
				return ResourceManager.GetString("Description_LoadBalancing", user_culture);
			}
		}

		internal static string Description_PacketSize {
			get {
				return ResourceManager.GetString("Description_PacketSize", user_culture);
			}
		}

		internal static string Description_Password {
			get {
				return ResourceManager.GetString("Description_Password", user_culture);
			}
		}

		internal static string Description_Port {
			get {
				return ResourceManager.GetString("Description_Port", user_culture);
			}
		}

		internal static string Description_ProgramID {
			get {
				return ResourceManager.GetString("Description_ProgramID", user_culture);
			}
		}

		internal static string Description_ReaderCloseBehavior {
			get {
				return ResourceManager.GetString("Description_ReaderCloseBehavior", user_culture);
			}
		}

		internal static string Description_SelectMethod {
			get {
				return ResourceManager.GetString("Description_SelectMethod", user_culture);
			}
		}

		internal static string Description_ServerName {
			get {
				return ResourceManager.GetString("Description_ServerName", user_culture);
			}
		}

		internal static string Description_ServicePrincipalName {
			get {
				return ResourceManager.GetString("Description_ServicePrincipalName", user_culture);
			}
		}

		internal static string Description_TCPNoDelay {
			get {
				return ResourceManager.GetString("Description_TCPNoDelay", user_culture);
			}
		}

		internal static string Description_TextSize {
			get {
				return ResourceManager.GetString("Description_TextSize", user_culture);
			}
		}

		internal static string Description_TightlyCoupledTransactions {
			get {
				return ResourceManager.GetString("Description_TightlyCoupledTransactions", user_culture);
			}
		}

		internal static string Description_UserID {
			get {
				return ResourceManager.GetString("Description_UserID", user_culture);
			}
		}

		internal static string Description_WorkArounds {
			get {
				return ResourceManager.GetString("Description_WorkArounds", user_culture);
			}
		}

		/// <summary>
		/// The upper-case keys resume here. An entry missing from the resources yields null, and
		/// callers receive that null unchanged.
		/// </summary>
		internal static string DISTRIBUTED_TRANSACTIONS_NOT_SUPPORTED {
			get {
				return ResourceManager.GetString("DISTRIBUTED_TRANSACTIONS_NOT_SUPPORTED", user_culture);
			}
		}

		internal static string ERROR_NEGOTIATED_LOGON {
			get {
				return ResourceManager.GetString("ERROR_NEGOTIATED_LOGON", user_culture);
			}
		}

		internal static string NAME_BINDING_UNSUPPORTED {
			get {
				return ResourceManager.GetString("NAME_BINDING_UNSUPPORTED", user_culture);
			}
		}

		internal static string NEED_USER_ID {
			get {
				return ResourceManager.GetString("NEED_USER_ID", user_culture);
			}
		}

		internal static string NO_INTERFACE_FILE {
			get {
				return ResourceManager.GetString("NO_INTERFACE_FILE", user_culture);
			}
		}

		internal static string NO_SERVER_NAME {
			get {
				return ResourceManager.GetString("NO_SERVER_NAME", user_culture);
			}
		}

		internal static string NULL_BIT_COLUMN {
			get {
				return ResourceManager.GetString("NULL_BIT_COLUMN", user_culture);
			}
		}

		internal static string PARAMETER_TOO_LONG {
			get {
				return ResourceManager.GetString("PARAMETER_TOO_LONG", user_culture);
			}
		}

		internal static string PARAMETERS_NOT_ENOUGH {
			get {
				return ResourceManager.GetString("PARAMETERS_NOT_ENOUGH", user_culture);
			}
		}

		internal static string SOURCE_NAME {
			get {
				return ResourceManager.GetString("SOURCE_NAME", user_culture);
			}
		}

		internal static string SSL_HANDSHAKE_FAILED {
			get {
				return ResourceManager.GetString("SSL_HANDSHAKE_FAILED", user_culture);
			}
		}

		/// <summary>
		/// Looked up separately from TIME_OUT_NO_CANCEL; GetString matches whole names, so neither
		/// key falls back to the other.
		/// </summary>
		internal static string TIME_OUT {
			get {
				return ResourceManager.GetString("TIME_OUT", user_culture);
			}
		}

		internal static string TIME_OUT_NO_CANCEL {
			get {
				return ResourceManager.GetString("TIME_OUT_NO_CANCEL", user_culture);
			}
		}

		internal static string UNHANDLED_DATA_TYPE {
			get {
				return ResourceManager.GetString("UNHANDLED_DATA_TYPE", user_culture);
			}
		}

		internal static string UNHANDLED_TOKEN_TYPE {
			get {
				return ResourceManager.GetString("UNHANDLED_TOKEN_TYPE", user_culture);
			}
		}

		internal static string UNSUPPORTED_AUTHENTICATION_METHOD {
			get {
				return ResourceManager.GetString("UNSUPPORTED_AUTHENTICATION_METHOD", user_culture);
			}
		}

		internal static string UNSUPPORTED_ENCRYPTION_METHOD {
			get {
				return ResourceManager.GetString("UNSUPPORTED_ENCRYPTION_METHOD", user_culture);
			}
		}

		internal static string UNSUPPORTED_ENLIST_BEHAVIOR {
			get {
				return ResourceManager.GetString("UNSUPPORTED_ENLIST_BEHAVIOR", user_culture);
			}
		}

		internal static string UNSUPPORTED_TYPE_FOR_BLOB {
			get {
				return ResourceManager.GetString("UNSUPPORTED_TYPE_FOR_BLOB", user_culture);
			}
		}
		
		/// <summary>
		/// To add a string, create both a resource entry and a property whose key matches it
		/// exactly, including case, since ResourceManager lookups are case-sensitive by default.
		/// </summary>
		internal static string USER_CANCEL_OPERATION {
			get {
				return ResourceManager.GetString("USER_CANCEL_OPERATION", user_culture);
			}
		}
	}
}
