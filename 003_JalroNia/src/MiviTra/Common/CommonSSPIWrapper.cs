/*
 * Reaches SSPI, LSA and GSS services in a separately loaded helper assembly through reflection
 * alone, so this code needs no compile-time reference to it. The assembly is loaded once by strong
 * name and kept in a static field. Each Initialize method resolves and caches its helper Type,
 * creates an instance, calls that instance's Initialize and returns it as a plain object. The
 * matching Get and Close methods take that object back and depend on the Type cached by
 * Initialize, so Initialize must run first. GSS clients are cached by name and shared.
 */
#region Using directives

using System;
using System.Globalization;
using System.Collections;
using System.Reflection;

using MiviTra.Common;

#endregion Using directives

namespace MiviTra.Common {
//
// This class provides a facade to the MiviTra.Security assembly that provides a C# 
// API to calling certain SSPI and LSA services.  All knowledge about MiviTra.Security.dll
// should be in this class.
//
internal static class CommonSSPIWrapper {

  /// <summary>
  /// These two must hold values before LoadHelperAssembly first runs, since they fill the name and
  /// PublicKeyToken parts of the full assembly name.
  /// </summary>
  internal static string AssemblyName;
  internal static string AssemblyPublicKeyToken;

  /// <summary>
  /// Null until the first successful load; after that it is reused and never reloaded.
  /// </summary>
  private static Assembly s_helperAssembly = null;

  //
  // Cached instances of the helper types
  //
  private static Type s_sspiType = null;
  private static Type s_lsaServicesType = null;
  private static Type s_gssServicesType = null;
  private static Type s_gssClientType = null;
  /// <summary>
  /// Maps a GSS client name to one GssClient instance that every GssServices instance created for
  /// that name shares; the synchronized wrapper guards individual reads and writes.
  /// </summary>
  private static Hashtable s_gssClients = Hashtable.Synchronized(new Hashtable());

  /// <summary>
  /// Loads lazily: the strong-name load runs only while no assembly is cached, so a failed attempt
  /// is retried on the next call.
  /// </summary>
  internal static Assembly LoadHelperAssembly() {
    if(s_helperAssembly == null) {
      // Despite its name, publicKey holds the version of the assembly that defines NoIdentity's
      // runtime type, so the helper must carry that same version.
      string publicKey = CommonIdentity.NoIdentity.GetType().Assembly.GetName().Version.ToString();
      // Builds a strong-name display string, so Assembly.Load accepts only a helper whose name,
      // version, culture and token all match.
      string assyFullName = String.Format(CultureInfo.InvariantCulture, "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}",
                                                    AssemblyName, publicKey, AssemblyPublicKeyToken);
      try {
        s_helperAssembly = Assembly.Load(assyFullName);
      }
      catch(Exception e) {
        // Wraps any load failure, keeping the original exception as the inner one along with the
        // name and version that were tried.
        throw CEM.CreateHelperNotFoundWithInner(AssemblyName, publicKey, e);
      }

      if (s_helperAssembly == null) {
        throw CEM.CreateHelperNotFound(AssemblyName, publicKey);
      }

      if(CommonTrace.EnableTrace > 0) {
        CommonTrace.WriteLine("Loaded: " + s_helperAssembly.FullName);
        CommonTrace.WriteLine("");
      }
    }
    return s_helperAssembly;
  }

  //
  // The helper API's can throw exceptions, so use this method when invoking the helper API's
  //
  internal static object InvokeMember(Type type, string name, BindingFlags invokeAttr, Binder binder, Object target, Object[] args) {
    object result = null;
    try {
      result = type.InvokeMember(name, invokeAttr, binder, target, args, CultureInfo.InvariantCulture);
    }
    catch(TargetInvocationException e) {
      //
      // When an SSPI exception is thrown we want to propogate that exception.
      // Also, I don't want the user to be confused with the extra exceptions
      //
      if(e.InnerException != null) {
        // Rethrows the helper's own exception so callers see it rather than the reflection
        // wrapper.
        throw e.InnerException;
      }
      // With no inner exception the TargetInvocationException itself is rethrown unchanged.
      throw;
    }
    return result;
  }

  //
  // Sspi methods
  //
  internal static object SspiInitialize(string packageName, string servicePrincipalName) {
    // The type lookup and assembly load happen only on the first SSPI initialization.
    if (s_sspiType == null) {
      Assembly helperAssembly = LoadHelperAssembly();
      s_sspiType = helperAssembly.GetType("MiviTra.Security.SspiServices");
    }

    // s_helperAssembly is already set here, either by the load just above or by the earlier call
    // that cached s_sspiType.
    Assembly assy = s_helperAssembly;
    object sspiInstance = assy.CreateInstance("MiviTra.Security.SspiServices");
    // Called directly on the Type instead of through InvokeMember, so a failure here arrives
    // wrapped in TargetInvocationException.
    s_sspiType.InvokeMember("Initialize", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, sspiInstance, new object[] { packageName, servicePrincipalName }, CultureInfo.InvariantCulture);

    // The opaque instance is the handle the caller must pass to SspiGetSecurityToken and
    // SspiClose.
    return sspiInstance;
  }

  /// <summary>
  /// Relies on s_sspiType set by SspiInitialize; the token and attribute flags pass straight
  /// through to the helper.
  /// </summary>
  internal static byte[] SspiGetSecurityToken(object sspiInstance, byte[] inToken, int requestContextAttributes) {
    byte[] result = (byte[])s_sspiType.InvokeMember("GetSecurityToken", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, sspiInstance, new object[] { inToken, requestContextAttributes }, CultureInfo.InvariantCulture);

    return result;
  }

  internal static void SspiClose(object sspiInstance) {
    s_sspiType.InvokeMember("Close", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, sspiInstance, null, CultureInfo.InvariantCulture);
  }

  //
  // Lsa Methods
  //
  internal static object LsaInitialize(string servicePrincipalName) {
    // Follows the same pattern as SspiInitialize: the LSA type is resolved once, then a new
    // instance is created and initialized per call.
    if (s_lsaServicesType == null) {
      Assembly helperAssembly = LoadHelperAssembly();
      s_lsaServicesType = helperAssembly.GetType("MiviTra.Security.LsaServices");
    }

    Assembly assy = s_helperAssembly;
    object lsaInstance = assy.CreateInstance("MiviTra.Security.LsaServices");
    s_lsaServicesType.InvokeMember("Initialize", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, new object[] { servicePrincipalName }, CultureInfo.InvariantCulture);

    return lsaInstance;
  }

  /// <summary>
  /// This method and the other LSA getters and LsaClose use s_lsaServicesType, which only
  /// LsaInitialize sets.
  /// </summary>
  internal static byte[] LsaGetKerberosTicket(object lsaInstance, int requestFlags) {
    byte[] result = (byte[])s_lsaServicesType.InvokeMember("GetKerberosTicket", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, new object[] { requestFlags }, CultureInfo.InvariantCulture);

    return result;
  }

  internal static byte[] LsaGetSessionKey(object lsaInstance) {
    byte[] result = (byte[])s_lsaServicesType.InvokeMember("GetSessionKey", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, null, CultureInfo.InvariantCulture);

    return result;
  }

  internal static string LsaGetDomainName(object lsaInstance) {
    string result = (string)s_lsaServicesType.InvokeMember("GetDomainName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, null, CultureInfo.InvariantCulture);

    return result;
  }

  internal static string LsaGetClientName(object lsaInstance) {
    string result = (string)s_lsaServicesType.InvokeMember("GetClientName", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, null, CultureInfo.InvariantCulture);

    return result;
  }

  internal static void LsaClose(object lsaInstance) {
    s_lsaServicesType.InvokeMember("Close", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, lsaInstance, null, CultureInfo.InvariantCulture);
  }

  //
  // GSS methods
  //
  internal static object GssInitialize(string gssClientName, string servicePrincipalName) {
    // Both GSS types are resolved together, gated only on s_gssServicesType being null.
    if (s_gssServicesType == null) {
      Assembly helperAssembly = LoadHelperAssembly();
      s_gssServicesType = helperAssembly.GetType("MiviTra.Security.GssServices");
      s_gssClientType = helperAssembly.GetType("MiviTra.Security.GssClient");
    }

    // The check and the store are not atomic. Two threads with a new name can both create a
    // client; the second one's replaces the first's in the table.
    object gssClient = s_gssClients[gssClientName];
    if(gssClient == null) {
      // Creates the client through its public constructor, which takes the client name as its
      // single argument.
      gssClient = s_helperAssembly.CreateInstance("MiviTra.Security.GssClient", false, BindingFlags.Instance | BindingFlags.Public, null, new object[] { gssClientName }, null, null);
      InvokeMember(s_gssClientType, "Initialize", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, gssClient, null);
      // Stored only after Initialize returns, so a client whose Initialize throws is not cached
      // and is rebuilt on the next call.
      s_gssClients[gssClientName] = gssClient;
    }

    // Each call gets a fresh GssServices instance wrapped around the shared client for that name.
    object gssInstance = s_helperAssembly.CreateInstance("MiviTra.Security.GssServices", false, BindingFlags.Instance | BindingFlags.Public, null, new object[] { gssClient }, null, null);
    // Encoding.Default gives the system code page on .NET Framework and UTF-8 on .NET Core, so a
    // non-ASCII principal name may encode differently between runtimes.
    byte[] spnBytes = System.Text.Encoding.Default.GetBytes(servicePrincipalName);
    InvokeMember(s_gssServicesType, "Initialize", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, gssInstance, new object[] { spnBytes });

    return gssInstance;
  }

  internal static byte[] GssGetSecurityToken(object gssInstance, byte[] inToken) {
    // GSS calls go through InvokeMember, so helper exceptions reach the caller unwrapped, unlike
    // the SSPI and LSA calls.
    byte[] result = (byte[])InvokeMember(s_gssServicesType, "GetSecurityToken", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, gssInstance, new object[] { inToken });

    return result;
  }

  internal static void GssClose(object gssInstance) {
    InvokeMember(s_gssServicesType, "Close", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, gssInstance, null);
  }
} //class CommonSSPIWrapper
} //namespace MiviTra.Common
