/*
 * Reaches security services through a helper assembly loaded by reflection, with no compile-time
 * reference to it. The assembly name is built from AssemblyName, the version of the assembly that
 * defines CommonIdentity, and AssemblyPublicKeyToken, and it is loaded once. The SSPI, LSA and GSS
 * calls each follow one order: an Initialize method resolves and caches the helper type, creates
 * an instance and returns it as an opaque object, which the caller passes to the token methods and
 * finally to Close. Those later methods use the cached type, so their family's Initialize must
 * have run first.
 */
namespace MiviTra.Common
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Reflection;
    using System.Globalization;

    /// <summary>
    /// Wrapper for SSPI-related calls through MiviTra.Security.dll.
    /// </summary>
    static class CommonSSPIWrapper
    {
        // surrogate Assembly key names
        internal static string AssemblyName;
        /// <summary>
        /// AssemblyName and AssemblyPublicKeyToken are read only when the helper assembly is first
        /// loaded, so they must be set before any Initialize call.
        /// </summary>
        internal static string AssemblyPublicKeyToken;

        // instance data for helper classes:
        static Assembly s_helperAssembly = null;
        static Type     s_sspiType       = null;
        static Type     s_lsaServicesType = null;
        static Type     s_gssServicesType = null;
        static Type     s_gssClientType   = null;
        /// <summary>
        /// Keyed by client name; one helper client per name is shared by every GSS services
        /// instance created with that name.
        /// </summary>
        static private Hashtable s_gssClients = Hashtable.Synchronized(new Hashtable());

        //---------------------------------------------------------------------
        internal static Assembly LoadHelperAssembly()
        {
            // The loaded assembly is cached, so the name fields and version are read on the first
            // successful call only; a failed load leaves the field null and the next call tries
            // again.
            if (s_helperAssembly == null)
            {
                // GetLoadableAssemblyName:
                string productVersion = CommonIdentity.NoIdentity.GetType().Assembly.GetName().Version.ToString();
                // Produces a full display name such as Name, Version=a.b.c.d, Culture=neutral,
                // PublicKeyToken=token, so the helper must carry the same version as the assembly
                // that defines CommonIdentity.
                string assemblyName = String.Format(
                    CultureInfo.InvariantCulture
                    , "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}"
                    , AssemblyName
                    , productVersion
                    , AssemblyPublicKeyToken);

                try
                {
                    s_helperAssembly = Assembly.Load(assemblyName);
                }
                catch (Exception exception)
                {
                    // Any load failure is replaced by a helper-not-found exception that keeps the
                    // original as its inner exception.
                    throw CEM.CreateHelperNotFoundWithInner(AssemblyName, productVersion, exception);
                }

                if (s_helperAssembly == null)
                {
                    throw CEM.CreateHelperNotFound(AssemblyName, productVersion);
                }

                if (CommonTrace.EnableTrace > 0)
                {
                    CommonTrace.WriteLine("Loaded: " + s_helperAssembly.FullName);
                    CommonTrace.WriteLine("");
                }
            }

            return s_helperAssembly;
        }
        
        //---------------------------------------------------------------------
        internal static object InvokeMember(
             Type type
            ,String name
            ,BindingFlags invokeAttr
            ,Binder binder
            ,Object target
            ,Object[] args)
        {
            // Runs a late-bound call with invariant culture and unwraps TargetInvocationException,
            // so callers see the exception the helper itself threw; when there is no inner
            // exception the original is rethrown.
            object result = null;
            
            try
            {
                result = type.InvokeMember(
                    name
                    ,invokeAttr
                    ,binder
                    ,target
                    ,args
                    ,CultureInfo.InvariantCulture);
            }
            catch(TargetInvocationException Err)
            {
                if (Err.InnerException != null)
                {
                    throw Err.InnerException;
                }
                throw;
            }
            return result;
        }

        // sspi methods =======================================================
        //---------------------------------------------------------------------
        internal static object SspiInitialize(string packageName, string servicePrincipalName)
        {
            if (s_sspiType == null)
            {
                LoadHelperAssembly();
                s_sspiType = s_helperAssembly.GetType("MiviTra.Security.SspiServices");
            }

            // Each call creates a new instance; only the Type is cached.
            object instance = s_helperAssembly.CreateInstance("MiviTra.Security.SspiServices");

            // Calls Type.InvokeMember directly rather than the wrapper above, so an exception
            // thrown by the helper arrives wrapped in TargetInvocationException; all SSPI and LSA
            // calls here do the same.
            s_sspiType.InvokeMember(
                "Initialize"
                ,BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance
                ,null
                ,instance
                ,new Object[] { packageName, servicePrincipalName }
                ,CultureInfo.InvariantCulture);

            return instance;
        }

        //---------------------------------------------------------------------
        internal static byte[] SspiGetSecurityToken(
            object sspiInstance,
            byte[] inToken,
            int requestContextAttributes)
        {
            // The inbound token and context attributes pass through unchanged; the result is
            // whatever byte array the helper returns.
            byte[] generatedToken = (byte[])s_sspiType.InvokeMember(
                "GetSecurityToken"
                ,BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance
                ,null
                ,sspiInstance
                ,new Object[] { inToken, requestContextAttributes }
                ,CultureInfo.InvariantCulture);

            return generatedToken;
        }

        //---------------------------------------------------------------------
        internal static void SspiClose(object sspiInstance)
        {
            // Close takes no arguments; the instance must come from SspiInitialize.
            s_sspiType.InvokeMember(
                "Close"
                ,BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance
                ,null
                ,sspiInstance
                ,null
                ,CultureInfo.InvariantCulture);
        }

        // lsa methods ========================================================
        //---------------------------------------------------------------------
        internal static object LsaInitialize(string servicePrincipalName)
        {
            if (s_lsaServicesType == null)
            {
                LoadHelperAssembly();

                s_lsaServicesType = s_helperAssembly.GetType("MiviTra.Security.LsaServices");
            }

            // As on the SSPI path, a new LSA instance is created and initialized with the service
            // principal name on every call.
            object instance = s_helperAssembly.CreateInstance("MiviTra.Security.LsaServices");

            s_lsaServicesType.InvokeMember(
                "Initialize"
                ,BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance
                ,null
                ,instance
                ,new Object[] { servicePrincipalName }
                ,CultureInfo.InvariantCulture);

            return instance;
        }

        //---------------------------------------------------------------------
        internal static byte[] LsaGetKerberosTicket(
            object lsaInstance,
            int requestFlags)
        {
            // requestFlags is passed through unchanged to the helper.
            byte[] generatedToken = (byte[])s_lsaServicesType.InvokeMember(
                "GetKerberosTicket"
                ,BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance
                ,null
                ,lsaInstance
                ,new Object[] { requestFlags }
                ,CultureInfo.InvariantCulture);

            return generatedToken;
        }

        //---------------------------------------------------------------------
        internal static byte[] LsaGetSessionKey(object lsaInstance)
        {
            // This and the two getters below read values from an instance that LsaInitialize
            // returned; each result is cast, so a helper returning another type throws
            // InvalidCastException.
            byte[] key = (byte[])s_lsaServicesType.InvokeMember(
                "GetSessionKey"
                ,BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public
                ,null
                ,lsaInstance
                ,null
                ,CultureInfo.InvariantCulture);

            return key;
        }

        //---------------------------------------------------------------------
        internal static string LsaGetDomainName(object lsaInstance)
        {
            string domainName = (string)s_lsaServicesType.InvokeMember(
                "GetDomainName"
                ,BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public
                ,null
                ,lsaInstance
                ,null
                ,CultureInfo.InvariantCulture);

            return domainName;
        }
        
        //---------------------------------------------------------------------
        internal static string LsaGetClientName(object lsaInstance)
        {
            string clientName = (string)s_lsaServicesType.InvokeMember(
                "GetClientName"
                ,BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public
                ,null
                ,lsaInstance
                ,null
                ,CultureInfo.InvariantCulture);

            return clientName;
        }
        
        //---------------------------------------------------------------------
        internal static void LsaClose(
            object lsaInstance)
        {
            s_lsaServicesType.InvokeMember(
                "Close"
                ,BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public
                ,null
                ,lsaInstance
                ,null
                ,CultureInfo.InvariantCulture);
        }

        // gss methods ========================================================
     
        //---------------------------------------------------------------------
        internal static object GssInitialize(
            string gssClientName,
            string servicePrincipalName)
        {
            // Both GSS types are resolved together, so s_gssClientType is set whenever
            // s_gssServicesType is.
            if (s_gssServicesType == null)
            {
                LoadHelperAssembly();
                s_gssServicesType = s_helperAssembly.GetType("MiviTra.Security.GssServices");
                s_gssClientType = s_helperAssembly.GetType("MiviTra.Security.GssClient");
            }
            // The client is created and initialized only when none is cached under this name; the
            // GssServices instance below is new on every call.
            object gssClient = s_gssClients[gssClientName];
            if (gssClient == null)
            {
                gssClient = s_helperAssembly.CreateInstance(
                    "MiviTra.Security.GssClient",
                    false,
                    BindingFlags.CreateInstance |
                    BindingFlags.Public |
                    BindingFlags.Instance,
                    null,
                    new Object[] { gssClientName },
                    null,
                    null);
                InvokeMember(
                    s_gssClientType,
                    "Initialize",
                    BindingFlags.InvokeMethod |
                    BindingFlags.Public |
                    BindingFlags.Instance, 
                    null, 
                    gssClient, 
                    null);

                // Two threads can both miss the cache for the same name; the later one's client
                // replaces the earlier one's instead of throwing on the duplicate key.
                s_gssClients[gssClientName] = gssClient;
            }

            // Constructed with the shared client as its only argument.
            object gssInstance = s_helperAssembly.CreateInstance(
                "MiviTra.Security.GssServices",
                false,
                BindingFlags.CreateInstance |
                BindingFlags.Public |
                BindingFlags.Instance,
                null,
                new Object[] { gssClient },
                null,
                null);

            // The service principal name is sent as bytes in Encoding.Default, so the byte values
            // depend on the runtime's default encoding.
            byte[] spnBytes = Encoding.Default.GetBytes(servicePrincipalName);
            InvokeMember(
                s_gssServicesType
                , "Initialize"
                , BindingFlags.InvokeMethod
                | BindingFlags.Public
                | BindingFlags.Instance
                , null
                , gssInstance
                , new Object[] { spnBytes });

            return gssInstance;
        }

        //---------------------------------------------------------------------
        internal static byte[] GssGetSecurityToken(
            object gssInstance,
            byte[] inToken)
        {
            // Goes through InvokeMember above, so unlike the SSPI and LSA calls, a helper
            // exception arrives unwrapped.
            byte[] generatedToken =
                (byte[])InvokeMember(
                    s_gssServicesType
                    , "GetSecurityToken"
                    , BindingFlags.InvokeMethod
                    | BindingFlags.Public
                    | BindingFlags.Instance
                    , null
                    , gssInstance
                    , new Object[] { inToken });

            return generatedToken;
        }
        
        //---------------------------------------------------------------------
        internal static void GssClose(object gssInstance)
        {
            // Ends only the services instance; the shared client stays in s_gssClients.
            InvokeMember(
                s_gssServicesType
                , "Close"
                , BindingFlags.InvokeMethod
                | BindingFlags.Public
                | BindingFlags.Instance
                , null
                , gssInstance
                , null);
        }
    }
}
