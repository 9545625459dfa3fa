namespace JalroNia.Oracle
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class OracleStrings
    {
        private static ResourceManager resourceManager_0;
        private static CultureInfo cultureInfo_0;

        internal OracleStrings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceManager_0, null))
                {
                    ResourceManager manager = new ResourceManager("Data.Oracle.OracleStrings", typeof(OracleStrings).Assembly);
                    resourceManager_0 = manager;
                }
                return resourceManager_0;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return cultureInfo_0;
            }
            set
            {
                cultureInfo_0 = value;
            }
        }

        internal static string BAD_SERVER_TYPE
        {
            get
            {
                return ResourceManager.GetString("BAD_SERVER_TYPE", cultureInfo_0);
            }
        }

        internal static string CANNOT_CHANGE_PWD_WITH_AUTHENTICATION_METHOD
        {
            get
            {
                return ResourceManager.GetString("CANNOT_CHANGE_PWD_WITH_AUTHENTICATION_METHOD", cultureInfo_0);
            }
        }

        internal static string CANNOT_CHANGE_PWD_WITH_WIRE_PROTOCOL_VERSION
        {
            get
            {
                return ResourceManager.GetString("CANNOT_CHANGE_PWD_WITH_WIRE_PROTOCOL_VERSION", cultureInfo_0);
            }
        }

        internal static string CANNOT_PARSE_ENCODED_TICKET
        {
            get
            {
                return ResourceManager.GetString("CANNOT_PARSE_ENCODED_TICKET", cultureInfo_0);
            }
        }

        internal static string CANNOT_USE_LONG_WITH_ARRAY_BIND
        {
            get
            {
                return ResourceManager.GetString("CANNOT_USE_LONG_WITH_ARRAY_BIND", cultureInfo_0);
            }
        }

        internal static string CANNOT_USE_LONG_WITH_SP
        {
            get
            {
                return ResourceManager.GetString("CANNOT_USE_LONG_WITH_SP", cultureInfo_0);
            }
        }

        internal static string CANNOT_USE_OUT_PARMS_WITH_ARRAY_BIND
        {
            get
            {
                return ResourceManager.GetString("CANNOT_USE_OUT_PARMS_WITH_ARRAY_BIND", cultureInfo_0);
            }
        }

        internal static string CANT_CONVERT
        {
            get
            {
                return ResourceManager.GetString("CANT_CONVERT", cultureInfo_0);
            }
        }

        internal static string Category_TNSNamesConnection
        {
            get
            {
                return ResourceManager.GetString("Category_TNSNamesConnection", cultureInfo_0);
            }
        }

        internal static string COMMUNICATION_LINK_FAILURE
        {
            get
            {
                return ResourceManager.GetString("COMMUNICATION_LINK_FAILURE", cultureInfo_0);
            }
        }

        internal static string CONFLICT_ADDRESS
        {
            get
            {
                return ResourceManager.GetString("CONFLICT_ADDRESS", cultureInfo_0);
            }
        }

        internal static string CONFLICT_SID
        {
            get
            {
                return ResourceManager.GetString("CONFLICT_SID", cultureInfo_0);
            }
        }

        internal static string CONNECT_FAILOVER_OCCURRED
        {
            get
            {
                return ResourceManager.GetString("CONNECT_FAILOVER_OCCURRED", cultureInfo_0);
            }
        }

        internal static string COUNTER_CATEGORY_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("COUNTER_CATEGORY_DESCRIPTION", cultureInfo_0);
            }
        }

        internal static string DATA_TYPE_NOT_SUPPORTED
        {
            get
            {
                return ResourceManager.GetString("DATA_TYPE_NOT_SUPPORTED", cultureInfo_0);
            }
        }

        internal static string Description_AccountingInfo
        {
            get
            {
                return ResourceManager.GetString("Description_AccountingInfo", cultureInfo_0);
            }
        }

        internal static string Description_ApplicationName
        {
            get
            {
                return ResourceManager.GetString("Description_ApplicationName", cultureInfo_0);
            }
        }

        internal static string Description_ArraySendSize
        {
            get
            {
                return ResourceManager.GetString("Description_ArraySendSize", cultureInfo_0);
            }
        }

        internal static string Description_AuthenticationMethod
        {
            get
            {
                return ResourceManager.GetString("Description_AuthenticationMethod", cultureInfo_0);
            }
        }

        internal static string Description_BatchUpdateBehavior
        {
            get
            {
                return ResourceManager.GetString("Description_BatchUpdateBehavior", cultureInfo_0);
            }
        }

        internal static string Description_CertificateStoreLocation
        {
            get
            {
                return ResourceManager.GetString("Description_CertificateStoreLocation", cultureInfo_0);
            }
        }

        internal static string Description_ClientHostName
        {
            get
            {
                return ResourceManager.GetString("Description_ClientHostName", cultureInfo_0);
            }
        }

        internal static string Description_ClientUser
        {
            get
            {
                return ResourceManager.GetString("Description_ClientUser", cultureInfo_0);
            }
        }

        internal static string Description_CodePageOverride
        {
            get
            {
                return ResourceManager.GetString("Description_CodePageOverride", cultureInfo_0);
            }
        }

        internal static string Description_CommitBehavior
        {
            get
            {
                return ResourceManager.GetString("Description_CommitBehavior", cultureInfo_0);
            }
        }

        internal static string Description_CursorDescriptionCache
        {
            get
            {
                return ResourceManager.GetString("Description_CursorDescriptionCache", cultureInfo_0);
            }
        }

        internal static string Description_DataSource
        {
            get
            {
                return ResourceManager.GetString("Description_DataSource", cultureInfo_0);
            }
        }

        internal static string Description_EnableServerResultCache
        {
            get
            {
                return ResourceManager.GetString("Description_EnableServerResultCache", cultureInfo_0);
            }
        }

        internal static string Description_EnableXA
        {
            get
            {
                return ResourceManager.GetString("Description_EnableXA", cultureInfo_0);
            }
        }

        internal static string Description_EncryptionMethod
        {
            get
            {
                return ResourceManager.GetString("Description_EncryptionMethod", cultureInfo_0);
            }
        }

        internal static string Description_FetchArraySize
        {
            get
            {
                return ResourceManager.GetString("Description_FetchArraySize", cultureInfo_0);
            }
        }

        internal static string Description_FloatingPointParameterBehavior
        {
            get
            {
                return ResourceManager.GetString("Description_FloatingPointParameterBehavior", cultureInfo_0);
            }
        }

        internal static string Description_Host
        {
            get
            {
                return ResourceManager.GetString("Description_Host", cultureInfo_0);
            }
        }

        internal static string Description_InitializationString
        {
            get
            {
                return ResourceManager.GetString("Description_InitializationString", cultureInfo_0);
            }
        }

        internal static string Description_NumberAsDouble
        {
            get
            {
                return ResourceManager.GetString("Description_NumberAsDouble", cultureInfo_0);
            }
        }

        internal static string Description_PacketBufferSize
        {
            get
            {
                return ResourceManager.GetString("Description_PacketBufferSize", cultureInfo_0);
            }
        }

        internal static string Description_Password
        {
            get
            {
                return ResourceManager.GetString("Description_Password", cultureInfo_0);
            }
        }

        internal static string Description_Port
        {
            get
            {
                return ResourceManager.GetString("Description_Port", cultureInfo_0);
            }
        }

        internal static string Description_ProcedureDescriptionCache
        {
            get
            {
                return ResourceManager.GetString("Description_ProcedureDescriptionCache", cultureInfo_0);
            }
        }

        internal static string Description_ProgramID
        {
            get
            {
                return ResourceManager.GetString("Description_ProgramID", cultureInfo_0);
            }
        }

        internal static string Description_RefCursorMode
        {
            get
            {
                return ResourceManager.GetString("Description_RefCursorMode", cultureInfo_0);
            }
        }

        internal static string Description_ServerType
        {
            get
            {
                return ResourceManager.GetString("Description_ServerType", cultureInfo_0);
            }
        }

        internal static string Description_ServiceName
        {
            get
            {
                return ResourceManager.GetString("Description_ServiceName", cultureInfo_0);
            }
        }

        internal static string Description_SessionDataUnit
        {
            get
            {
                return ResourceManager.GetString("Description_SessionDataUnit", cultureInfo_0);
            }
        }

        internal static string Description_SID
        {
            get
            {
                return ResourceManager.GetString("Description_SID", cultureInfo_0);
            }
        }

        internal static string Description_SupportLinks
        {
            get
            {
                return ResourceManager.GetString("Description_SupportLinks", cultureInfo_0);
            }
        }

        internal static string Description_TNSNamesFile
        {
            get
            {
                return ResourceManager.GetString("Description_TNSNamesFile", cultureInfo_0);
            }
        }

        internal static string Description_UserID
        {
            get
            {
                return ResourceManager.GetString("Description_UserID", cultureInfo_0);
            }
        }

        internal static string Description_UserIDPrivilege
        {
            get
            {
                return ResourceManager.GetString("Description_UserIDPrivilege", cultureInfo_0);
            }
        }

        internal static string Description_WireProtocolMode
        {
            get
            {
                return ResourceManager.GetString("Description_WireProtocolMode", cultureInfo_0);
            }
        }

        internal static string Description_WorkArounds
        {
            get
            {
                return ResourceManager.GetString("Description_WorkArounds", cultureInfo_0);
            }
        }

        internal static string GSS_CLIENT_NOT_ROOTED
        {
            get
            {
                return ResourceManager.GetString("GSS_CLIENT_NOT_ROOTED", cultureInfo_0);
            }
        }

        internal static string IMPERSONATION_NOT_ALLOWED
        {
            get
            {
                return ResourceManager.GetString("IMPERSONATION_NOT_ALLOWED", cultureInfo_0);
            }
        }

        internal static string IMPLICIT_REF_CURSOR_MODE
        {
            get
            {
                return ResourceManager.GetString("IMPLICIT_REF_CURSOR_MODE", cultureInfo_0);
            }
        }

        internal static string LINKS_ENLIST_CONFLICT
        {
            get
            {
                return ResourceManager.GetString("LINKS_ENLIST_CONFLICT", cultureInfo_0);
            }
        }

        internal static string MANUAL_ENLISTEMENT_DISABLED
        {
            get
            {
                return ResourceManager.GetString("MANUAL_ENLISTEMENT_DISABLED", cultureInfo_0);
            }
        }

        internal static string MAX_OUTPUT_ARRAY_COUNT_MISUSE
        {
            get
            {
                return ResourceManager.GetString("MAX_OUTPUT_ARRAY_COUNT_MISUSE", cultureInfo_0);
            }
        }

        internal static string MISSING_REQUIRED_KERBEROS_INFO
        {
            get
            {
                return ResourceManager.GetString("MISSING_REQUIRED_KERBEROS_INFO", cultureInfo_0);
            }
        }

        internal static string NET8_PROTOCOL_ERROR
        {
            get
            {
                return ResourceManager.GetString("NET8_PROTOCOL_ERROR", cultureInfo_0);
            }
        }

        internal static string NET8_PWDENCRYPTION_ERROR
        {
            get
            {
                return ResourceManager.GetString("NET8_PWDENCRYPTION_ERROR", cultureInfo_0);
            }
        }

        internal static string NO_TCP_ADDRESS_FOUND
        {
            get
            {
                return ResourceManager.GetString("NO_TCP_ADDRESS_FOUND", cultureInfo_0);
            }
        }

        internal static string ORACLE_BAD_DATA_TYPE
        {
            get
            {
                return ResourceManager.GetString("ORACLE_BAD_DATA_TYPE", cultureInfo_0);
            }
        }

        internal static string ORACLE_BAD_ISOLATION_LEVEL
        {
            get
            {
                return ResourceManager.GetString("ORACLE_BAD_ISOLATION_LEVEL", cultureInfo_0);
            }
        }

        internal static string ORACLE_BAD_PARAMETER_DIRECTION
        {
            get
            {
                return ResourceManager.GetString("ORACLE_BAD_PARAMETER_DIRECTION", cultureInfo_0);
            }
        }

        internal static string ORACLE_COMMAND_TEXT_NOT_SP
        {
            get
            {
                return ResourceManager.GetString("ORACLE_COMMAND_TEXT_NOT_SP", cultureInfo_0);
            }
        }

        internal static string ORACLE_COMMAND_TYPE_NOT_SP
        {
            get
            {
                return ResourceManager.GetString("ORACLE_COMMAND_TYPE_NOT_SP", cultureInfo_0);
            }
        }

        internal static string ORACLE_COMPILATION_ERRORS
        {
            get
            {
                return ResourceManager.GetString("ORACLE_COMPILATION_ERRORS", cultureInfo_0);
            }
        }

        internal static string ORACLE_LITERAL_FOR_INPUT_ONLY
        {
            get
            {
                return ResourceManager.GetString("ORACLE_LITERAL_FOR_INPUT_ONLY", cultureInfo_0);
            }
        }

        internal static string ORACLE_PARAMETER_COUNT_MISMATCH
        {
            get
            {
                return ResourceManager.GetString("ORACLE_PARAMETER_COUNT_MISMATCH", cultureInfo_0);
            }
        }

        internal static string ORACLE_SP_PARAMETER_COUNT_MISMATCH
        {
            get
            {
                return ResourceManager.GetString("ORACLE_SP_PARAMETER_COUNT_MISMATCH", cultureInfo_0);
            }
        }

        internal static string OS_AUTH_NOT_SUPPORTED
        {
            get
            {
                return ResourceManager.GetString("OS_AUTH_NOT_SUPPORTED", cultureInfo_0);
            }
        }

        internal static string OUTPUT_ARRAY_BIND_ONLY_FOR_SP
        {
            get
            {
                return ResourceManager.GetString("OUTPUT_ARRAY_BIND_ONLY_FOR_SP", cultureInfo_0);
            }
        }

        internal static string OVERLOAD_AMBIGOUS
        {
            get
            {
                return ResourceManager.GetString("OVERLOAD_AMBIGOUS", cultureInfo_0);
            }
        }

        internal static string OVERLOAD_NO_LITERALS
        {
            get
            {
                return ResourceManager.GetString("OVERLOAD_NO_LITERALS", cultureInfo_0);
            }
        }

        internal static string OVERLOAD_NOT_FOUND
        {
            get
            {
                return ResourceManager.GetString("OVERLOAD_NOT_FOUND", cultureInfo_0);
            }
        }

        internal static string OVERLOAD_REQUIRES_BIND_BY_NAME
        {
            get
            {
                return ResourceManager.GetString("OVERLOAD_REQUIRES_BIND_BY_NAME", cultureInfo_0);
            }
        }

        internal static string PLSQL_BOOLEAN_TYPE_NOT_SUPPORTED
        {
            get
            {
                return ResourceManager.GetString("PLSQL_BOOLEAN_TYPE_NOT_SUPPORTED", cultureInfo_0);
            }
        }

        internal static string PLSQL_RECORD_TYPE_NOT_SUPPORTED
        {
            get
            {
                return ResourceManager.GetString("PLSQL_RECORD_TYPE_NOT_SUPPORTED", cultureInfo_0);
            }
        }

        internal static string PROCEDURE_NOT_FOUND
        {
            get
            {
                return ResourceManager.GetString("PROCEDURE_NOT_FOUND", cultureInfo_0);
            }
        }

        internal static string REF_CURSOR_MUST_BE_NULL
        {
            get
            {
                return ResourceManager.GetString("REF_CURSOR_MUST_BE_NULL", cultureInfo_0);
            }
        }

        internal static string REF_CURSOR_NOT_FOR_SQL
        {
            get
            {
                return ResourceManager.GetString("REF_CURSOR_NOT_FOR_SQL", cultureInfo_0);
            }
        }

        internal static string RETURNING_INTO_FOR_DML_ONLY
        {
            get
            {
                return ResourceManager.GetString("RETURNING_INTO_FOR_DML_ONLY", cultureInfo_0);
            }
        }

        internal static string SERVER_ERROR_FOR_KERBEROS
        {
            get
            {
                return ResourceManager.GetString("SERVER_ERROR_FOR_KERBEROS", cultureInfo_0);
            }
        }

        internal static string SERVER_NAME_NOT_FOUND
        {
            get
            {
                return ResourceManager.GetString("SERVER_NAME_NOT_FOUND", cultureInfo_0);
            }
        }

        internal static string SOURCE_NAME
        {
            get
            {
                return ResourceManager.GetString("SOURCE_NAME", cultureInfo_0);
            }
        }

        internal static string TNS_GENERIC
        {
            get
            {
                return ResourceManager.GetString("TNS_GENERIC", cultureInfo_0);
            }
        }

        internal static string TNS_NAMES_ACCESS_ERROR
        {
            get
            {
                return ResourceManager.GetString("TNS_NAMES_ACCESS_ERROR", cultureInfo_0);
            }
        }

        internal static string TNS12170
        {
            get
            {
                return ResourceManager.GetString("TNS12170", cultureInfo_0);
            }
        }

        internal static string TNS12203
        {
            get
            {
                return ResourceManager.GetString("TNS12203", cultureInfo_0);
            }
        }

        internal static string TNS12500
        {
            get
            {
                return ResourceManager.GetString("TNS12500", cultureInfo_0);
            }
        }

        internal static string TNS12502
        {
            get
            {
                return ResourceManager.GetString("TNS12502", cultureInfo_0);
            }
        }

        internal static string TNS12504
        {
            get
            {
                return ResourceManager.GetString("TNS12504", cultureInfo_0);
            }
        }

        internal static string TNS12505
        {
            get
            {
                return ResourceManager.GetString("TNS12505", cultureInfo_0);
            }
        }

        internal static string TNS12509
        {
            get
            {
                return ResourceManager.GetString("TNS12509", cultureInfo_0);
            }
        }

        internal static string TNS12510
        {
            get
            {
                return ResourceManager.GetString("TNS12510", cultureInfo_0);
            }
        }

        internal static string TNS12512
        {
            get
            {
                return ResourceManager.GetString("TNS12512", cultureInfo_0);
            }
        }

        internal static string TNS12513
        {
            get
            {
                return ResourceManager.GetString("TNS12513", cultureInfo_0);
            }
        }

        internal static string TNS12514
        {
            get
            {
                return ResourceManager.GetString("TNS12514", cultureInfo_0);
            }
        }

        internal static string TNS12515
        {
            get
            {
                return ResourceManager.GetString("TNS12515", cultureInfo_0);
            }
        }

        internal static string TNS12516
        {
            get
            {
                return ResourceManager.GetString("TNS12516", cultureInfo_0);
            }
        }

        internal static string TNS12517
        {
            get
            {
                return ResourceManager.GetString("TNS12517", cultureInfo_0);
            }
        }

        internal static string TNS12518
        {
            get
            {
                return ResourceManager.GetString("TNS12518", cultureInfo_0);
            }
        }

        internal static string TNS12519
        {
            get
            {
                return ResourceManager.GetString("TNS12519", cultureInfo_0);
            }
        }

        internal static string TNS12520
        {
            get
            {
                return ResourceManager.GetString("TNS12520", cultureInfo_0);
            }
        }

        internal static string TNS542
        {
            get
            {
                return ResourceManager.GetString("TNS542", cultureInfo_0);
            }
        }

        internal static string TTC_NUMERIC_OVERFLOW
        {
            get
            {
                return ResourceManager.GetString("TTC_NUMERIC_OVERFLOW", cultureInfo_0);
            }
        }

        internal static string TTC_ORA_12645
        {
            get
            {
                return ResourceManager.GetString("TTC_ORA_12645", cultureInfo_0);
            }
        }

        internal static string TTC_ORA_12650
        {
            get
            {
                return ResourceManager.GetString("TTC_ORA_12650", cultureInfo_0);
            }
        }

        internal static string TTC_ORA_12656
        {
            get
            {
                return ResourceManager.GetString("TTC_ORA_12656", cultureInfo_0);
            }
        }

        internal static string TTC_ORA_12660
        {
            get
            {
                return ResourceManager.GetString("TTC_ORA_12660", cultureInfo_0);
            }
        }

        internal static string TTC_ORA_GEN
        {
            get
            {
                return ResourceManager.GetString("TTC_ORA_GEN", cultureInfo_0);
            }
        }

        internal static string TTC_UNEXPECTED_SERVICE
        {
            get
            {
                return ResourceManager.GetString("TTC_UNEXPECTED_SERVICE", cultureInfo_0);
            }
        }

        internal static string UID_AND_PWD_REQUIRED
        {
            get
            {
                return ResourceManager.GetString("UID_AND_PWD_REQUIRED", cultureInfo_0);
            }
        }

        internal static string UNABLE_TO_PARSE_TNSNAMES_FILE
        {
            get
            {
                return ResourceManager.GetString("UNABLE_TO_PARSE_TNSNAMES_FILE", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_AUTHENTICATION_METHOD
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_AUTHENTICATION_METHOD", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_BATCH_UPDATE_BEHAVIOR
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_BATCH_UPDATE_BEHAVIOR", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_CERTIFICATE_STORE_LOCATION
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_CERTIFICATE_STORE_LOCATION", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_COMMIT_BEHAVIOR
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_COMMIT_BEHAVIOR", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_ENCRYPTION_METHOD
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_ENCRYPTION_METHOD", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_ENLIST_BEHAVIOR
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_ENLIST_BEHAVIOR", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_FLOATING_POINT_PARAMETER_BEHAVIOR
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_FLOATING_POINT_PARAMETER_BEHAVIOR", cultureInfo_0);
            }
        }

        internal static string UNSUPPORTED_USER_ID_PRIVILEGE
        {
            get
            {
                return ResourceManager.GetString("UNSUPPORTED_USER_ID_PRIVILEGE", cultureInfo_0);
            }
        }

        internal static string USER_CANCELED_OPERATION
        {
            get
            {
                return ResourceManager.GetString("USER_CANCELED_OPERATION", cultureInfo_0);
            }
        }

        internal static string WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_AUTHENTICATION_METHOD
        {
            get
            {
                return ResourceManager.GetString("WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_AUTHENTICATION_METHOD", cultureInfo_0);
            }
        }

        internal static string WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_SERVER
        {
            get
            {
                return ResourceManager.GetString("WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_SERVER", cultureInfo_0);
            }
        }
    }
}
