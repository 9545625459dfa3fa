using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Reflection;
using Microsoft.Win32;

namespace MiviTra.License
{
	/// <summary>
	/// Reads and writes the license file: a version int, then company, product and serial strings,
	/// then the encoded password as a length-prefixed int array, then a count followed by that many
	/// LicProvider records. The static fields hold the unlock state shared by the whole process.
	/// </summary>
	internal sealed class LicFile
	{
		// Current file version should be major*100 + minor*10
		private   const  int CURRENT_VERSION_NUMBER = 220;
		private	 const  string LIC_FILE_LOCATION_KEY = "Software\\TalraRa\\Connect for .NET 2.2";
		private	 const  string DEVELOPER_VALIDATION_KEY1 = "Software\\Microsoft\\VSA\\7.0";
		private	 const  string DEVELOPER_VALIDATION_KEY2 = "Software\\Microsoft\\VSA\\7.1";
		private	 const  string LIC_FILE_NAME = "JALRONIA.LIC";
		private	 const  string EVAL_EXPIRED = "The TalraRa ADO.NET Data Provider you are attempting to use is an Evaluation copy.  The Evaluation period has now expired.  If you would like to license a provider, please call 555-0100 or visit TalraRa at www.provider-vendor.example.";
		private	 const  string BETA_EXPIRED = "Beta period has expired.  The provider is not licensed for further use.";
		private	 const  string NO_LICENSE = "The TalraRa ADO.NET Data Provider you are attempting to use is not licensed.  If you would like to license a provider, please call 555-0100 or visit TalraRa at www.provider-vendor.example.";
		private	 const  string LIC_FILE_NOT_FOUND = "The license file was not found.";
		private	 const  string LIC_FILE_CORRUPT = "The license file is not valid.";
		private	 const  string INVALID_PASSWORD = "The TalraRa ADO.NET Data Provider you are attempting to access has been provided to you by {0} for exclusive use with {1}.  You are not licensed to use this provider with any application other than {2}.  If you would like to purchase a provider for some other use, please call 555-0100 or visit TalraRa at www.provider-vendor.example";
		private	 const  string DEVELOPER_FAIL = "The Connect for .NET data provider that you are attempting to use is only licensed for use in a development environment.  Please call 555-0100 or visit TalraRa at www.provider-vendor.example to obtain an appropriate license for use in a production environment.";

		/// <summary>
		/// Once s_providerUnlocked is set, UnlockProvider returns the cached s_serverLicense and
		/// never reads a file again, whatever version or provider type is asked for.
		/// </summary>
		private	 static bool s_providerUnlocked = false;
		private	 static bool s_serverLicense = false;
		private	 static string s_oemLicPassword = null;
		private	 static string s_oemLicFile = null;
		private	 static Assembly s_callingAssembly = null;

		// Data members
		private	 string m_path = null;
		private	 int m_licFileVersion = 1;
		private	 string m_companyName = String.Empty;
		private	 string m_productName = String.Empty;
		private	 string m_serialNumber = String.Empty;
		private	 ArrayList m_licenseProviders = new ArrayList();
	
		internal LicFile(string path)
		{
			m_path = path;
		}

		internal void Write(string password)
		{
			// FileMode.Create truncates an existing file. The order of fields written here must
			// match Read(Stream) exactly.
			FileStream licFile = new FileStream(m_path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite);
			BinaryWriter licOut = new BinaryWriter(licFile);

			licOut.Write(m_licFileVersion);
			licOut.Write(m_companyName);
			licOut.Write(m_productName);
			licOut.Write(m_serialNumber);

			// Encrypt provider password
			int[] encryptedPassword = encryptPassword(password);
			// The count goes first so Read knows how many ints follow.
			licOut.Write(encryptedPassword.Length);
			foreach(int x in encryptedPassword)
			{
				licOut.Write(x);
			}
			
			// Write license data
			licOut.Write(m_licenseProviders.Count);
			foreach(LicProvider license in m_licenseProviders)
			{
				license.Write(licOut);
			}
			licOut.Flush();
			licOut.Close();
			licFile.Close();
		}

		internal void Read(string password)
		{
			Stream licFile;
			try
			{
				licFile = new FileStream(m_path, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
			}
			catch (FileNotFoundException)
			{
				throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
			}
			catch (DirectoryNotFoundException)
			{
				throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
			}
			try	
			{												  
				Read(licFile, password);
			}
			finally
			{
				licFile.Close();
			}
		}


		/// <summary>
		/// Any failure while parsing, including a truncated stream or a negative password length,
		/// is reported as LIC_FILE_CORRUPT. Closing the reader also closes the stream. The password
		/// is checked only after the whole file has parsed.
		/// </summary>
		internal void Read(Stream stream, string password)
		{
			BinaryReader licIn = new BinaryReader(stream);
			int[] pwd = null;

			try
			{
				// read license file header information
				m_licFileVersion = licIn.ReadInt32();		
				m_companyName = licIn.ReadString();
				m_productName = licIn.ReadString();
				m_serialNumber = licIn.ReadString();
				int size = licIn.ReadInt32();
				pwd = new int[size];
				int i;
				for(i = 0; i < size; i++)
				{
					pwd[i] = licIn.ReadInt32();
				}

				// read license file license information
				int numLicenses = licIn.ReadInt32();
				for(int n = 0; n < numLicenses; n++)
				{
					LicProvider license = new LicProvider();
					license.Read(licIn);
					// Providers are appended, so reading into an instance that already holds
					// providers keeps the old ones.
					m_licenseProviders.Add(license);
				}
			}
			catch (Exception)
			{
				// Problem reading license file
				throw new InvalidOperationException(LIC_FILE_CORRUPT);

			}
			finally
			{
				licIn.Close();
			}

			// Now verify password
			if (!verifyPassword(password, pwd))
			{       
				// The product name fills both {1} and {2}.
				string message = String.Format(INVALID_PASSWORD, m_companyName, m_productName, m_productName);
				throw new InvalidOperationException(message);
			}
		}

		private string FileName
		{
			get
			{
				return Path.GetFileName(m_path);
			}
		}

		internal static int CurrentVersionNumber
		{
			get
			{
				return CURRENT_VERSION_NUMBER;
			}
		}

		/// <summary>
		/// Lookup order when OEM info is set: resources of the calling assembly whose name ends
		/// with the OEM file name (case-insensitive), then the same search in the entry assembly.
		/// Without OEM info and with no name given, only the entry assembly is searched for the
		/// default name. If nothing is found, the file system is used.
		/// </summary>
		internal static LicFile GetLicenseData(string licFileName, string password)
		{
			LicFile licFile = null;
			Stream stream = null;
			string file = null;

			if (s_oemLicFile != null)
			{
				file = s_oemLicFile.ToUpper();
				licFileName = s_oemLicFile;

				if (s_callingAssembly != null)
				{
					try
					{
						// attempt to get the oem file from the calling assembly
						string [] names = s_callingAssembly.GetManifestResourceNames();
					
						foreach (string name in names)
						{
							if (name.ToUpper().EndsWith(file))
							{
								stream = s_callingAssembly.GetManifestResourceStream(name);
								break;
							}
						}
					}
					catch
					{
						// ignore any errors and look elsewhere for the file
					}
				}
			}
			else if (licFileName == null) 
			{
				file = LIC_FILE_NAME;
			}

			// With a licFileName given and no OEM file, file stays null, so resources are skipped.
			if (stream == null && file != null)
			{
				// First, get the license file from the resource in the assembly
				// if it is still not found, try it on the file system;
				try
				{
					// GetEntryAssembly returns null when called from an unmanaged host. The
					// resulting exception is swallowed below and the file system is tried instead.
					Assembly myAssembly = System.Reflection.Assembly.GetEntryAssembly();

					string [] names = myAssembly.GetManifestResourceNames();

					foreach (string name in names)
					{
						if (name.ToUpper().EndsWith(file))
						{
							stream = myAssembly.GetManifestResourceStream(name);
							break;
						}
					}
				}
				catch
				{
					// ignore any errors and look elsewhere for the file
				} 
			}
			
			if (stream != null)
			{
				// The license file is in the assembly configuration
				licFile = new LicFile(file);
				licFile.Read(stream, password);
			}
			else
			{
				// lic file specified as a configuration parameter, not embedded in assembly
				// the file might be in the environment path or local
				
				// Ok now we have a license file to read, keep loading.
				string fullFilePath = GetFullLicFilePath(licFileName);
				licFile = new LicFile(fullFilePath);
				licFile.Read(password);
			}

			return licFile;
		}
		
		/// <summary>
		/// Rooted paths come back unchanged even if they do not exist. Relative names are tried
		/// against the current directory, then against the registry install location.
		/// </summary>
		internal static string GetFullLicFilePath(string file)
		{
			// If file is rooted in name, then we cannot do anything to it.  It will just be what it is.
			if (Path.IsPathRooted(file))
				return file;

			// If file is passed in as null or empty string, we will assume they want to use the
			// default file name.
			if (file == null || file == String.Empty)
				file = LIC_FILE_NAME;

			// First see if the license file is in the users dir.
			string myfile = Path.GetFullPath(file);

			if (File.Exists(myfile))
				return myfile; // We have found a good lic file in the users directory!
			
			// File was not found in user's directory.  Check the registry for the default install file.
			try
			{
				// If the key is absent, OpenSubKey returns null and the dereference throws, which
				// is reported as not found.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(LIC_FILE_LOCATION_KEY);
				myfile = (string)key.GetValue("LicFileLocation");
			}
			catch (Exception)
			{
				// Problem reading license file
				throw new InvalidOperationException(LIC_FILE_NOT_FOUND);
			}
			// Existence of the combined path is not checked here; Read reports a missing file.
			myfile = Path.Combine(myfile, file);
			return myfile;
		}

		internal static bool Unlocked
		{
			get
			{
				return s_providerUnlocked;
			}
		}

		/// <summary>
		/// Returns whether the license counts as a server license. Throws InvalidOperationException
		/// on every licensing failure.
		/// </summary>
		internal static bool UnlockProvider(string licFileName, int version, LicProviderType providerType)
		{
			if (s_providerUnlocked)
				return s_serverLicense;

			// These two provider types need no license file unless an OEM password was set. They
			// return the current flag without unlocking.
			if (providerType == LicProviderType.SequeLink || providerType == LicProviderType.Pervasive)
				if (s_oemLicPassword == null) 
					return s_serverLicense;

			string password;
			if (s_oemLicPassword != null)
				password = s_oemLicPassword;
			else
				password = "LICENSE_FILE_PASSWORD";
			
			LicFile licFile = LicFile.GetLicenseData(licFileName, password);
			// Picks the exact version, else the highest newer version, else null.
			LicProvider license = licFile.GetLicenseProvider(version, providerType);
			if (license != null)
			{
				// Developer, evaluation and beta licenses also count as server licenses.
				if (license.IsServer || license.IsDeveloper || license.IsEvaluation || license.IsBeta)
					s_serverLicense = true;
				
				if (license.IsDeveloper)
				{
					string path = null;
					try
					{
						// check Visual Studio.NET IDE version 2003
						RegistryKey regkey = Registry.LocalMachine.OpenSubKey(DEVELOPER_VALIDATION_KEY2);
						if (regkey != null)
							path = (string)regkey.GetValue("InstallDir");
						
						// wasn't there check Visual Studio.NET IDE version 2002
						if (path == null)
						{
							regkey = Registry.LocalMachine.OpenSubKey(DEVELOPER_VALIDATION_KEY1);
							if (regkey != null)
								path = (string)regkey.GetValue("InstallDir");
						}
					}
					catch (Exception)
					{
						throw new InvalidOperationException(DEVELOPER_FAIL);
					}
					if (path == null)
					{
						// Probably not looking at a developer machine
						throw new InvalidOperationException(DEVELOPER_FAIL);
					}
				}

				// A positive CPU count or a still-valid evaluation or beta license unlocks. An
				// expired evaluation or beta gets its own message. Anything else, including a null
				// provider, ends in NO_LICENSE.
				if (license.CPUCount > 0 || license.IsEvalValid || license.IsBetaValid)
				{
					s_providerUnlocked = true;
				    return s_serverLicense;
				}
				else if (license.IsEvaluation)
				   throw new InvalidOperationException(EVAL_EXPIRED);
				else if (license.IsBeta)
					throw new InvalidOperationException(BETA_EXPIRED);				
			}
			
			throw new InvalidOperationException(NO_LICENSE);
		}

		internal static void GetOEMLicenseInfo(out string licFileName, out string licFilePassword)
		{
			licFileName = s_oemLicFile;
			licFilePassword = s_oemLicPassword;
		}

		/// <summary>
		/// Only takes effect before the first successful UnlockProvider, since the unlocked state
		/// is cached.
		/// </summary>
		internal static void SetOEMLicenseInfo(string licFileName, string licFilePassword, Assembly callingAssembly)
		{
			s_oemLicFile = licFileName;
			s_oemLicPassword = licFilePassword;
			s_callingAssembly = callingAssembly;
		}
			
		// License file Generation Properties
		
		internal string CompanyName
		{
			get
			{
				return m_companyName;
			}
			set
			{
				m_companyName = value;
			}
		}
		
		internal string ProductName
		{
			get
			{
				return m_productName;
			}
			set
			{
				m_productName = value;
			}
		}
		
		internal string SerialNumber
		{
			get
			{
				return m_serialNumber;
			}
			set
			{
				m_serialNumber = value;
			}
		}
		
		/// <summary>
		/// An exact version wins at once. Otherwise the highest version above the requested one is
		/// kept; older versions never match. Example: asking for 220 with 210, 230 and 250 present
		/// returns 250.
		/// </summary>
		internal LicProvider GetLicenseProvider(int version, LicProviderType providerType)
		{
			LicProvider match = null;
			
			// try and find a license provider of the given type and given version
			foreach (LicProvider license in m_licenseProviders)
			{
				if (license.ProviderType == providerType)
				{
					if (version == license.Version) 
						return license;			
					else if (version < license.Version)
					{
						if (match == null)
							match = license;
						else if (license.Version > match.Version)
							match = license;
					}
				}
			}
			return match;
		}

		/// <summary>
		/// On equal versions the first one listed is kept.
		/// </summary>
		internal LicProvider GetLicenseProvider(LicProviderType providerType)
		{
			// return the most recent license file for the given provider type
			LicProvider match = null;

			// try and find a license provider of the given type
			foreach (LicProvider license in m_licenseProviders)
			{
				if (license.ProviderType == providerType)
				{
					if (match ==null)
						match = license;
					else if (match.Version < license.Version)
						match = license;
				}
			}
			return match;
		}
		
		internal void AddLicenseProvider(LicProvider license)
		{
			m_licenseProviders.Add(license);
		}
		
		internal ArrayList Licenses
		{
			get
			{
				return m_licenseProviders;
			}
		}

		/// <summary>
		/// The key starts at 3 plus the sum of the UTF-8 bytes (code page 65001) of the upper-cased
		/// file name. Renaming the file therefore changes the encoding, though casing does not.
		/// Password bytes are taken last to first, even indexes are negated, and the key is
		/// multiplied by 17 per byte, wrapping freely in unchecked arithmetic. Example: file "A"
		/// and password "B" give key 3+65=68 and the result [-(66*68)] = [-4488].
		/// </summary>
		private int[] encryptPassword(string password)
		{
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(65001);
			byte[] fileName = encoding.GetBytes(FileName.ToUpper());
			int iKey = 3;
			foreach (byte b in fileName)
			{
				iKey += (char)b;
			}

			byte[] ba = encoding.GetBytes(password);
			int[] encryptedPassword = new int[ba.Length];
			for (int i = 0; i < ba.Length; i++)
			{
				int tmp = ba[ba.Length - (i + 1)] * iKey;
				if ((i % 2) == 0)
				{
					tmp *= -1;
				}
				encryptedPassword[i] = tmp;
				iKey *= 17;
			}

			// Can decrypt by reversing process
			return encryptedPassword;
		}

		/// <summary>
		/// A length mismatch fails before any element is compared.
		/// </summary>
		private bool verifyPassword(string password, int[] encryptedPassword)
		{
		   int[] encryptedPasswordToTest = encryptPassword(password);

			if (encryptedPasswordToTest.Length != encryptedPassword.Length)
			{
				return false;
			}

			for (int i = 0; i < encryptedPasswordToTest.Length; i++)
			{
				if (encryptedPasswordToTest[i] != encryptedPassword[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
