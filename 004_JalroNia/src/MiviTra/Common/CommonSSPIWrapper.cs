/*
 * Loads a helper assembly by reflection and exposes static wrappers over its SSPI, LSA and GSS
 * service classes, so this assembly has no compile-time reference to them. LoadHelperAssembly
 * builds the helper's full name from the AssemblyName and AssemblyPublicKeyToken fields plus this
 * assembly's own version, and caches the result. Each *Initialize method loads the helper on
 * demand, caches the wrapped Type in a static field, creates an instance and calls its Initialize.
 * The other methods for that service read the cached Type, so the matching *Initialize must have
 * run earlier in the process. GSS clients are shared per client name through a synchronized table,
 * while every *Initialize call returns a new service object.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Reflection;


namespace MiviTra.Common
{
	internal static class CommonSSPIWrapper
	{
		// Build specific values.
		internal static string AssemblyName;
		/// <summary>
		/// Both fields must be set before the first LoadHelperAssembly call, because they are read
		/// only when the helper's full name is built.
		/// </summary>
		internal static string AssemblyPublicKeyToken;


		// A singleton assembly, used throughout the application.
		private static Assembly s_helperAssembly;


		// Wrapped types.
		// A singleton type, used throughout the application.
		static Type s_sspiType;
		static Type s_lsaServicesType;
		static Type s_gssServicesType;
		static Type s_gssClientType;
		/// <summary>
		/// Maps each GSS client name to one initialized GssClient instance; entries are added but
		/// never removed here.
		/// </summary>
		private static Hashtable s_gssClients = Hashtable.Synchronized(new Hashtable());


		// Load the helper assembly matching the version of this assembly.
		internal static Assembly LoadHelperAssembly()
		{
			// Lazy initialization.
			if (s_helperAssembly == null)
			{
				// Get Version of self.
				Assembly callingAssembly = CommonIdentity.NoIdentity.GetType().Assembly;
				string versionString = callingAssembly.GetName().Version.ToString();

				// Load the helper.
				string helperAssemblyName = string.Format(
					  CultureInfo.InvariantCulture
					, "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}"
					, AssemblyName
					, versionString
					, AssemblyPublicKeyToken
				);

				try
				{
					s_helperAssembly = Assembly.Load(helperAssemblyName);
				}
				catch (Exception e)
				{
					// Any load failure is rethrown as a helper-not-found error naming the helper
					// and version, with the original exception kept as the inner exception.
					throw CEM.CreateHelperNotFoundWithInner(AssemblyName, versionString, e);
				}

				if (s_helperAssembly == null)
				{
					throw CEM.CreateHelperNotFound(AssemblyName, versionString);
				}

				// Tracing writes the loaded assembly's full name only when EnableTrace is above
				// zero.
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.WriteLine("Loaded: " + s_helperAssembly.FullName);
					CommonTrace.WriteLine("");
				}
			}

			return s_helperAssembly;
		}

		/// <summary>
		/// Unlike a direct Type.InvokeMember call, this throws the callee's own exception instead
		/// of the TargetInvocationException wrapper; the wrapper is rethrown only when it has no
		/// inner exception.
		/// </summary>
		internal static object InvokeMember(Type type, string name, BindingFlags invokeAttr, Binder binder, object target, object[] args)
		{
			object retVal = null;
			try
			{
				retVal = type.InvokeMember(name, invokeAttr, binder, target, args, CultureInfo.InvariantCulture);
			}
			catch (TargetInvocationException e)
			{
				if (e.InnerException != null)
				{
					throw e.InnerException;
				}
				else
				{
					throw;
				}
			}
			return retVal;
		}

		internal static object SspiInitialize(string packageName, string servicePrincipalName)
		{
			if (s_sspiType == null)
			{
				LoadHelperAssembly();
				s_sspiType = s_helperAssembly.GetType("MiviTra.Security.SspiServices");
			}

			// A new SspiServices object is created on every call, so each caller owns its own
			// context and should end it with SspiClose.
			object sspi = s_helperAssembly.CreateInstance("MiviTra.Security.SspiServices");

			// This calls Type.InvokeMember directly, so an exception from Initialize arrives
			// wrapped in TargetInvocationException; the LSA wrappers below do the same.
			s_sspiType.InvokeMember("Initialize"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, sspi
				, new object[2] { packageName, servicePrincipalName }, CultureInfo.InvariantCulture);

			return sspi;
		}

		internal static byte[] SspiGetSecurityToken(object sspiInstance, byte[] inToken
			, int requestContextAttributes)
		{
			// The request attribute flags are passed through as an int unchanged.
			byte[] byteReply = (byte[])s_sspiType.InvokeMember
				("GetSecurityToken"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, sspiInstance, new object[2]
					  {inToken, requestContextAttributes}, CultureInfo.InvariantCulture);

			return byteReply;
		}

		internal static void SspiClose(object sspiInstance)
		{
			s_sspiType.InvokeMember
				("Close"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, sspiInstance, null, CultureInfo.InvariantCulture);
		}

		internal static object LsaInitialize(string servicePrincipalName)
		{
			if (s_lsaServicesType == null)
			{
				LoadHelperAssembly();
				s_lsaServicesType = s_helperAssembly.GetType("MiviTra.Security.LsaServices");
			}

			// Each call creates a separate LsaServices object, which LsaGetKerberosTicket,
			// LsaGetSessionKey, LsaGetDomainName, LsaGetClientName and LsaClose then use.
			object lsa = s_helperAssembly.CreateInstance("MiviTra.Security.LsaServices");

			s_lsaServicesType.InvokeMember("Initialize"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsa
				, new object[1] { servicePrincipalName }, CultureInfo.InvariantCulture);

			return lsa;
		}

		internal static byte[] LsaGetKerberosTicket(object lsaInstance, int requestFlags)
		{
			byte[] byteReply = (byte[])s_lsaServicesType.InvokeMember
				("GetKerberosTicket"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsaInstance, new object[1]
					  {requestFlags}, CultureInfo.InvariantCulture);

			return byteReply;
		}

		internal static byte[] LsaGetSessionKey(object lsaInstance)
		{
			byte[] byteReply = (byte[])s_lsaServicesType.InvokeMember
				("GetSessionKey"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsaInstance, null, CultureInfo.InvariantCulture);

			return byteReply;
		}

		internal static string LsaGetDomainName(object lsaInstance)
		{
			string stringReply = (string)s_lsaServicesType.InvokeMember
				("GetDomainName"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsaInstance, null, CultureInfo.InvariantCulture);

			return stringReply;
		}

		internal static string LsaGetClientName(object lsaInstance)
		{
			string stringReply = (string)s_lsaServicesType.InvokeMember
				("GetClientName"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsaInstance, null, CultureInfo.InvariantCulture);

			return stringReply;
		}

		internal static void LsaClose(object lsaInstance)
		{
			s_lsaServicesType.InvokeMember
				("Close"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, lsaInstance, null, CultureInfo.InvariantCulture);
		}

		internal static object GssInitialize(string gssClientName, string servicePrincipalName)
		{
			if (s_gssServicesType == null)
			{
				LoadHelperAssembly();
				s_gssServicesType = s_helperAssembly.GetType("MiviTra.Security.GssServices");
				// Both GSS types are fetched under the same null check, so s_gssClientType is set
				// whenever s_gssServicesType is.
				s_gssClientType = s_helperAssembly.GetType("MiviTra.Security.GssClient");
			}

			object gssClient;
			lock (s_gssClients.SyncRoot)
			{
				gssClient = s_gssClients[gssClientName];
				if (gssClient == null)
				{
					// The GssClient constructor receives the client name; the public instance
					// constructor is matched case-sensitively.
					gssClient = s_helperAssembly.CreateInstance
						("MiviTra.Security.GssClient", false,
						 BindingFlags.Instance | BindingFlags.Public, null,
						 new object[1] {gssClientName}, null, null);
					// If Initialize throws, the Add below is skipped, so the next call for that
					// name creates a fresh client.
					InvokeMember(s_gssClientType, "Initialize"
						,BindingFlags.Instance | BindingFlags.Public |
						BindingFlags.InvokeMethod, null, gssClient, null);
					// The lookup and the Add are done under the table's lock, so only one
					// thread creates the client for a name.
					s_gssClients.Add(gssClientName, gssClient);
				}
			}

			// Each call creates a new GssServices object bound to the shared client for that name.
			object gss = s_helperAssembly.CreateInstance
				("MiviTra.Security.GssServices", false,
				 BindingFlags.Instance | BindingFlags.Public, null,
				 new object[1] {gssClient}, null, null);

			// convert the service name (a string) to a byte array
			// this is required by the GSSAPI library
			byte[] byteServicePrincipalName = Encoding.Default
                .GetBytes(servicePrincipalName);

			InvokeMember(s_gssServicesType, "Initialize"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, gss
				, new object[1] { byteServicePrincipalName });
			return gss;
		}

		internal static byte[] GssGetSecurityToken(object gssInstance, byte[] inToken)
		{
			byte[] byteReply = (byte[])InvokeMember(s_gssServicesType
				, "GetSecurityToken"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, gssInstance, new object[1] { inToken });

			return byteReply;
		}

		internal static void GssClose(object gssInstance)
		{
			 // Only the services object is closed; the cached GssClient stays in the table for
			 // later calls with the same name.
			 InvokeMember(s_gssServicesType
				, "Close"
				, BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.InvokeMethod, null, gssInstance, null);
		}
	}
}
