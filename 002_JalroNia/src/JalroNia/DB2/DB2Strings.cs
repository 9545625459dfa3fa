namespace JalroNia.DB2
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
    internal partial class DB2Strings
    {
        private static System.Resources.ResourceManager cachedResourceManager;
        private static System.Globalization.CultureInfo resourceCulture;

        internal DB2Strings()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(cachedResourceManager, null))
                {
                    System.Resources.ResourceManager manager = new System.Resources.ResourceManager("JalroNia.DB2.DB2Strings", typeof(DB2Strings).Assembly);
                    cachedResourceManager = manager;
                }
                return cachedResourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ABNORMAL_EUOW
        {
            get
            {
                return ResourceManager.GetString("ABNORMAL_EUOW", resourceCulture);
            }
        }

        internal static string ACCRDB_FAILED
        {
            get
            {
                return ResourceManager.GetString("ACCRDB_FAILED", resourceCulture);
            }
        }

        internal static string BAD_DATA_TYPE
        {
            get
            {
                return ResourceManager.GetString("BAD_DATA_TYPE", resourceCulture);
            }
        }

        internal static string BEGIN_BIND_FAILED
        {
            get
            {
                return ResourceManager.GetString("BEGIN_BIND_FAILED", resourceCulture);
            }
        }

        internal static string BIND_PROCESS_ACTIVE
        {
            get
            {
                return ResourceManager.GetString("BIND_PROCESS_ACTIVE", resourceCulture);
            }
        }

        internal static string BIND_PROCESS_NOT_ACTIVE
        {
            get
            {
                return ResourceManager.GetString("BIND_PROCESS_NOT_ACTIVE", resourceCulture);
            }
        }

        internal static string Category_WorkLoadManagement
        {
            get
            {
                return ResourceManager.GetString("Category_WorkLoadManagement", resourceCulture);
            }
        }

        internal static string CMD_BATCH_CANNOT_BE_GENERATED
        {
            get
            {
                return ResourceManager.GetString("CMD_BATCH_CANNOT_BE_GENERATED", resourceCulture);
            }
        }

        internal static string CMD_SP_CANNOT_BE_GENERATED
        {
            get
            {
                return ResourceManager.GetString("CMD_SP_CANNOT_BE_GENERATED", resourceCulture);
            }
        }

        internal static string CMMRQS_RETURNED_SQLCODE
        {
            get
            {
                return ResourceManager.GetString("CMMRQS_RETURNED_SQLCODE", resourceCulture);
            }
        }

        internal static string COMMAND_CHECK_ERROR
        {
            get
            {
                return ResourceManager.GetString("COMMAND_CHECK_ERROR", resourceCulture);
            }
        }

        internal static string COMMAND_NOT_SUPPORTED
        {
            get
            {
                return ResourceManager.GetString("COMMAND_NOT_SUPPORTED", resourceCulture);
            }
        }

        internal static string COMMAND_VIOLATION
        {
            get
            {
                return ResourceManager.GetString("COMMAND_VIOLATION", resourceCulture);
            }
        }

        internal static string COMMIT_FAILED
        {
            get
            {
                return ResourceManager.GetString("COMMIT_FAILED", resourceCulture);
            }
        }

        internal static string COMMUNICATION_LINK_FAILURE
        {
            get
            {
                return ResourceManager.GetString("COMMUNICATION_LINK_FAILURE", resourceCulture);
            }
        }

        internal static string CONFLICT_DBENCRYPTION
        {
            get
            {
                return ResourceManager.GetString("CONFLICT_DBENCRYPTION", resourceCulture);
            }
        }

        internal static string CONNECTION_FAILOVER_OCCURRED
        {
            get
            {
                return ResourceManager.GetString("CONNECTION_FAILOVER_OCCURRED", resourceCulture);
            }
        }

        internal static string CONNECTION_PROP_INVALID
        {
            get
            {
                return ResourceManager.GetString("CONNECTION_PROP_INVALID", resourceCulture);
            }
        }

        internal static string CONNECTION_PROP_REQUIRED
        {
            get
            {
                return ResourceManager.GetString("CONNECTION_PROP_REQUIRED", resourceCulture);
            }
        }

        internal static string COUNTER_CATEGORY_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("COUNTER_CATEGORY_DESCRIPTION", resourceCulture);
            }
        }

        internal static string CURSOR_PREVIOUSLY_CLOSED
        {
            get
            {
                return ResourceManager.GetString("CURSOR_PREVIOUSLY_CLOSED", resourceCulture);
            }
        }

        internal static string DATA_DESCRIPTOR_MISMATCH
        {
            get
            {
                return ResourceManager.GetString("DATA_DESCRIPTOR_MISMATCH", resourceCulture);
            }
        }

        internal static string DATA_STREAM_SYNTAX_ERROR
        {
            get
            {
                return ResourceManager.GetString("DATA_STREAM_SYNTAX_ERROR", resourceCulture);
            }
        }

        internal static string DATABASE_ACCESS_FAILED
        {
            get
            {
                return ResourceManager.GetString("DATABASE_ACCESS_FAILED", resourceCulture);
            }
        }

        internal static string DATABASE_AUTH_FAILED
        {
            get
            {
                return ResourceManager.GetString("DATABASE_AUTH_FAILED", resourceCulture);
            }
        }

        internal static string DATABASE_NOT_FOUND
        {
            get
            {
                return ResourceManager.GetString("DATABASE_NOT_FOUND", resourceCulture);
            }
        }

        internal static string DBNAME_REQUIRED
        {
            get
            {
                return ResourceManager.GetString("DBNAME_REQUIRED", resourceCulture);
            }
        }

        internal static string DCE_INFO
        {
            get
            {
                return ResourceManager.GetString("DCE_INFO", resourceCulture);
            }
        }

        internal static string DCE_NONRETRYABLE
        {
            get
            {
                return ResourceManager.GetString("DCE_NONRETRYABLE", resourceCulture);
            }
        }

        internal static string DCE_RETRYABLE
        {
            get
            {
                return ResourceManager.GetString("DCE_RETRYABLE", resourceCulture);
            }
        }

        internal static string DERIVEPARAMS_FAILED_SP_NOTFOUND
        {
            get
            {
                return ResourceManager.GetString("DERIVEPARAMS_FAILED_SP_NOTFOUND", resourceCulture);
            }
        }

        internal static string Description_AccountingInfo
        {
            get
            {
                return ResourceManager.GetString("Description_AccountingInfo", resourceCulture);
            }
        }

        internal static string Description_ApplicationName
        {
            get
            {
                return ResourceManager.GetString("Description_ApplicationName", resourceCulture);
            }
        }

        internal static string Description_ArraySendSize
        {
            get
            {
                return ResourceManager.GetString("Description_ArraySendSize", resourceCulture);
            }
        }

        internal static string Description_BatchUpdateBehavior
        {
            get
            {
                return ResourceManager.GetString("Description_BatchUpdateBehavior", resourceCulture);
            }
        }

        internal static string Description_CatalogIncludesSynonyms
        {
            get
            {
                return ResourceManager.GetString("Description_CatalogIncludesSynonyms", resourceCulture);
            }
        }

        internal static string Description_CatalogSchema
        {
            get
            {
                return ResourceManager.GetString("Description_CatalogSchema", resourceCulture);
            }
        }

        internal static string Description_CertificateStoreLocation
        {
            get
            {
                return ResourceManager.GetString("Description_CertificateStoreLocation", resourceCulture);
            }
        }

        internal static string Description_CharsetFor65535
        {
            get
            {
                return ResourceManager.GetString("Description_CharsetFor65535", resourceCulture);
            }
        }

        internal static string Description_ClientHostName
        {
            get
            {
                return ResourceManager.GetString("Description_ClientHostName", resourceCulture);
            }
        }

        internal static string Description_ClientUser
        {
            get
            {
                return ResourceManager.GetString("Description_ClientUser", resourceCulture);
            }
        }

        internal static string Description_CreatePackage
        {
            get
            {
                return ResourceManager.GetString("Description_CreatePackage", resourceCulture);
            }
        }

        internal static string Description_CurrentFunctionPath
        {
            get
            {
                return ResourceManager.GetString("Description_CurrentFunctionPath", resourceCulture);
            }
        }

        internal static string Description_CurrentSchema
        {
            get
            {
                return ResourceManager.GetString("Description_CurrentSchema", resourceCulture);
            }
        }

        internal static string Description_CursorDescriptionCache
        {
            get
            {
                return ResourceManager.GetString("Description_CursorDescriptionCache", resourceCulture);
            }
        }

        internal static string Description_CursorsWithHold
        {
            get
            {
                return ResourceManager.GetString("Description_CursorsWithHold", resourceCulture);
            }
        }

        internal static string Description_Database
        {
            get
            {
                return ResourceManager.GetString("Description_Database", resourceCulture);
            }
        }

        internal static string Description_DefaultQualifier
        {
            get
            {
                return ResourceManager.GetString("Description_DefaultQualifier", resourceCulture);
            }
        }

        internal static string Description_DeferPrepare
        {
            get
            {
                return ResourceManager.GetString("Description_DeferPrepare", resourceCulture);
            }
        }

        internal static string Description_DynamicSections
        {
            get
            {
                return ResourceManager.GetString("Description_DynamicSections", resourceCulture);
            }
        }

        internal static string Description_EnableManualEnlistment
        {
            get
            {
                return ResourceManager.GetString("Description_EnableManualEnlistment", resourceCulture);
            }
        }

        internal static string Description_EnableXA
        {
            get
            {
                return ResourceManager.GetString("Description_EnableXA", resourceCulture);
            }
        }

        internal static string Description_EncryptionMethod
        {
            get
            {
                return ResourceManager.GetString("Description_EncryptionMethod", resourceCulture);
            }
        }

        internal static string Description_Grantee
        {
            get
            {
                return ResourceManager.GetString("Description_Grantee", resourceCulture);
            }
        }

        internal static string Description_GrantExecute
        {
            get
            {
                return ResourceManager.GetString("Description_GrantExecute", resourceCulture);
            }
        }

        internal static string Description_Host
        {
            get
            {
                return ResourceManager.GetString("Description_Host", resourceCulture);
            }
        }

        internal static string Description_InitializationString
        {
            get
            {
                return ResourceManager.GetString("Description_InitializationString", resourceCulture);
            }
        }

        internal static string Description_IsolationLevel
        {
            get
            {
                return ResourceManager.GetString("Description_IsolationLevel", resourceCulture);
            }
        }

        internal static string Description_NewPassword
        {
            get
            {
                return ResourceManager.GetString("Description_NewPassword", resourceCulture);
            }
        }

        internal static string Description_PackageCollection
        {
            get
            {
                return ResourceManager.GetString("Description_PackageCollection", resourceCulture);
            }
        }

        internal static string Description_PackageOwner
        {
            get
            {
                return ResourceManager.GetString("Description_PackageOwner", resourceCulture);
            }
        }

        internal static string Description_Password
        {
            get
            {
                return ResourceManager.GetString("Description_Password", resourceCulture);
            }
        }

        internal static string Description_Port
        {
            get
            {
                return ResourceManager.GetString("Description_Port", resourceCulture);
            }
        }

        internal static string Description_ProgramID
        {
            get
            {
                return ResourceManager.GetString("Description_ProgramID", resourceCulture);
            }
        }

        internal static string Description_ProtocolAccountingValues
        {
            get
            {
                return ResourceManager.GetString("Description_ProtocolAccountingValues", resourceCulture);
            }
        }

        internal static string Description_SecurityMechanism
        {
            get
            {
                return ResourceManager.GetString("Description_SecurityMechanism", resourceCulture);
            }
        }

        internal static string Description_Server
        {
            get
            {
                return ResourceManager.GetString("Description_Server", resourceCulture);
            }
        }

        internal static string Description_SocketBufferSize
        {
            get
            {
                return ResourceManager.GetString("Description_SocketBufferSize", resourceCulture);
            }
        }

        internal static string Description_SortSequenceTable
        {
            get
            {
                return ResourceManager.GetString("Description_SortSequenceTable", resourceCulture);
            }
        }

        internal static string Description_UseColumnLabels
        {
            get
            {
                return ResourceManager.GetString("Description_UseColumnLabels", resourceCulture);
            }
        }

        internal static string Description_UserID
        {
            get
            {
                return ResourceManager.GetString("Description_UserID", resourceCulture);
            }
        }

        internal static string Description_WorkArounds
        {
            get
            {
                return ResourceManager.GetString("Description_WorkArounds", resourceCulture);
            }
        }

        internal static string DIFFERENT_REQUEST_CORRELATORS
        {
            get
            {
                return ResourceManager.GetString("DIFFERENT_REQUEST_CORRELATORS", resourceCulture);
            }
        }

        internal static string DRDACONVERSION_ERROR
        {
            get
            {
                return ResourceManager.GetString("DRDACONVERSION_ERROR", resourceCulture);
            }
        }

        internal static string DSNE00060
        {
            get
            {
                return ResourceManager.GetString("DSNE00060", resourceCulture);
            }
        }

        internal static string DSNE00084
        {
            get
            {
                return ResourceManager.GetString("DSNE00084", resourceCulture);
            }
        }

        internal static string DSNE00097
        {
            get
            {
                return ResourceManager.GetString("DSNE00097", resourceCulture);
            }
        }

        internal static string DSNE00105
        {
            get
            {
                return ResourceManager.GetString("DSNE00105", resourceCulture);
            }
        }

        internal static string DSNE00111
        {
            get
            {
                return ResourceManager.GetString("DSNE00111", resourceCulture);
            }
        }

        internal static string DSNE00112
        {
            get
            {
                return ResourceManager.GetString("DSNE00112", resourceCulture);
            }
        }

        internal static string DSNE00113
        {
            get
            {
                return ResourceManager.GetString("DSNE00113", resourceCulture);
            }
        }

        internal static string DSNE00114
        {
            get
            {
                return ResourceManager.GetString("DSNE00114", resourceCulture);
            }
        }

        internal static string DSNE00115
        {
            get
            {
                return ResourceManager.GetString("DSNE00115", resourceCulture);
            }
        }

        internal static string DSNE00119
        {
            get
            {
                return ResourceManager.GetString("DSNE00119", resourceCulture);
            }
        }

        internal static string DSNE00126
        {
            get
            {
                return ResourceManager.GetString("DSNE00126", resourceCulture);
            }
        }

        internal static string DSNE00128
        {
            get
            {
                return ResourceManager.GetString("DSNE00128", resourceCulture);
            }
        }

        internal static string DSNE00132
        {
            get
            {
                return ResourceManager.GetString("DSNE00132", resourceCulture);
            }
        }

        internal static string DSNE00133
        {
            get
            {
                return ResourceManager.GetString("DSNE00133", resourceCulture);
            }
        }

        internal static string DSNE00134
        {
            get
            {
                return ResourceManager.GetString("DSNE00134", resourceCulture);
            }
        }

        internal static string DSNE00136
        {
            get
            {
                return ResourceManager.GetString("DSNE00136", resourceCulture);
            }
        }

        internal static string DSNE00144
        {
            get
            {
                return ResourceManager.GetString("DSNE00144", resourceCulture);
            }
        }

        internal static string DSNE00147
        {
            get
            {
                return ResourceManager.GetString("DSNE00147", resourceCulture);
            }
        }

        internal static string DSNE00148
        {
            get
            {
                return ResourceManager.GetString("DSNE00148", resourceCulture);
            }
        }

        internal static string DSNE00152
        {
            get
            {
                return ResourceManager.GetString("DSNE00152", resourceCulture);
            }
        }

        internal static string DSNE00153
        {
            get
            {
                return ResourceManager.GetString("DSNE00153", resourceCulture);
            }
        }

        internal static string DSNE00154
        {
            get
            {
                return ResourceManager.GetString("DSNE00154", resourceCulture);
            }
        }

        internal static string DSNE00164
        {
            get
            {
                return ResourceManager.GetString("DSNE00164", resourceCulture);
            }
        }

        internal static string DSNE00173
        {
            get
            {
                return ResourceManager.GetString("DSNE00173", resourceCulture);
            }
        }

        internal static string DSNE00180
        {
            get
            {
                return ResourceManager.GetString("DSNE00180", resourceCulture);
            }
        }

        internal static string DSNE00184
        {
            get
            {
                return ResourceManager.GetString("DSNE00184", resourceCulture);
            }
        }

        internal static string DSNE00185
        {
            get
            {
                return ResourceManager.GetString("DSNE00185", resourceCulture);
            }
        }

        internal static string DSNE00186
        {
            get
            {
                return ResourceManager.GetString("DSNE00186", resourceCulture);
            }
        }

        internal static string DSNE00187
        {
            get
            {
                return ResourceManager.GetString("DSNE00187", resourceCulture);
            }
        }

        internal static string DSNE00188
        {
            get
            {
                return ResourceManager.GetString("DSNE00188", resourceCulture);
            }
        }

        internal static string DSNE00189
        {
            get
            {
                return ResourceManager.GetString("DSNE00189", resourceCulture);
            }
        }

        internal static string DSNE00199
        {
            get
            {
                return ResourceManager.GetString("DSNE00199", resourceCulture);
            }
        }

        internal static string DSNE00205
        {
            get
            {
                return ResourceManager.GetString("DSNE00205", resourceCulture);
            }
        }

        internal static string DSNE00206
        {
            get
            {
                return ResourceManager.GetString("DSNE00206", resourceCulture);
            }
        }

        internal static string DSNE00221
        {
            get
            {
                return ResourceManager.GetString("DSNE00221", resourceCulture);
            }
        }

        internal static string DSNE00223
        {
            get
            {
                return ResourceManager.GetString("DSNE00223", resourceCulture);
            }
        }

        internal static string DSNE00229
        {
            get
            {
                return ResourceManager.GetString("DSNE00229", resourceCulture);
            }
        }

        internal static string DSNE00240
        {
            get
            {
                return ResourceManager.GetString("DSNE00240", resourceCulture);
            }
        }

        internal static string DSNE00245
        {
            get
            {
                return ResourceManager.GetString("DSNE00245", resourceCulture);
            }
        }

        internal static string DSNE00250
        {
            get
            {
                return ResourceManager.GetString("DSNE00250", resourceCulture);
            }
        }

        internal static string DSNE00251
        {
            get
            {
                return ResourceManager.GetString("DSNE00251", resourceCulture);
            }
        }

        internal static string DSNE00300
        {
            get
            {
                return ResourceManager.GetString("DSNE00300", resourceCulture);
            }
        }

        internal static string DSNE00303
        {
            get
            {
                return ResourceManager.GetString("DSNE00303", resourceCulture);
            }
        }

        internal static string DSNE00304
        {
            get
            {
                return ResourceManager.GetString("DSNE00304", resourceCulture);
            }
        }

        internal static string DSNE00305
        {
            get
            {
                return ResourceManager.GetString("DSNE00305", resourceCulture);
            }
        }

        internal static string DSNE00309
        {
            get
            {
                return ResourceManager.GetString("DSNE00309", resourceCulture);
            }
        }

        internal static string DSNE00310
        {
            get
            {
                return ResourceManager.GetString("DSNE00310", resourceCulture);
            }
        }

        internal static string DSNE00314
        {
            get
            {
                return ResourceManager.GetString("DSNE00314", resourceCulture);
            }
        }

        internal static string DSNE00327
        {
            get
            {
                return ResourceManager.GetString("DSNE00327", resourceCulture);
            }
        }

        internal static string DSNE00330
        {
            get
            {
                return ResourceManager.GetString("DSNE00330", resourceCulture);
            }
        }

        internal static string DSNE00331
        {
            get
            {
                return ResourceManager.GetString("DSNE00331", resourceCulture);
            }
        }

        internal static string DSNE00333
        {
            get
            {
                return ResourceManager.GetString("DSNE00333", resourceCulture);
            }
        }

        internal static string DSNE00339
        {
            get
            {
                return ResourceManager.GetString("DSNE00339", resourceCulture);
            }
        }

        internal static string DSNE00350
        {
            get
            {
                return ResourceManager.GetString("DSNE00350", resourceCulture);
            }
        }

        internal static string DSNE00355
        {
            get
            {
                return ResourceManager.GetString("DSNE00355", resourceCulture);
            }
        }

        internal static string DSNE00396
        {
            get
            {
                return ResourceManager.GetString("DSNE00396", resourceCulture);
            }
        }

        internal static string DSNE00397
        {
            get
            {
                return ResourceManager.GetString("DSNE00397", resourceCulture);
            }
        }

        internal static string DSNE00398
        {
            get
            {
                return ResourceManager.GetString("DSNE00398", resourceCulture);
            }
        }

        internal static string DSNE00399
        {
            get
            {
                return ResourceManager.GetString("DSNE00399", resourceCulture);
            }
        }

        internal static string DSNE00400
        {
            get
            {
                return ResourceManager.GetString("DSNE00400", resourceCulture);
            }
        }

        internal static string DSNE00401
        {
            get
            {
                return ResourceManager.GetString("DSNE00401", resourceCulture);
            }
        }

        internal static string DSNE00404
        {
            get
            {
                return ResourceManager.GetString("DSNE00404", resourceCulture);
            }
        }

        internal static string DSNE00408
        {
            get
            {
                return ResourceManager.GetString("DSNE00408", resourceCulture);
            }
        }

        internal static string DSNE00411
        {
            get
            {
                return ResourceManager.GetString("DSNE00411", resourceCulture);
            }
        }

        internal static string DSNE00414
        {
            get
            {
                return ResourceManager.GetString("DSNE00414", resourceCulture);
            }
        }

        internal static string DSNE00415
        {
            get
            {
                return ResourceManager.GetString("DSNE00415", resourceCulture);
            }
        }

        internal static string DSNE00421
        {
            get
            {
                return ResourceManager.GetString("DSNE00421", resourceCulture);
            }
        }

        internal static string DSNE00423
        {
            get
            {
                return ResourceManager.GetString("DSNE00423", resourceCulture);
            }
        }

        internal static string DSNE00435
        {
            get
            {
                return ResourceManager.GetString("DSNE00435", resourceCulture);
            }
        }

        internal static string DSNE00440
        {
            get
            {
                return ResourceManager.GetString("DSNE00440", resourceCulture);
            }
        }

        internal static string DSNE00444
        {
            get
            {
                return ResourceManager.GetString("DSNE00444", resourceCulture);
            }
        }

        internal static string DSNE00450
        {
            get
            {
                return ResourceManager.GetString("DSNE00450", resourceCulture);
            }
        }

        internal static string DSNE00469
        {
            get
            {
                return ResourceManager.GetString("DSNE00469", resourceCulture);
            }
        }

        internal static string DSNE00472
        {
            get
            {
                return ResourceManager.GetString("DSNE00472", resourceCulture);
            }
        }

        internal static string DSNE00482
        {
            get
            {
                return ResourceManager.GetString("DSNE00482", resourceCulture);
            }
        }

        internal static string DSNE00487
        {
            get
            {
                return ResourceManager.GetString("DSNE00487", resourceCulture);
            }
        }

        internal static string DSNE00496
        {
            get
            {
                return ResourceManager.GetString("DSNE00496", resourceCulture);
            }
        }

        internal static string DSNE00497
        {
            get
            {
                return ResourceManager.GetString("DSNE00497", resourceCulture);
            }
        }

        internal static string DSNE00500
        {
            get
            {
                return ResourceManager.GetString("DSNE00500", resourceCulture);
            }
        }

        internal static string DSNE00512
        {
            get
            {
                return ResourceManager.GetString("DSNE00512", resourceCulture);
            }
        }

        internal static string DSNE00513
        {
            get
            {
                return ResourceManager.GetString("DSNE00513", resourceCulture);
            }
        }

        internal static string DSNE00517
        {
            get
            {
                return ResourceManager.GetString("DSNE00517", resourceCulture);
            }
        }

        internal static string DSNE00532
        {
            get
            {
                return ResourceManager.GetString("DSNE00532", resourceCulture);
            }
        }

        internal static string DSNE00533
        {
            get
            {
                return ResourceManager.GetString("DSNE00533", resourceCulture);
            }
        }

        internal static string DSNE00534
        {
            get
            {
                return ResourceManager.GetString("DSNE00534", resourceCulture);
            }
        }

        internal static string DSNE00539
        {
            get
            {
                return ResourceManager.GetString("DSNE00539", resourceCulture);
            }
        }

        internal static string DSNE00553
        {
            get
            {
                return ResourceManager.GetString("DSNE00553", resourceCulture);
            }
        }

        internal static string DSNE00556
        {
            get
            {
                return ResourceManager.GetString("DSNE00556", resourceCulture);
            }
        }

        internal static string DSNE00557
        {
            get
            {
                return ResourceManager.GetString("DSNE00557", resourceCulture);
            }
        }

        internal static string DSNE00558
        {
            get
            {
                return ResourceManager.GetString("DSNE00558", resourceCulture);
            }
        }

        internal static string DSNE00559
        {
            get
            {
                return ResourceManager.GetString("DSNE00559", resourceCulture);
            }
        }

        internal static string DSNE00567
        {
            get
            {
                return ResourceManager.GetString("DSNE00567", resourceCulture);
            }
        }

        internal static string DSNE00571
        {
            get
            {
                return ResourceManager.GetString("DSNE00571", resourceCulture);
            }
        }

        internal static string DSNE00574
        {
            get
            {
                return ResourceManager.GetString("DSNE00574", resourceCulture);
            }
        }

        internal static string DSNE00577
        {
            get
            {
                return ResourceManager.GetString("DSNE00577", resourceCulture);
            }
        }

        internal static string DSNE00579
        {
            get
            {
                return ResourceManager.GetString("DSNE00579", resourceCulture);
            }
        }

        internal static string DSNE00585
        {
            get
            {
                return ResourceManager.GetString("DSNE00585", resourceCulture);
            }
        }

        internal static string DSNE00586
        {
            get
            {
                return ResourceManager.GetString("DSNE00586", resourceCulture);
            }
        }

        internal static string DSNE00587
        {
            get
            {
                return ResourceManager.GetString("DSNE00587", resourceCulture);
            }
        }

        internal static string DSNE00590
        {
            get
            {
                return ResourceManager.GetString("DSNE00590", resourceCulture);
            }
        }

        internal static string DSNE00592
        {
            get
            {
                return ResourceManager.GetString("DSNE00592", resourceCulture);
            }
        }

        internal static string DSNE00593
        {
            get
            {
                return ResourceManager.GetString("DSNE00593", resourceCulture);
            }
        }

        internal static string DSNE00604
        {
            get
            {
                return ResourceManager.GetString("DSNE00604", resourceCulture);
            }
        }

        internal static string DSNE00607
        {
            get
            {
                return ResourceManager.GetString("DSNE00607", resourceCulture);
            }
        }

        internal static string DSNE00611
        {
            get
            {
                return ResourceManager.GetString("DSNE00611", resourceCulture);
            }
        }

        internal static string DSNE00613
        {
            get
            {
                return ResourceManager.GetString("DSNE00613", resourceCulture);
            }
        }

        internal static string DSNE00614
        {
            get
            {
                return ResourceManager.GetString("DSNE00614", resourceCulture);
            }
        }

        internal static string DSNE00615
        {
            get
            {
                return ResourceManager.GetString("DSNE00615", resourceCulture);
            }
        }

        internal static string DSNE00616
        {
            get
            {
                return ResourceManager.GetString("DSNE00616", resourceCulture);
            }
        }

        internal static string DSNE00617
        {
            get
            {
                return ResourceManager.GetString("DSNE00617", resourceCulture);
            }
        }

        internal static string DSNE00618
        {
            get
            {
                return ResourceManager.GetString("DSNE00618", resourceCulture);
            }
        }

        internal static string DSNE00619
        {
            get
            {
                return ResourceManager.GetString("DSNE00619", resourceCulture);
            }
        }

        internal static string DSNE00620
        {
            get
            {
                return ResourceManager.GetString("DSNE00620", resourceCulture);
            }
        }

        internal static string DSNE00621
        {
            get
            {
                return ResourceManager.GetString("DSNE00621", resourceCulture);
            }
        }

        internal static string DSNE00622
        {
            get
            {
                return ResourceManager.GetString("DSNE00622", resourceCulture);
            }
        }

        internal static string DSNE00624
        {
            get
            {
                return ResourceManager.GetString("DSNE00624", resourceCulture);
            }
        }

        internal static string DSNE00625
        {
            get
            {
                return ResourceManager.GetString("DSNE00625", resourceCulture);
            }
        }

        internal static string DSNE00626
        {
            get
            {
                return ResourceManager.GetString("DSNE00626", resourceCulture);
            }
        }

        internal static string DSNE00627
        {
            get
            {
                return ResourceManager.GetString("DSNE00627", resourceCulture);
            }
        }

        internal static string DSNE00628
        {
            get
            {
                return ResourceManager.GetString("DSNE00628", resourceCulture);
            }
        }

        internal static string DSNE00632
        {
            get
            {
                return ResourceManager.GetString("DSNE00632", resourceCulture);
            }
        }

        internal static string DSNE00633
        {
            get
            {
                return ResourceManager.GetString("DSNE00633", resourceCulture);
            }
        }

        internal static string DSNE00634
        {
            get
            {
                return ResourceManager.GetString("DSNE00634", resourceCulture);
            }
        }

        internal static string DSNE00635
        {
            get
            {
                return ResourceManager.GetString("DSNE00635", resourceCulture);
            }
        }

        internal static string DSNE00636
        {
            get
            {
                return ResourceManager.GetString("DSNE00636", resourceCulture);
            }
        }

        internal static string DSNE00637
        {
            get
            {
                return ResourceManager.GetString("DSNE00637", resourceCulture);
            }
        }

        internal static string DSNE00639
        {
            get
            {
                return ResourceManager.GetString("DSNE00639", resourceCulture);
            }
        }

        internal static string DSNE00640
        {
            get
            {
                return ResourceManager.GetString("DSNE00640", resourceCulture);
            }
        }

        internal static string DSNE00643
        {
            get
            {
                return ResourceManager.GetString("DSNE00643", resourceCulture);
            }
        }

        internal static string DSNE00646
        {
            get
            {
                return ResourceManager.GetString("DSNE00646", resourceCulture);
            }
        }

        internal static string DSNE00650
        {
            get
            {
                return ResourceManager.GetString("DSNE00650", resourceCulture);
            }
        }

        internal static string DSNE00651
        {
            get
            {
                return ResourceManager.GetString("DSNE00651", resourceCulture);
            }
        }

        internal static string DSNE00652
        {
            get
            {
                return ResourceManager.GetString("DSNE00652", resourceCulture);
            }
        }

        internal static string DSNE00653
        {
            get
            {
                return ResourceManager.GetString("DSNE00653", resourceCulture);
            }
        }

        internal static string DSNE00655
        {
            get
            {
                return ResourceManager.GetString("DSNE00655", resourceCulture);
            }
        }

        internal static string DSNE00658
        {
            get
            {
                return ResourceManager.GetString("DSNE00658", resourceCulture);
            }
        }

        internal static string DSNE00660
        {
            get
            {
                return ResourceManager.GetString("DSNE00660", resourceCulture);
            }
        }

        internal static string DSNE00661
        {
            get
            {
                return ResourceManager.GetString("DSNE00661", resourceCulture);
            }
        }

        internal static string DSNE00662
        {
            get
            {
                return ResourceManager.GetString("DSNE00662", resourceCulture);
            }
        }

        internal static string DSNE00663
        {
            get
            {
                return ResourceManager.GetString("DSNE00663", resourceCulture);
            }
        }

        internal static string DSNE00665
        {
            get
            {
                return ResourceManager.GetString("DSNE00665", resourceCulture);
            }
        }

        internal static string DSNE00666
        {
            get
            {
                return ResourceManager.GetString("DSNE00666", resourceCulture);
            }
        }

        internal static string DSNE00667
        {
            get
            {
                return ResourceManager.GetString("DSNE00667", resourceCulture);
            }
        }

        internal static string DSNE00668
        {
            get
            {
                return ResourceManager.GetString("DSNE00668", resourceCulture);
            }
        }

        internal static string DSNE00669
        {
            get
            {
                return ResourceManager.GetString("DSNE00669", resourceCulture);
            }
        }

        internal static string DSNE00670
        {
            get
            {
                return ResourceManager.GetString("DSNE00670", resourceCulture);
            }
        }

        internal static string DSNE00671
        {
            get
            {
                return ResourceManager.GetString("DSNE00671", resourceCulture);
            }
        }

        internal static string DSNE00676
        {
            get
            {
                return ResourceManager.GetString("DSNE00676", resourceCulture);
            }
        }

        internal static string DSNE00677
        {
            get
            {
                return ResourceManager.GetString("DSNE00677", resourceCulture);
            }
        }

        internal static string DSNE00678
        {
            get
            {
                return ResourceManager.GetString("DSNE00678", resourceCulture);
            }
        }

        internal static string DSNE00679
        {
            get
            {
                return ResourceManager.GetString("DSNE00679", resourceCulture);
            }
        }

        internal static string DSNE00681
        {
            get
            {
                return ResourceManager.GetString("DSNE00681", resourceCulture);
            }
        }

        internal static string DSNE00682
        {
            get
            {
                return ResourceManager.GetString("DSNE00682", resourceCulture);
            }
        }

        internal static string DSNE00684
        {
            get
            {
                return ResourceManager.GetString("DSNE00684", resourceCulture);
            }
        }

        internal static string DSNE00685
        {
            get
            {
                return ResourceManager.GetString("DSNE00685", resourceCulture);
            }
        }

        internal static string DSNE00686
        {
            get
            {
                return ResourceManager.GetString("DSNE00686", resourceCulture);
            }
        }

        internal static string DSNE00687
        {
            get
            {
                return ResourceManager.GetString("DSNE00687", resourceCulture);
            }
        }

        internal static string DSNE00688
        {
            get
            {
                return ResourceManager.GetString("DSNE00688", resourceCulture);
            }
        }

        internal static string DSNE00689
        {
            get
            {
                return ResourceManager.GetString("DSNE00689", resourceCulture);
            }
        }

        internal static string DSNE00690
        {
            get
            {
                return ResourceManager.GetString("DSNE00690", resourceCulture);
            }
        }

        internal static string DSNE00691
        {
            get
            {
                return ResourceManager.GetString("DSNE00691", resourceCulture);
            }
        }

        internal static string DSNE00692
        {
            get
            {
                return ResourceManager.GetString("DSNE00692", resourceCulture);
            }
        }

        internal static string DSNE00693
        {
            get
            {
                return ResourceManager.GetString("DSNE00693", resourceCulture);
            }
        }

        internal static string DSNE00694
        {
            get
            {
                return ResourceManager.GetString("DSNE00694", resourceCulture);
            }
        }

        internal static string DSNE00697
        {
            get
            {
                return ResourceManager.GetString("DSNE00697", resourceCulture);
            }
        }

        internal static string DSNE00713
        {
            get
            {
                return ResourceManager.GetString("DSNE00713", resourceCulture);
            }
        }

        internal static string DSNE00715
        {
            get
            {
                return ResourceManager.GetString("DSNE00715", resourceCulture);
            }
        }

        internal static string DSNE00716
        {
            get
            {
                return ResourceManager.GetString("DSNE00716", resourceCulture);
            }
        }

        internal static string DSNE00717
        {
            get
            {
                return ResourceManager.GetString("DSNE00717", resourceCulture);
            }
        }

        internal static string DSNE00718
        {
            get
            {
                return ResourceManager.GetString("DSNE00718", resourceCulture);
            }
        }

        internal static string DSNE00720
        {
            get
            {
                return ResourceManager.GetString("DSNE00720", resourceCulture);
            }
        }

        internal static string DSNE00721
        {
            get
            {
                return ResourceManager.GetString("DSNE00721", resourceCulture);
            }
        }

        internal static string DSNE00723
        {
            get
            {
                return ResourceManager.GetString("DSNE00723", resourceCulture);
            }
        }

        internal static string DSNE00726
        {
            get
            {
                return ResourceManager.GetString("DSNE00726", resourceCulture);
            }
        }
    }
}
