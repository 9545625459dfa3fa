/*
 * Loads a separate security helper assembly at run time and drives its SSPI, LSA and GSS service
 * objects through reflection. LoadAssembly builds a strong name from AssemblyName, a version and
 * PublicKeyToken, then keeps the loaded assembly in a static field. Each service family resolves
 * its type on first use. The calls that follow rely on that type field, so a create or initialize
 * call must come before any other call in the same family. GSS clients are shared per key in a
 * synchronized table, and LoadInstance reads a static field from a type in another assembly.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using MiviTra.Common;

namespace Database.Common
{
    /// <summary>
    /// Loads the security helper assembly and calls its services by reflection.
    /// </summary>
    internal static class SecurityServiceLoader
    {
        /// <summary>
        /// Both must be set before LoadAssembly or LoadInstance runs, since they are formatted into
        /// the assembly's full name.
        /// </summary>
        internal static string AssemblyName;
        internal static string PublicKeyToken;

        private static Assembly securityAssembly;
        private static Type sspiType;
        private static Type lsaType;
        private static Type gssServicesType;
        private static Type gssClientType;

        /// <summary>
        /// The synchronized wrapper makes each single call thread-safe; CreateGssServices holds its
        /// lock over the lookup-then-add.
        /// </summary>
        private static Hashtable gssClients = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Flags for calling a public instance method by name through Type.InvokeMember.
        /// </summary>
        private const BindingFlags InstanceMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;

        internal static Assembly LoadAssembly()
        {
            // Once a load succeeds, later calls return the stored assembly without loading again;
            // after a failure the field stays null and the next call tries again.
            if (securityAssembly == null)
            {
                // The helper assembly is asked for at the same version as the assembly that
                // defines CommonIdentity, so the two must ship at matching versions.
                string version = CommonIdentity.NoIdentity.GetType().Assembly.GetName().Version.ToString();
                string fullName = string.Format(CultureInfo.InvariantCulture,
                    "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}",
                    AssemblyName, version, PublicKeyToken);
                try
                {
                    securityAssembly = Assembly.Load(fullName);
                }
                catch (Exception e)
                {
                    // Any load failure is rethrown as the helper-not-found exception with the
                    // original as inner exception, naming the assembly and the version asked for.
                    throw ExceptionFactory.CreateHelperNotFoundWithInner(AssemblyName, version, e);
                }
                if (securityAssembly == null)
                {
                    throw ExceptionFactory.CreateHelperNotFound(AssemblyName, version);
                }
                if (TraceLogger.Level > 0)
                {
                    TraceLogger.WriteTrace("Loaded: " + securityAssembly.FullName, new object[0]);
                    TraceLogger.WriteTrace("", new object[0]);
                }
            }
            return securityAssembly;
        }

        /// <summary>
        /// Unwraps TargetInvocationException so callers see the exception thrown inside the helper
        /// method itself; a wrapper with no inner exception is rethrown as it is.
        /// </summary>
        internal static object InvokeMember(Type type, string name, BindingFlags flags, Binder binder, object target, object[] args)
        {
            object result = null;
            try
            {
                result = type.InvokeMember(name, flags, binder, target, args, CultureInfo.InvariantCulture);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }
                throw;
            }
            return result;
        }

        internal static object InitializeSspi(string first, string second)
        {
            // The type is looked up once and kept, but every call creates a new SspiServices
            // instance and initializes it with both strings.
            if (sspiType == null)
            {
                LoadAssembly();
                sspiType = securityAssembly.GetType("MiviTra.Security.SspiServices");
            }
            object sspi = securityAssembly.CreateInstance("MiviTra.Security.SspiServices");
            // This call and the other SSPI and LSA calls use Type.InvokeMember directly, so a
            // helper exception reaches the caller wrapped in TargetInvocationException. The GSS
            // calls instead go through the unwrapping InvokeMember above.
            sspiType.InvokeMember("Initialize", InstanceMethod, null, sspi,
                new object[] { first, second }, CultureInfo.InvariantCulture);
            return sspi;
        }

        /// <summary>
        /// sspiType is set only by InitializeSspi, so this needs an earlier InitializeSspi call and
        /// the object it returned.
        /// </summary>
        internal static byte[] GetSspiSecurityToken(object sspi, byte[] input, int length)
        {
            return (byte[])sspiType.InvokeMember("GetSecurityToken", InstanceMethod, null, sspi,
                new object[] { input, length }, CultureInfo.InvariantCulture);
        }

        internal static void CloseSspi(object sspi)
        {
            sspiType.InvokeMember("Close", InstanceMethod, null, sspi, null, CultureInfo.InvariantCulture);
        }

        internal static object CreateLsa(string name)
        {
            // As for SSPI, the type is kept after the first call, while each call creates a new
            // LsaServices object and initializes it with the name.
            if (lsaType == null)
            {
                LoadAssembly();
                lsaType = securityAssembly.GetType("MiviTra.Security.LsaServices");
            }
            object lsa = securityAssembly.CreateInstance("MiviTra.Security.LsaServices");
            lsaType.InvokeMember("Initialize", InstanceMethod, null, lsa,
                new object[] { name }, CultureInfo.InvariantCulture);
            return lsa;
        }

        /// <summary>
        /// Like the other LSA getters, this depends on lsaType having been set by CreateLsa. The
        /// result is cast straight to the expected type, so a helper returning another type makes
        /// the cast throw InvalidCastException, and the (int) unboxing below needs a boxed int
        /// exactly.
        /// </summary>
        internal static byte[] GetKerberosTicket(object lsa, int value)
        {
            return (byte[])lsaType.InvokeMember("GetKerberosTicket", InstanceMethod, null, lsa,
                new object[] { value }, CultureInfo.InvariantCulture);
        }

        internal static byte[] GetSessionKey(object lsa)
        {
            return (byte[])lsaType.InvokeMember("GetSessionKey", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static byte[] GetTicketGrantingTicket(object lsa)
        {
            return (byte[])lsaType.InvokeMember("GetTicketGrantingTicket", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static byte[] GetTicketGrantingTicketKey(object lsa)
        {
            return (byte[])lsaType.InvokeMember("GetTicketGrantingTicketKey", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static int GetTicketGrantingTicketKeyType(object lsa)
        {
            return (int)lsaType.InvokeMember("GetTicketGrantingTicketKeyType", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static long[] GetTicketGrantingTicketTimes(object lsa)
        {
            return (long[])lsaType.InvokeMember("GetTicketGrantingTicketTimes", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static string GetDomainName(object lsa)
        {
            return (string)lsaType.InvokeMember("GetDomainName", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static string GetClientName(object lsa)
        {
            return (string)lsaType.InvokeMember("GetClientName", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static void CloseLsa(object lsa)
        {
            lsaType.InvokeMember("Close", InstanceMethod, null, lsa, null, CultureInfo.InvariantCulture);
        }

        internal static object CreateGssServices(string clientKey, string servicePrincipal)
        {
            // Both GSS types are resolved together on the first call; later calls take them from
            // the static fields.
            if (gssServicesType == null)
            {
                LoadAssembly();
                gssServicesType = securityAssembly.GetType("MiviTra.Security.GssServices");
                gssClientType = securityAssembly.GetType("MiviTra.Security.GssClient");
            }
            // There is one GSS client per key, shared by every services object created later for
            // that key. The lookup and the Add are done under the table's lock, so only one
            // thread creates the client for a key.
            object client;
            lock (gssClients.SyncRoot)
            {
                client = gssClients[clientKey];
                // If creation or Initialize throws, nothing is added, so the next call for that
                // key builds a new client. A null clientKey makes the Hashtable indexer throw
                // ArgumentNullException.
                if (client == null)
                {
                    client = securityAssembly.CreateInstance("MiviTra.Security.GssClient", false,
                        BindingFlags.Instance | BindingFlags.Public, null, new object[] { clientKey }, null, null);
                    InvokeMember(gssClientType, "Initialize", InstanceMethod, null, client, null);
                    gssClients.Add(clientKey, client);
                }
            }
            // Every call gets its own services object, built around the shared client and
            // initialized with the service principal's bytes.
            object services = securityAssembly.CreateInstance("MiviTra.Security.GssServices", false,
                BindingFlags.Instance | BindingFlags.Public, null, new object[] { client }, null, null);
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core, so the bytes sent for a non-ASCII principal depend on the runtime.
            byte[] principal = Encoding.Default.GetBytes(servicePrincipal);
            InvokeMember(gssServicesType, "Initialize", InstanceMethod, null, services, new object[] { principal });
            return services;
        }

        /// <summary>
        /// This and CloseGss need CreateGssServices to have run first, since it sets
        /// gssServicesType.
        /// </summary>
        internal static byte[] GetGssSecurityToken(object services, byte[] input)
        {
            return (byte[])InvokeMember(gssServicesType, "GetSecurityToken", InstanceMethod, null, services, new object[] { input });
        }

        internal static void CloseGss(object services)
        {
            InvokeMember(gssServicesType, "Close", InstanceMethod, null, services, null);
        }

        /// <summary>
        /// Unlike LoadAssembly, nothing here is kept: each call loads the named assembly at the
        /// same version and reads a static field of the type.
        /// </summary>
        internal static object LoadInstance(string assemblyName, string publicKeyToken, string typeName)
        {
            Assembly assembly = null;
            string version = CommonIdentity.NoIdentity.GetType().Assembly.GetName().Version.ToString();
            string fullName = string.Format(CultureInfo.InvariantCulture,
                "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}",
                assemblyName, version, publicKeyToken);
            try
            {
                assembly = Assembly.Load(fullName);
                if (TraceLogger.Level > 0)
                {
                    TraceLogger.WriteTrace("Loaded: " + assembly.FullName, new object[0]);
                    TraceLogger.WriteTrace("", new object[0]);
                }
            }
            catch (Exception e)
            {
                // Exceptions that ExceptionFactory.IsNotFatal accepts are wrapped as
                // helper-not-found; the rest propagate unchanged.
                if (ExceptionFactory.IsNotFatal(e))
                {
                    throw ExceptionFactory.CreateHelperNotFoundWithInner(assemblyName, version, e);
                }
                throw;
            }
            Type type = assembly.GetType(typeName);
            // GetField with a null target reads the static non-public field named Instance, and
            // its value is returned as it is.
            return InvokeMember(type, "Instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField, null, null, null);
        }
    }
}
