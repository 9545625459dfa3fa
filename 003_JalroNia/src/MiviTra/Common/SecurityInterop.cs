/*
 * Reaches security services in a separately loaded helper assembly purely through reflection.
 * LoadServiceAssembly loads that assembly once and caches it, naming it from AssemblyName,
 * PublicKeyToken and the version of the assembly that defines UserKey.Anonymous's type. Each
 * Create method looks up its type on first use, creates an instance by name and calls its
 * Initialize. The returned object is opaque and is passed back to the matching Get and Close
 * methods. These use the Type cached by that Create method, so Create must come first. GSS calls
 * unwrap reflection exceptions through InvokeMemberOrThrow, while SSPI and LSA calls let them
 * surface wrapped.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiviTra.Common
{
	internal static class SecurityInterop
	{
		/// <summary>
		/// Holds one GSS client object per client key, shared across calls. The wrapper is
		/// synchronized, and the Add is checked under its lock, so when two threads race on the
		/// same key the client cached first is reused.
		/// </summary>
		private static readonly Hashtable gssClients = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Must be set before the first LoadServiceAssembly call; with PublicKeyToken and the
		/// version it forms the display name given to Assembly.Load.
		/// </summary>
		internal static string AssemblyName;

		internal static string PublicKeyToken;

		/// <summary>
		/// Set by the first successful load; later calls return it without loading again.
		/// </summary>
		private static Assembly serviceAssembly;

		/// <summary>
		/// Each Type is looked up by its Create method on first use and then reused by the Get and
		/// Close calls.
		/// </summary>
		private static Type sspiType;

		private static Type lsaType;

		private static Type gssType;

		private static Type gssClientType;

		internal static Assembly LoadServiceAssembly()
		{
			if (serviceAssembly == null)
			{
				// The helper is requested at exactly this version, so it must carry the same
				// version as the assembly defining UserKey.Anonymous's type.
				string text = UserKey.Anonymous.GetType().Assembly.GetName().Version.ToString();
				string assemblyString = string.Format(CultureInfo.InvariantCulture, "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}", new object[3]
				{
					AssemblyName,
					text,
					PublicKeyToken
				});
				// Any load failure becomes a helper-not-found error that names the assembly and
				// version and keeps the original as inner exception.
				try
				{
					serviceAssembly = Assembly.Load(assemblyString);
				}
				catch (global::System.Exception ex)
				{
					throw ExceptionFactory.CreateHelperNotFoundWithInner(AssemblyName, text, ex);
				}
				if (serviceAssembly == null)
				{
					throw ExceptionFactory.CreateHelperNotFoundWithArgs(AssemblyName, text);
				}
				if (Tracer.TraceLevel > 0)
				{
					Tracer.WriteLine("Loaded: " + serviceAssembly.FullName);
					Tracer.WriteLine("");
				}
			}
			return serviceAssembly;
		}

		/// <summary>
		/// Reflection wraps an exception thrown by the invoked member in TargetInvocationException.
		/// This rethrows the inner one so callers see the helper's own exception type, though its
		/// stack trace then starts here.
		/// </summary>
		internal static object InvokeMemberOrThrow(Type type, string memberName, BindingFlags flags, Binder binder, object target, object[] args)
		{
			object result = null;
			try
			{
				result = type.InvokeMember(memberName, flags, binder, target, args, CultureInfo.InvariantCulture);
			}
			catch (TargetInvocationException ex)
			{
				if (ex.InnerException != null)
				{
					throw ex.InnerException;
				}
				throw;
			}
			return result;
		}

		/// <summary>
		/// Both strings go unchanged to the helper's Initialize; any exception it throws reaches
		/// the caller still wrapped in TargetInvocationException.
		/// </summary>
		internal static object CreateSspi(string first, string second)
		{
			if (sspiType == null)
			{
				LoadServiceAssembly();
				sspiType = serviceAssembly.GetType("MiviTra.Security.SspiServices");
			}
			object result = serviceAssembly.CreateInstance("MiviTra.Security.SspiServices");
			sspiType.InvokeMember("Initialize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, result, new object[2]
			{
				first,
				second
			}, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// sspi must be an object returned by CreateSspi; input and length are handed to the helper
		/// as they are.
		/// </summary>
		internal static byte[] GetSspiToken(object sspi, byte[] input, int length)
		{
			return (byte[])sspiType.InvokeMember("GetSecurityToken", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, sspi, new object[2] { input, length }, CultureInfo.InvariantCulture);
		}

		internal static void CloseSspi(object sspi)
		{
			sspiType.InvokeMember("Close", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, sspi, null, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same pattern as CreateSspi, with a single initialization string.
		/// </summary>
		internal static object CreateLsa(string value)
		{
			if (lsaType == null)
			{
				LoadServiceAssembly();
				lsaType = serviceAssembly.GetType("MiviTra.Security.LsaServices");
			}
			object result = serviceAssembly.CreateInstance("MiviTra.Security.LsaServices");
			lsaType.InvokeMember("Initialize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, result, new object[1] { value }, CultureInfo.InvariantCulture);
			return result;
		}

		internal static byte[] GetLsaKerberosTicket(object lsa, int value)
		{
			return (byte[])lsaType.InvokeMember("GetKerberosTicket", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, new object[1] { value }, CultureInfo.InvariantCulture);
		}

		internal static byte[] GetLsaSessionKey(object lsa)
		{
			return (byte[])lsaType.InvokeMember("GetSessionKey", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static byte[] GetLsaTicketGrantingTicket(object lsa)
		{
			return (byte[])lsaType.InvokeMember("GetTicketGrantingTicket", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static byte[] GetLsaTicketGrantingTicketKey(object lsa)
		{
			return (byte[])lsaType.InvokeMember("GetTicketGrantingTicketKey", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static int GetLsaTicketGrantingTicketKeyType(object lsa)
		{
			return (int)lsaType.InvokeMember("GetTicketGrantingTicketKeyType", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static long[] GetLsaTicketGrantingTicketTimes(object lsa)
		{
			return (long[])lsaType.InvokeMember("GetTicketGrantingTicketTimes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static string GetLsaDomainName(object lsa)
		{
			return (string)lsaType.InvokeMember("GetDomainName", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static string GetLsaClientName(object lsa)
		{
			return (string)lsaType.InvokeMember("GetClientName", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		internal static void CloseLsa(object lsa)
		{
			lsaType.InvokeMember("Close", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, lsa, null, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// clientKey selects a cached, already initialized client that every GSS service object
		/// created for that key shares. text is encoded with Encoding.Default, whose code page
		/// depends on the platform, before it reaches the new service's Initialize.
		/// </summary>
		internal static object CreateGss(string clientKey, string text)
		{
			if (gssType == null)
			{
				LoadServiceAssembly();
				gssType = serviceAssembly.GetType("MiviTra.Security.GssServices");
				gssClientType = serviceAssembly.GetType("MiviTra.Security.GssClient");
			}
			// Looked up without the lock first; on a miss a client is built and initialized before
			// locking, and the locked recheck decides which client is kept.
			object obj = gssClients[clientKey];
			if (obj == null)
			{
				obj = serviceAssembly.CreateInstance("MiviTra.Security.GssClient", false, BindingFlags.Instance | BindingFlags.Public, null, new object[1] { clientKey }, null, null);
				InvokeMemberOrThrow(gssClientType, "Initialize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, null);
				lock (gssClients.SyncRoot)
				{
					object existing = gssClients[clientKey];
					if (existing != null)
					{
						obj = existing;
					}
					else
					{
						gssClients.Add(clientKey, obj);
					}
				}
			}
			// A new service object is created on every call, wrapping the shared client.
			object obj2 = serviceAssembly.CreateInstance("MiviTra.Security.GssServices", false, BindingFlags.Instance | BindingFlags.Public, null, new object[1] { obj }, null, null);
			byte[] bytes = Encoding.Default.GetBytes(text);
			InvokeMemberOrThrow(gssType, "Initialize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj2, new object[1] { bytes });
			return obj2;
		}

		internal static byte[] GetGssToken(object gss, byte[] input)
		{
			return (byte[])InvokeMemberOrThrow(gssType, "GetSecurityToken", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, gss, new object[1] { input });
		}

		internal static void CloseGss(object gss)
		{
			InvokeMemberOrThrow(gssType, "Close", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, gss, null);
		}

		/// <summary>
		/// Loads another helper assembly under the same version rule. It returns the value of that
		/// type's non-public static field named Instance, read with GetField binding.
		/// </summary>
		internal static object LoadSharedInstance(string assemblyName, string publicKeyToken, string typeName)
		{
			Assembly assembly = null;
			string value = UserKey.Anonymous.GetType().Assembly.GetName().Version.ToString();
			string assemblyString = string.Format(CultureInfo.InvariantCulture, "{0}, Version={1}, Culture=neutral, PublicKeyToken={2}", new object[3] { assemblyName, value, publicKeyToken });
			try
			{
				assembly = Assembly.Load(assemblyString);
				if (Tracer.TraceLevel > 0)
				{
					Tracer.WriteLine("Loaded: " + assembly.FullName);
					Tracer.WriteLine("");
				}
			}
			catch (global::System.Exception ex)
			{
				// Only errors that ExceptionFactory treats as recoverable are wrapped as
				// helper-not-found; all others propagate unchanged.
				if (ExceptionFactory.IsRecoverable(ex))
				{
					throw ExceptionFactory.CreateHelperNotFoundWithInner(assemblyName, value, ex);
				}
				throw;
			}
			Type type = assembly.GetType(typeName);
			return InvokeMemberOrThrow(type, "Instance", BindingFlags.Static | BindingFlags.GetField | BindingFlags.NonPublic, null, null, null);
		}
	}
}
